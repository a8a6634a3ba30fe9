/*
 * Builds a dungeon level as a graph of rooms on an integer grid and draws it onto tilemaps.
 * GenerateRooms starts from a spawn room at cell (0,0), keeps a ring of candidate "shadow" cells
 * around the real rooms, and turns one weighted-random candidate into a real room at a time until
 * numberOfRooms exist. Leftover candidates are then dropped, indices compacted, and types assigned
 * before each room gets minimap and trigger objects, floor, bridges and walls. Update rerolls
 * randomGen and randomInterior every frame, and generation, type chances and interior choice all
 * read them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomGenerator : MonoBehaviour
{
    /// <summary>
    /// Counts the spawn and boss rooms too; GenerateRooms and ResetAll overwrite it.
    /// </summary>
    [SerializeField] private int numberOfRooms;
    /// <summary>
    /// Percent thresholds compared with randomGen (0..99) using &lt;=, so a value of 30 passes on
    /// 31 of the 100 possible rolls.
    /// </summary>
    [SerializeField] private int shopRoomsChance;
    [SerializeField] private int treasureRoomChance;
    [SerializeField] private int challangeRoomsChance;
    private int treasureRooms;
    private int shopRooms;
    private int challangeRooms;
    /// <summary>
    /// Highest room index handed out so far; until GenerateRooms compacts them, indices have gaps
    /// where candidates were discarded.
    /// </summary>
    private int currentRooms;
    private int realRooms;
    private int distMax;
    public static RoomGenerator Instance { get; private set; }
    public List<RoomData> rooms = new List<RoomData>();
    /// <summary>
    /// Indices of candidate rooms during generation; after compaction GenerateRooms reuses it to
    /// collect the rooms farthest from spawn.
    /// </summary>
    private List<int> shadowRooms = new List<int>();
    /// <summary>
    /// Direction tables: dir 0 is col+1, 1 is lin+1, 2 is col-1, 3 is lin-1, so opposite directions
    /// differ by 2.
    /// </summary>
    private int[] dl = { 0, 1, 0, -1 };
    private int[] dc = { 1, 0, -1, 0 };
    /// <summary>
    /// Rerolled in Update every frame as an int from 0 to 99.
    /// </summary>
    private int randomGen;
    private int randomInterior;
    private int currentLevel;
    private float timeSpent;
    private float scale = 1;
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject enemy;
    [SerializeField] private GameObject boss;
    [SerializeField] private MinimapRoom roomTest;
    [SerializeField] private Canvas canvas;
    [SerializeField] private GameObject roomParent;
    [SerializeField] private GameObject roomPoint;
    [SerializeField] private BoundsInt roomArea;
    [SerializeField] private BoundsInt bridgeAreaHor;
    [SerializeField] private BoundsInt bridgeAreaVer;
    /// <summary>
    /// Grid step in tiles: lin is multiplied by constLin for the x origin and col by constCol for
    /// the y origin of each room.
    /// </summary>
    [SerializeField] private int constLin;
    [SerializeField] private int constCol;
    [SerializeField] private Tilemap roomMap;
    [SerializeField] private Tilemap roomInteror;
    [SerializeField] private Tilemap bridgeMap;
    [SerializeField] private Tilemap wallRoomMap;
    [SerializeField] private Tilemap wallBridgeMap;
    [SerializeField] private Tilemap wallsMap;
    [SerializeField] private TileBase groundTile;
    [SerializeField] private TileBase outerWallTile;
    [SerializeField] private TileBase innerWallTile;
    [System.Serializable]
    public class RoomInteriorList
    {
        public List<RoomInterior> interior = new List<RoomInterior>();
    }
    [SerializeField] private List<RoomInteriorList> roomInteriors;

    public BoundsInt GetRoomArea()
    {
        return roomArea;
    }

    public int GetConstLin()
    {
        return constLin;
    }

    public int GetConstCol()
    {
        return constCol;
    }

    public int GetCurrentLevel()
    {
        return currentLevel;
    }

    public int GetNumberOfRooms()
    {
        return numberOfRooms;
    }

    public float GetTimeSpent()
    {
        return timeSpent;
    }

    public Tilemap GetRoomTiles()
    {
        return roomMap;
    }

    public float GetScale()
    {
        return scale;
    }

    public float GetRandomGen()
    {
        return randomGen;
    }

    /// <summary>
    /// Maps 0 to 2, 1 to 3, 2 to 0 and 3 to 1.
    /// </summary>
    int CalcOppositeDir(int dir)
    {
        if (dir>1)
            return dir - 2;
        return dir + 2;
    }
    /// <summary>
    /// Finds the first slot whose cumulative weight reaches val, e.g. v = {30,70,100} and val 45
    /// gives 1, and any val at or below v[0] gives 0.
    /// </summary>
    int BinarySearch(int roomNumber, float val, float[] v)
    {
        int st = 0;
        int dr = roomNumber - 1;
        while (st <= dr)
        {
            int mij = (st + dr) / 2;
            if (val <= v[mij] && (mij == 0 || val > v[mij - 1]))
            {
                return mij;
            }
            if (val > v[mij])
            {
                st = mij + 1;
            }
            else
            {
                dr = mij - 1;
            }
        }
        // Reached only when val is above every entry; v must be ascending for the halving to work.
        return -1;
    }
    /// <summary>
    /// Breadth-first walk from room that lowers each reached neighbour's spawnDist to at most one
    /// more than the current node's, and returns the largest distance seen. Distances are only ever
    /// lowered, never raised, and the result is 0 when the start has no links.
    /// </summary>
    int RedoDist(RoomData room)
    {
        bool[] visited = new bool[Mathf.Max(rooms.Count,currentRooms+1)];
        int max = 0;
        Queue<int> q = new Queue<int>();
        q.Enqueue(room.index);
        while(q.Count > 0) {
            int node = q.Dequeue();
            // A node can be queued by several neighbours before it is processed, so repeats are
            // skipped here.
            if (visited[node])
                continue;
            foreach (Room r in rooms[node].d)
            {
                if (visited[r.index])
                    continue;
                rooms[r.index].spawnDist = Mathf.Min(rooms[r.index].spawnDist, rooms[node].spawnDist + 1);
                max = Mathf.Max(max, rooms[r.index].spawnDist);
                // Candidate rooms get a distance but are not walked through, because they are not
                // yet part of the level.
                if (rooms[r.index].shadow == true)
                    continue;
                q.Enqueue(r.index);
            }
            visited[node] = true;
        }
        return max;
    }    
    /// <summary>
    /// Searches the rooms reachable from room for one already sitting on the neighbouring cell in
    /// direction dir; if found, links the two both ways, updates distances and returns true, so
    /// BuildGraph does not create a second room on the same cell.
    /// </summary>
    bool CheckRoom(RoomData room, int dir)
    {
        int lin = room.lin + dl[dir];
        int col = room.col + dc[dir];
        bool[] visited = new bool[Mathf.Max(rooms.Count, currentRooms + 1)];
        Queue<Room> q = new Queue<Room>();
        visited[room.index] = true;
        q.Enqueue(new Room { index = room.index, dir = dir });
        while (q.Count > 0)
        {
            Room curr = q.Dequeue();
            foreach(Room r in rooms[curr.index].d)
            {
                if (visited[r.index] == true)
                    continue;
                if (rooms[r.index].lin == lin && rooms[r.index].col == col)
                {
                    rooms[room.index].d.Add(new Room { index = r.index, dir = dir });
                    rooms[r.index].d.Add(new Room { index = room.index, dir = CalcOppositeDir(dir)  });
                    rooms[r.index].spawnDist = Mathf.Min(room.spawnDist, rooms[r.index].spawnDist)+1; 
                    distMax = Mathf.Max(distMax, rooms[r.index].spawnDist + 1);
                    return true;
                }
                visited[r.index] = true;
                // Candidates are checked for a coordinate match but not expanded, since their own
                // links only lead back into the level.
                if (rooms[r.index].shadow == true)
                    continue;
                q.Enqueue(r);
            }
        }
        return false;
    }
    /// <summary>
    /// For every side of the room that has no link yet, links to an existing room on that cell or
    /// creates a new candidate there. The first call, on the spawn room, can add four candidates;
    /// later calls add at most three, because each new real room already has the link it was
    /// reached by.
    /// </summary>
    void BuildGraph(int index)
    {
        bool[] visited = new bool[4];
        foreach(Room r in rooms[index].d)
        {
            visited[r.dir] = true;
        }
        for(int dir = 0; dir < 4; dir++)
        {
            if (visited[dir] == true)
                continue;
            if (CheckRoom(rooms[index], dir) == true)
                continue;
            RoomData newRoom = new RoomData() { roomType = RoomType.Regular, index = ++currentRooms };
            newRoom.lin = rooms[index].lin + dl[dir];
            newRoom.col = rooms[index].col + dc[dir];
            newRoom.spawnDist = rooms[index].spawnDist + 1;
            newRoom.shadow = true;
            rooms[index].d.Add(new Room { index = newRoom.index, dir = dir });
            newRoom.d.Add(new Room { index = rooms[index].index, dir = CalcOppositeDir(dir) });
            rooms.Add(newRoom);
            shadowRooms.Add(newRoom.index);
            distMax = Mathf.Max(distMax, newRoom.spawnDist);
        }
    }
    /// <summary>
    /// Picks one candidate to become real. Each weight averages a closeness share and a
    /// neighbour-count share; e.g. candidates at distance 1 and 2 with distMax 2 give closeness 2
    /// and 1 (67% and 33%), and with 1 and 2 neighbours give 33% and 67%, so both weigh 50 and prob
    /// becomes {50, 100}.
    /// </summary>
    void AddRealRoom()
    {
        int[] idx = new int[shadowRooms.Count];
        float[] prob = new float[shadowRooms.Count];
        distMax = RedoDist(rooms[0]);
        int totDist = 0, totAdiacent = 0;
        for (int i = 0; i < shadowRooms.Count; i++) 
        {
            idx[i] = distMax - rooms[shadowRooms[i]].spawnDist + 1;
            totDist += idx[i];
            totAdiacent += rooms[shadowRooms[i]].d.Count;
        }
        for (int i = 0; i < shadowRooms.Count; i++) 
        {
            float p1 = idx[i] * 100f / totDist;
            float p2 = rooms[shadowRooms[i]].d.Count * 100f / totAdiacent;
            if (i == 0)
            {
                prob[i] = (int)((p1 + p2) / 2);
            }
            else
            {
                prob[i] = prob[i-1] + (int)((p1 + p2) / 2);
            }
        }
        // randomGen is below 100, so with prob {50, 100} a roll of 45 picks slot 0 and a roll of
        // 73 picks slot 1.
        float val = randomGen % prob[shadowRooms.Count - 1];
        int ch = BinarySearch(shadowRooms.Count, val, prob);
        realRooms+=1;
        rooms[shadowRooms[ch]].shadow = false;
        // Once the last room is placed it is not expanded, so no new candidates appear.
        if (realRooms < numberOfRooms)
            BuildGraph(shadowRooms[ch]);
        // Removed only after BuildGraph, which only appends to shadowRooms, so ch still points at
        // the chosen entry until here.
        shadowRooms.RemoveAt(ch);
    }
    /// <summary>
    /// Unlinks every remaining candidate from its neighbours first, then drops all candidates, so
    /// no real room keeps a link to a removed index.
    /// </summary>
    void ClearShadow()
    {
        foreach(int it in shadowRooms)
        {
            foreach (Room r in rooms[it].d)
            {
                int index = rooms[r.index].d.FindIndex(r => r.index == it);
                if (index != -1)
                    rooms[r.index].d.RemoveAt(index);
            }
        }
        rooms.RemoveAll(r => r.shadow == true);
        shadowRooms.Clear();
    }
    /// <summary>
    /// Called with an empty rooms list and cleared tilemaps, as ResetAll and the F12 handler do
    /// after Clear. The order is fixed: build the graph, drop candidates, compact indices,
    /// recompute distances, assign types, then draw, because drawing and RoomScript rely on indices
    /// matching list positions.
    /// </summary>
    public void GenerateRooms(int numberOfRooms, int shopRooms, int treasureRooms)
    {
        this.numberOfRooms = numberOfRooms;
        this.shopRooms = shopRooms;
        this.treasureRooms = treasureRooms;
        rooms.Clear();
        shadowRooms.Clear();
        currentRooms = 0;
        realRooms = 0;
        distMax = 0;
        RoomData currRoom = new RoomData()
        {
            roomType = RoomType.Spawn,
            index = currentRooms,
            spawnDist = 0,
            lin = 0,
            col = 0,
            shadow = false,
            isCleared = true
        };
        rooms.Add(currRoom);
        realRooms+=1;
        BuildGraph(0);
        while (realRooms<numberOfRooms)
        {
            AddRealRoom();
        }    
        ClearShadow(); 
        // Maps each surviving old index to its list position. Indices stay below 3 * numberOfRooms
        // by the per-call limits in BuildGraph, so 5 * numberOfRooms entries are enough.
        int[] change = new int[5 * numberOfRooms];
        for (int i = 0; i < rooms.Count; i++)
        {
            change[rooms[i].index] = i;
        }
        for (int i = 0; i < rooms.Count; i++)
        {
            rooms[i].index = change[rooms[i].index];
            foreach(Room r in rooms[i].d)
            {
                r.index = change[r.index];
            }
        }
        // Recomputed on the compacted graph so the boss is chosen among the real rooms farthest
        // from spawn.
        distMax = RedoDist(rooms[0]);
        for(int i = 0; i < rooms.Count; i++)
        {
            if(rooms[i].spawnDist == distMax)
            {
                shadowRooms.Add(rooms[i].index);
            } 
        }
        // The int overload of Random.Range excludes its upper bound, so any of the farthest rooms
        // can be chosen.
        int randomIndex=Random.Range(0, shadowRooms.Count);
        rooms[shadowRooms[randomIndex]].roomType = RoomType.Boss;
        // Spawn and boss are excluded from the rooms that special types may replace.
        int numberOfRegularRooms=numberOfRooms-2;
        // shopRooms and treasureRooms here are the parameters, so the fields keep the values
        // passed in, while challangeRooms is the field and ends at zero. Each loop retries random
        // rooms until it hits a Regular one.
        while (numberOfRegularRooms > 0 && shopRooms > 0)
        {
            randomIndex = Random.Range(0, rooms.Count);
            if (rooms[randomIndex].roomType == RoomType.Regular)
            {
                rooms[randomIndex].roomType = RoomType.Shop;
                numberOfRegularRooms--;
                shopRooms -= 1;
            }
        }
        while (numberOfRegularRooms > 0 && challangeRooms > 0)
        {
            randomIndex = Random.Range(0, rooms.Count);
            if (rooms[randomIndex].roomType == RoomType.Regular)
            {
                rooms[randomIndex].roomType = RoomType.Challange;
                numberOfRegularRooms--;
                challangeRooms -= 1;
            }
        }
        while (numberOfRegularRooms > 0 && treasureRooms > 0)
        {
            randomIndex = Random.Range(0, rooms.Count);
            if (rooms[randomIndex].roomType == RoomType.Regular)
            {
                rooms[randomIndex].roomType = RoomType.Treasure;
                numberOfRegularRooms--;
                treasureRooms -= 1;
            }
        }
        // Reused for every room: set per linked side below and reset in the wall loop.
        bool[] walls = new bool[4];
        for (int i = 0; i < rooms.Count; i++)
        {
            Assign(rooms[i]); 
            foreach (Room r in rooms[i].d)
            {
                walls[r.dir] = true;
                // Each link is stored on both rooms, so a bridge is drawn only from the
                // lower-indexed end to draw it once.
                if (i<r.index)
                {
                    if(r.dir == 0)
                    {
                        // With a room 15 wide and a vertical bridge 3 wide, (15 - 3 - 2) / 2 + 1 =
                        // 6, so the bridge covers x offsets 6 to 8 just above the room.
                        DrawBridge(rooms[i].lin * constLin+(roomArea.size.x - bridgeAreaVer.size.x-2)/2+1, rooms[i].col * constCol + roomArea.size.y, true);
                    }else if(r.dir == 1)
                    {
                        DrawBridge(rooms[i].lin * constLin + roomArea.size.x, rooms[i].col * constCol + (roomArea.size.y - bridgeAreaHor.size.y-2)/2 +1, false);  
                    }else if(r.dir == 2)
                    {
                        DrawBridge(rooms[i].lin * constLin + (roomArea.size.x - bridgeAreaVer.size.x-2)/2+1, rooms[i].col * constCol - bridgeAreaVer.size.y, true);
                    }else if(r.dir == 3)
                    {
                        DrawBridge(rooms[i].lin * constLin - bridgeAreaHor.size.x, rooms[i].col * constCol + (roomArea.size.y - bridgeAreaHor.size.y-2)/2+1, false);
                    }
                }
            }
            // Sides without a link get a full wall, linked sides get a wall with a gap for the
            // bridge.
            for(int j = 0; j < 4; j++)
            {
                DrawRoomWalls(rooms[i], j, !walls[j]);
                walls[j] = false;
            }
            if (rooms[i].roomType == RoomType.Regular)
                DrawRegularRoomInteror(rooms[i]);
        }
        // Runs after every room trigger object exists.
        SpawnInRoom.Instance.ListenToRooms();
    }
    /// <summary>
    /// Places the minimap icon and the room trigger object at the centre of the room's cell, then
    /// fills its floor; both objects carry the room index that other code uses to find the room in
    /// rooms.
    /// </summary>
    void Assign(RoomData room)
    {
        MinimapRoom r = Instantiate(roomTest, new Vector2(room.lin * constLin + roomArea.size.x / 2f, room.col * constCol + roomArea.size.y / 2f), Quaternion.identity);
        room.minimapRoom = r.GetComponent<MinimapRoom>();
        room.minimapRoom.SetText(room.index);
        room.minimapRoom.SetSymbol(room.roomType);
        room.minimapRoom.transform.SetParent(canvas.transform, false);
        GameObject spawnRoom = Instantiate(roomPoint, new Vector2(room.lin * constLin + roomArea.size.x / 2f, room.col * constCol + roomArea.size.y / 2f), Quaternion.identity);
        RoomScript ss = spawnRoom.GetComponent<RoomScript>();
        ss.SetRoomIndex(room.index);
        ss.transform.SetParent(roomParent.transform, false);
        DrawRoom(room);
    }
    void DrawRoom(RoomData room)
    {
        BoundsInt area = roomArea;
        area.x = room.lin * constLin;
        area.y = room.col * constCol;
        TileBase[] tiles = new TileBase[area.size.x * area.size.y];
        for (int i = 0; i < tiles.Length; i++) 
        {
            tiles[i] = groundTile;
        }
        roomMap.SetTilesBlock(area,tiles);
    }
    /// <summary>
    /// Uses the layout index rolled in Update, stores it on the room so DrawInterorFromSave can
    /// redraw it, then rolls again so rooms drawn in the same frame do not all share one layout.
    /// </summary>
    void DrawRegularRoomInteror(RoomData room)
    {
        int roomIndex = randomInterior;
        room.roomInteriorIndex = roomIndex;
        randomInterior = Random.Range(0, roomInteriors.Count);
        foreach(RoomInterior inter in roomInteriors[roomIndex].interior)
        {
            Vector3Int t = new Vector3Int(room.lin * constLin + inter.lin, room.col * constCol + inter.col, 0);
            roomInteror.SetTile(t, innerWallTile);
        }
    }
    /// <summary>
    /// Draws one side's outer wall just outside the room's floor. Top and bottom rows reach one
    /// tile past each side to close the corners, while left and right columns span only the room's
    /// height.
    /// </summary>
    void DrawRoomWalls(RoomData room, int dir, bool full)
    {
        BoundsInt area = roomArea;
        area.x = room.lin * constLin;
        area.y = room.col * constCol;
        BoundsInt wallArea = area;
        if (full == true) {
            if (dir == 0)
            {
                 wallArea = new BoundsInt(new Vector3Int(area.x - 1, area.y + area.size.y, area.z), new Vector3Int(area.size.x + 2, 1, area.size.z));
            }
            else if(dir == 1)
            {
               wallArea = new BoundsInt(new Vector3Int(area.x + area.size.x, area.y, area.z), new Vector3Int(1, area.size.y, area.size.z));
               
            }else if(dir == 2)
            {
                wallArea = new BoundsInt(new Vector3Int(area.x - 1, area.y-1, area.z), new Vector3Int(area.size.x + 2, 1, area.size.z));
            }
            else if(dir == 3)
            {
                wallArea = new BoundsInt(new Vector3Int(area.x-1, area.y, area.z), new Vector3Int(1, area.size.y, area.size.z));
            }
            TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = outerWallTile;
            }
            wallRoomMap.SetTilesBlock(wallArea, tiles);
        }else
        {
            if (dir == 0)
            {
                // With a room 15 wide and a bridge 3 wide, each segment is 6 tiles: offsets -1 to
                // 4, then shifted by 11 to offsets 10 to 15, leaving offsets 5 to 9 for the bridge
                // at 6 to 8 and its two side walls.
                wallArea = new BoundsInt(new Vector3Int(area.x - 1, area.y + area.size.y, area.z), new Vector3Int((area.size.x-bridgeAreaVer.size.x-2)/2+1, 1, area.size.z));
                TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
                for (int i = 0; i < tiles.Length; i++)
                {
                    tiles[i] = outerWallTile;
                }
                wallRoomMap.SetTilesBlock(wallArea, tiles);
                wallArea.x = wallArea.x + ((area.size.x - bridgeAreaVer.size.x - 2) / 2 +1 + bridgeAreaVer.size.x + 2);
                wallRoomMap.SetTilesBlock(wallArea, tiles);
            }
            else if (dir == 1)
            {
                // With a room 11 high and a bridge 3 high, segments cover offsets 0 to 2 and 8 to
                // 10, leaving 3 to 7 for the bridge at 4 to 6 and its side walls.
                wallArea = new BoundsInt(new Vector3Int(area.x + area.size.x, area.y, area.z), new Vector3Int(1, (area.size.y - bridgeAreaHor.size.y-2)/2, area.size.z));
                TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
                for (int i = 0; i < tiles.Length; i++)
                {
                    tiles[i] = outerWallTile;
                }
                wallRoomMap.SetTilesBlock(wallArea, tiles);
                wallArea.y = wallArea.y + ((area.size.y - bridgeAreaHor.size.y - 2) / 2 + bridgeAreaHor.size.y + 2);
                wallRoomMap.SetTilesBlock(wallArea, tiles);
            }
            else if (dir == 2)
            {
                wallArea = new BoundsInt(new Vector3Int(area.x - 1, area.y - 1, area.z), new Vector3Int((area.size.x - bridgeAreaVer.size.x-2)/2+1, 1, area.size.z));
                TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
                for (int i = 0; i < tiles.Length; i++)
                {
                    tiles[i] = outerWallTile;
                }
                wallRoomMap.SetTilesBlock(wallArea, tiles);
                wallArea.x = wallArea.x + ((area.size.x - bridgeAreaVer.size.x - 2) / 2 + 1 + bridgeAreaVer.size.x + 2);
                wallRoomMap.SetTilesBlock(wallArea, tiles);
            }
            else if (dir == 3)
            {
                wallArea = new BoundsInt(new Vector3Int(area.x - 1, area.y, area.z), new Vector3Int(1, (area.size.y - bridgeAreaHor.size.y-2)/2, area.size.z));
                TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
                for (int i = 0; i < tiles.Length; i++)
                {
                    tiles[i] = outerWallTile;
                }
                wallRoomMap.SetTilesBlock(wallArea, tiles);
                wallArea.y = wallArea.y + ((area.size.y - bridgeAreaHor.size.y - 2) / 2 + bridgeAreaHor.size.y + 2);
                wallRoomMap.SetTilesBlock(wallArea, tiles);
            }
        }
        
    }
    /// <summary>
    /// Fills a bridge floor whose lower-left corner is (lin, col) on bridgeMap, then puts one-tile
    /// walls along both long sides on wallBridgeMap; flip chooses the vertical bridge size,
    /// otherwise the horizontal one.
    /// </summary>
    void DrawBridge(int lin, int col, bool flip)
    {
        BoundsInt area;
        if (flip == true)
            area = bridgeAreaVer;
        else
            area = bridgeAreaHor;
        area.x = lin;
        area.y = col;
        TileBase[] tiles = new TileBase[area.size.x * area.size.y];
        for (int i = 0; i < tiles.Length; i++) 
        {
            tiles[i] = groundTile;
        }
        bridgeMap.SetTilesBlock(area,tiles);
        BoundsInt wallArea;
        if (flip == true)
            wallArea = new BoundsInt(new Vector3Int(area.x - 1, area.y, area.z), new Vector3Int(1, area.size.y, area.size.z));
        else
            wallArea = new BoundsInt(new Vector3Int(area.x, area.y-1, area.z), new Vector3Int(area.size.x, 1, area.size.z));
        tiles = new TileBase[wallArea.size.x * wallArea.size.y];
        for(int i = 0; i < tiles.Length; i++)
        {
            tiles[i] = outerWallTile;
        }
        wallBridgeMap.SetTilesBlock(wallArea, tiles);
        // Moves from the first side wall past the bridge width to the opposite side.
        if (flip == true)
            wallArea.x = wallArea.x + (1+bridgeAreaVer.size.x);
        else
            wallArea.y = wallArea.y + (1+bridgeAreaHor.size.y);
        wallBridgeMap.SetTilesBlock(wallArea, tiles);
    }
    /// <summary>
    /// Blocks each linked side's bridge mouth with wall tiles on wallsMap; only these gaps are
    /// filled, and the outer walls are left as drawn.
    /// </summary>
    public void SpawnWalls(RoomData room)
    {
        BoundsInt area = roomArea;
        area.x = room.lin * constLin;
        area.y = room.col * constCol;
        BoundsInt wallArea;
        bool[] wallsBuilt = { false, false, false, false };
        foreach (Room r in room.d)
        {
            wallsBuilt[r.dir] = true;
        }
        if (wallsBuilt[0] == true)
        {
            // (15 - 3) / 2 = 6 equals the (15 - 3 - 2) / 2 + 1 used for the bridge, and the two
            // forms agree whenever the room is at least 2 tiles wider than the bridge, so the
            // block lands exactly on the bridge floor.
            wallArea = new BoundsInt(new Vector3Int(area.x + (roomArea.size.x - bridgeAreaVer.size.x) / 2, area.y + roomArea.size.y, area.z), new Vector3Int(bridgeAreaVer.size.x, 1, area.size.z));
            TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = outerWallTile;
            }
            wallsMap.SetTilesBlock(wallArea, tiles);
        }
        if (wallsBuilt[1] == true)
        {
            wallArea = new BoundsInt(new Vector3Int(area.x + roomArea.size.x, area.y + (roomArea.size.y - bridgeAreaHor.size.y) / 2, area.z), new Vector3Int(1, bridgeAreaHor.size.y, area.size.z));
            TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = outerWallTile;
            }
            wallsMap.SetTilesBlock(wallArea, tiles);
        }
        if (wallsBuilt[2] == true)
        {
            wallArea = new BoundsInt(new Vector3Int(area.x + (roomArea.size.x - bridgeAreaVer.size.x) / 2, area.y-1, area.z), new Vector3Int(bridgeAreaVer.size.x, 1, area.size.z));
            TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = outerWallTile;
            }
            wallsMap.SetTilesBlock(wallArea, tiles);
        }
        if (wallsBuilt[3] == true)
        {
            wallArea = new BoundsInt(new Vector3Int(area.x -1, area.y + (roomArea.size.y - bridgeAreaHor.size.y) / 2, area.z), new Vector3Int(1, bridgeAreaHor.size.y, area.size.z));
            TileBase[] tiles = new TileBase[wallArea.size.x * wallArea.size.y];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = outerWallTile;
            }
            wallsMap.SetTilesBlock(wallArea, tiles);
        }
    }
    /// <summary>
    /// Starts the next level: clears the old one, raises the level, puts the player at the centre
    /// of the spawn room and rolls special room counts before generating.
    /// </summary>
    public void ResetAll()
    {
        Clear();
        timeSpent = 0;
        currentLevel += 1;
        player.transform.position = new Vector2(roomArea.size.x / 2f, roomArea.size.y / 2f);
        treasureRooms = 0;
        // All three checks read the same roll, so a roll at or below the smallest chance enables
        // every special room.
        if (randomGen <= treasureRoomChance)
            treasureRooms = 1;
        if (randomGen <= challangeRoomsChance)
            challangeRooms = 1;
        // Random.Range(0, 2) gives 0 or 1, so level 1 yields (int)7.6 or (int)8.6, that is 7 or 8
        // rooms, and level 2 yields 10 or 11.
        numberOfRooms = (int)(Random.Range(0, 2) +5+currentLevel*2.6);
        if (randomGen <= shopRoomsChance)
            shopRooms += 1;
        // Level 1 gives 1, level 3 gives 1.2.
        scale = 1 + (currentLevel-1) / 10f;
        GenerateRooms(numberOfRooms, shopRooms, treasureRooms);
    }
    private void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Removes every trace of the current level: room lists, all six tilemaps, the minimap icons
    /// under canvas and the room trigger objects, and resets SpawnInRoom.
    /// </summary>
    public void Clear()
    {
        rooms.Clear();
        shadowRooms.Clear();
        roomMap.ClearAllTiles();
        roomInteror.ClearAllTiles();
        bridgeMap.ClearAllTiles();
        wallRoomMap.ClearAllTiles();
        wallBridgeMap.ClearAllTiles();
        wallsMap.ClearAllTiles();
        SpawnInRoom.Instance.ResetAll();
        foreach (Transform i in canvas.transform)
        {
            Destroy(i.gameObject);
        }
        foreach(Transform i in roomParent.transform)
        {
            Destroy(i.gameObject);
        }
        foreach (Transform i in roomPoint.transform)
        {
            Destroy(i.gameObject);
        }
    }
    /// <summary>
    /// Redraws one room from saved data the same way Assign and the GenerateRooms loop do, but with
    /// the saved interior. Bridges are drawn only toward higher-indexed neighbours, so calling it
    /// for every saved room draws each bridge once.
    /// </summary>
    public void RegenerateRoomFromSave(RoomData room)
    {

        MinimapRoom r = Instantiate(roomTest, new Vector2(room.lin * constLin + roomArea.size.x / 2f, room.col * constCol + roomArea.size.y / 2f), Quaternion.identity);
        room.minimapRoom = r.GetComponent<MinimapRoom>();
        room.minimapRoom.SetText(room.index);
        room.minimapRoom.SetSymbol(room.roomType);
        room.minimapRoom.transform.SetParent(canvas.transform, false);
        GameObject spawnRoom = Instantiate(roomPoint, new Vector2(room.lin * constLin + roomArea.size.x / 2f, room.col * constCol + roomArea.size.y / 2f), Quaternion.identity);
        RoomScript ss = spawnRoom.GetComponent<RoomScript>();
        ss.SetRoomIndex(room.index);
        ss.transform.SetParent(roomParent.transform, false);
        DrawRoom(room);
        bool[] walls = new bool[4];
            foreach (Room r1 in room.d)
            {
                walls[r1.dir] = true;
                if (room.index < r1.index)
                {
                    if (r1.dir == 0)
                    {
                        DrawBridge(room.lin * constLin + (roomArea.size.x - bridgeAreaVer.size.x - 2) / 2 + 1, room.col * constCol + roomArea.size.y, true);
                    }
                    else if (r1.dir == 1)
                    {
                        DrawBridge(room.lin * constLin + roomArea.size.x, room.col * constCol + (roomArea.size.y - bridgeAreaHor.size.y - 2) / 2 + 1, false);
                    }
                    else if (r1.dir == 2)
                    {
                        DrawBridge(room.lin * constLin + (roomArea.size.x - bridgeAreaVer.size.x - 2) / 2 + 1, room.col * constCol - bridgeAreaVer.size.y, true);
                    }
                    else if (r1.dir == 3)
                    {
                        DrawBridge(room.lin * constLin - bridgeAreaHor.size.x, room.col * constCol + (roomArea.size.y - bridgeAreaHor.size.y - 2) / 2 + 1, false);
                    }
                }
            }
            for (int j = 0; j < 4; j++)
            {
                DrawRoomWalls(room, j, !walls[j]);
                walls[j] = false;
            }
        if (room.roomType == RoomType.Regular)
            DrawInterorFromSave(room);
    }
    /// <summary>
    /// Redraws the interior layout stored on the room instead of rolling a new one.
    /// </summary>
    void DrawInterorFromSave(RoomData room)
    {
        foreach (RoomInterior inter in roomInteriors[room.roomInteriorIndex].interior)
        {
            Vector3Int t = new Vector3Int(room.lin * constLin + inter.lin, room.col * constCol + inter.col, 0);
            roomInteror.SetTile(t, innerWallTile);
        }
    }
    /// <summary>
    /// Returns the live list, so changes made by the caller affect the generator's rooms.
    /// </summary>
    public List<RoomData> getRoomData()
    {
        return rooms;
    }
    public void setRoomData(List<RoomData> rooms)
    {
        this.rooms = rooms;
    }
    //For save use only
    public void SetLevelSave(int level, float scale)
    {
        currentLevel = level;
        this.scale = scale;
    }
    /// <summary>
    /// Rerolls the shared random values each frame: F12 rebuilds the current level with the same
    /// counts, F11 advances to the next level.
    /// </summary>
    private void Update()
    {
        timeSpent += Time.deltaTime;
        randomGen = UnityEngine.Random.Range(0, 100);
        randomInterior = UnityEngine.Random.Range(0, roomInteriors.Count);
        if (Input.GetKeyDown(KeyCode.F12))
        {
            // The old level goes first, or its rooms would stay drawn and keep reporting old indices.
            Clear();
            GenerateRooms(numberOfRooms, shopRooms, treasureRooms);
        }
        if (Input.GetKeyDown(KeyCode.F11))
        {
            ResetAll();
        }
    }
}
