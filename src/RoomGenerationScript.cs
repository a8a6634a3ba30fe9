/*
 * Declares three serializable data classes with no behaviour. RoomData gathers an index, a room
 * type, cleared and shadow flags, a minimap icon and a list d of Room entries.
 */
using System.Collections.Generic;
using UnityEngine;
using static Utils;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

[System.Serializable]
public class Room
{
    public int index;
    public int dir;
}

[System.Serializable]
public class RoomInterior
{
    public int lin;
    public int col;
}

[System.Serializable]
public class RoomData
{
    public MinimapRoom minimapRoom = null;
    public int index;
    public int lin;
    public int col;
    public bool shadow = false;
    public bool isCleared = false;
    public RoomType roomType = RoomType.Regular;
    public int roomInteriorIndex;
    public List<Room> d = new List<Room>();
    public int spawnDist = 10000000;
}
