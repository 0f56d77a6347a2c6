/// <summary>
/// Payload of MongoMapApi.OnRefresh: what was done to which map.
/// </summary>
public class MapCrud
{
    public Action action;
    public string mapId;

    public MapCrud(Action action, string mapId)
    {
        this.action = action;
        this.mapId = mapId;
    }
}
