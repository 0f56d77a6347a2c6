/// <summary>
/// Payload of GridController.OnNewGridSet: the new map and how it was set.
/// </summary>
public class GridUpdateMethod
{
    public MapModel grid;
    public UpdateMethod updateMethod;

    public GridUpdateMethod(MapModel grid, UpdateMethod updateMethod)
    {
        this.grid = grid;
        this.updateMethod = updateMethod;
    }
}
