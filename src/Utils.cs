/// <summary>
/// Kinds of room the generator places; the minimap, spawner and save all switch on it.
/// </summary>
public enum RoomType
{
    Spawn,
    Regular,
    Boss,
    Shop,
    Treasure,
    Challange
}

public static class Utils
{
}
