/*
 * Builds a walkability grid over the current room for the pathfinder. Start reads the room from
 * the spawn manager, derives the cell counts from the room size and cell radius, and tests one
 * point per cell against the unwalkable layers; the grid is built only once. WorldPositionToGrid
 * and NeighboursNodes serve Pathfinding, which writes its latest path back into the public path
 * list that the editor gizmos highlight.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour
{
    private RoomData curRoom;
    public LayerMask unwalkableMask;

    private Node[,] grid;
    public Vector2 gridWorld;

    public float radius;
    public int gridSizeX;
    public int gridSizeY;

    /// <summary>
    /// Room spacing in world units: a room's lower-left corner sits at (lin × 24, col × 22).
    /// </summary>
    private const int constLin = 24;
    private const int constCol = 22;

    public List<Node> path;

    private float diameter;
    public void Start()
    {
        curRoom = GameObject.Find("SpawnsManager").GetComponent<SpawnInRoom>().GetCurrentRoomData();
        diameter = radius * 2;
        // Example: gridWorld.x of 24 and a radius of 0.5 give a diameter of 1 and 24 columns.
        gridSizeX = Mathf.RoundToInt(gridWorld.x / diameter);
        gridSizeY = Mathf.RoundToInt(gridWorld.y / diameter);

        CreateGrid();
    }
    public void Update()
    {
        // Keeps the object centred on the room, so the wire box drawn in OnDrawGizmos frames it.
        transform.position = new Vector2(curRoom.lin * constLin + gridWorld.x/2, curRoom.col * constCol + gridWorld.y/2);
    }

    private void CreateGrid()
    {
        grid = new Node[gridSizeX, gridSizeY];
        Vector2 _gridLowestPos = new Vector2(curRoom.lin * constLin, curRoom.col * constCol);

        for(int x = 0; x < gridSizeX; x++)
        {
            for(int y = 0; y < gridSizeY; y++)
            {
                // Each sample point is a cell centre, one radius in from the cell's lower-left
                // edges.
                Vector2 worldPoint = _gridLowestPos + Vector2.right * (x * diameter + radius) + Vector2.up * (y * diameter + radius);
                bool _walkable = !(Physics2D.OverlapPoint(worldPoint, unwalkableMask));
                grid[x, y] = new Node(_walkable, worldPoint, x, y);
            }
        }
    }

    public List<Node> NeighboursNodes(Node node)
    {
        List<Node> _neighbours = new List<Node>();
        for(int x = -1; x <= 1; x++)
        {
            for(int y = -1; y <= 1; y++)
            {
                // True for every offset except (0,0), so a node gets up to eight neighbours,
                // diagonals included; cells past the grid edge are dropped below.
                if(x != y || x != 0)
                {
                    int _checkX = node.gridX + x;
                    int _checkY = node.gridY + y;
                    if (_checkX >= 0 && _checkX < gridSizeX && _checkY >= 0 && _checkY < gridSizeY)
                    {
                        _neighbours.Add(grid[_checkX, _checkY]);
                    }
                }
            }
        }
        return _neighbours;
    }
    public Node WorldPositionToGrid(Vector2 worldPosition)
    {
        if (grid == null)
        {
            Debug.LogError("Grid not initialized!");
            return null;
        }

        Vector2 _gridLowestPos = new Vector2(curRoom.lin * constLin, curRoom.col * constCol);

        Vector2 relativePosition = worldPosition - _gridLowestPos;

        float percentX = relativePosition.x / gridWorld.x;
        float percentY = relativePosition.y / gridWorld.y;

        percentX = Mathf.Clamp01(percentX);
        percentY = Mathf.Clamp01(percentY);

        // Example: with 24 columns over 24 units, a point 3.7 units right of the corner gives 3.7
        // / 24 × 24, so column 3; a point on or past the far edge clamps to column 23.
        int _gridPosX = Mathf.Clamp(Mathf.FloorToInt(gridSizeX * percentX), 0, gridSizeX - 1);
        int _gridPosY = Mathf.Clamp(Mathf.FloorToInt(gridSizeY * percentY), 0, gridSizeY - 1);

        return grid[_gridPosX, _gridPosY];
    }


    

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, new Vector2(gridWorld.x, gridWorld.y));

        if(grid != null)
        {
            foreach(Node n in grid)
            {
                // Walkable cells are drawn fully transparent and blocked ones red; cells on the
                // current path turn magenta either way.
                Gizmos.color = (n.walkable) ? new Color(1, 1, 1, 0) : Color.red;
                if(path != null && path.Contains(n))
                {
                    Gizmos.color = Color.magenta;
                }

                Gizmos.DrawCube(n.worldPos, Vector3.one * (diameter - .1f));
            }
        }
    }
}
