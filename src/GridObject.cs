/*
 * Pairs a read-only PathNode with a private occupant field that starts null.
 */
using UnityEngine;

public class GridObject
{
    public PathNode pathNode {get;}
    private WelbevexCharacterController occupantReference = null;
    public GridObject(PathNode pathNode)
    {
        this.pathNode = pathNode;
    }
}
