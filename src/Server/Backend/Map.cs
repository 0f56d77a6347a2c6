/*
 * Realm model for a stored map: an id, a name, nullable width and height, and an embedded list of
 * obstacle x/y pairs. Each property is mapped to its lowercase stored field name.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using Realms;

public class Map_ObstaclePositions : EmbeddedObject
{
    [MapTo("x")]
    public int? X { get; set; }

    [MapTo("y")]
    public int? Y { get; set; }
}

public class Map : RealmObject
{
    [MapTo("_id")]
    public ObjectId Id { get; set; }

    [MapTo("mapName")]
    public string MapName { get; set; }

    [MapTo("width")]
    public int? Width { get; set; }

    [MapTo("height")]
    public int? Height { get; set; }

    [MapTo("obstaclePositions")]
    public IList<Map_ObstaclePositions> ObstaclePositions { get; } = new List<Map_ObstaclePositions>();
}
