/*
 * Editable grid map description, serializable by Unity, holding an id, a name, a size and lists of
 * obstacle and player positions. addObject refuses a position already listed, removeObject refuses
 * one that is absent, and both report whether anything changed. FromGridMap and ToGridMap convert
 * to and from Map, whose Id is a MongoDB ObjectId. Only the id, name, size and obstacles cross
 * over.
 */
using MongoDB.Bson;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapModel
{
    public string id;
    public string mapName;
    public int width;
    public int height;
    public List<GridPosition> objectPositions;
    public List<GridPosition> playerPositions;

    public MapModel(string id, string mapName, int width, int height, List<GridPosition> objectPositions){
        this.id = id;
        this.mapName = mapName;
        this.width = width;
        this.height = height;
        this.objectPositions = objectPositions;
        // Player starts are set to (0, 0) and (0, 1) whatever the width and height are.
        this.playerPositions = new List<GridPosition>{new GridPosition(0, 0), new GridPosition(0, 1)};
    }

    public bool addObject(GridPosition gridPosition)
    {
        if (this.objectPositions.Contains(gridPosition)) return false;
        else{
            this.objectPositions.Add(gridPosition);
            return true;
        }
    }

    public bool removeObject(GridPosition gridPosition){
        if (!this.objectPositions.Contains(gridPosition)) return false;
        else{
            this.objectPositions.Remove(gridPosition);
            return true;
        }
    }

    public void setMapName(string mapName)
    {
        this.mapName = mapName;
    }

    public void setMapId(string id)
    {
        this.id = id;
    }

    /// <summary>
    /// Stores the list reference itself, as the constructor does, so later addObject and
    /// removeObject calls also change the caller's list.
    /// </summary>
    public void setObstacles(List<GridPosition> objectPositions)
    {
        this.objectPositions = objectPositions;
    }

    public static MapModel FromGridMap(Map map) {
        Debug.Log(map.ObstaclePositions.Count);
        List<GridPosition> gridPositions = new List<GridPosition>();
        foreach (var obstacle in map.ObstaclePositions) {
            gridPositions.Add(new GridPosition(obstacle.X.Value, obstacle.Y.Value));
        }
        return new MapModel(map.Id.ToString(), map.MapName, map.Width.Value, map.Height.Value, gridPositions);
    }

    /// <summary>
    /// A null id makes a fresh ObjectId; any other string is parsed, which throws if it is not a
    /// valid ObjectId.
    /// </summary>
    public Map ToGridMap(string id = null) {
        Map map = new Map {
            Id = id == null ? ObjectId.GenerateNewId() : ObjectId.Parse(id),
            MapName = mapName,
            Width = width,
            Height = height
        };

        foreach (var obstacle in objectPositions) {
            map.ObstaclePositions.Add(new Map_ObstaclePositions { 
                X = obstacle.x,
                Y = obstacle.y
            });
        }
        
        return map;
    }
}
