using Realms;

public class Map_ObstaclePositions : EmbeddedObject
{
    [MapTo("x")]
    public int? X { get; set; }

    [MapTo("y")]
    public int? Y { get; set; }
}
