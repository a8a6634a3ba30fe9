/*
 * One grid cell for the pathfinder: walkability, world centre, grid indices, A* costs and the
 * parent link used to retrace a path.
 */
using UnityEngine;

public class Node
{
    public bool walkable;
    public Vector2 worldPos;
    public int gCost;
    public int hCost;
    public int gridX;
    public int gridY;
    public Node parent;
    public Node(bool _walkable, Vector2 _worldPos, int _gridX, int _gridY)
    {
        walkable = _walkable;
        worldPos = _worldPos;
        gridX = _gridX;
        gridY = _gridY;
    }
    public int fCost { get { return gCost + hCost;}}
}
