// Stand-in for the Unity engine, written for this project so that the game's scripts build and
// run without Unity: tilemaps, scenes, UI, TextMesh Pro, the event system, audio mixer, and the
// namespaces the scripts import without using anything in them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }
    public class Tile : TileBase { }

    /// <summary>Unit cells from the object's position; a cell holds a tile or nothing.</summary>
    public class Tilemap : Component
    {
        private readonly Dictionary<(int, int), TileBase> tiles = new Dictionary<(int, int), TileBase>();

        internal int Count => tiles.Count;
        internal IEnumerable<Vector3Int> Cells => tiles.Keys.Select(k => new Vector3Int(k.Item1, k.Item2, 0));

        public void SetTile(Vector3Int cell, TileBase tile)
        {
            if (tile == null) tiles.Remove((cell.x, cell.y));
            else tiles[(cell.x, cell.y)] = tile;
        }

        /// <summary>Fills the block x fastest, then y; a block with a zero size fills nothing.</summary>
        public void SetTilesBlock(BoundsInt area, TileBase[] tileArray)
        {
            int i = 0;
            for (int z = 0; z < area.size.z; z++)
                for (int y = 0; y < area.size.y; y++)
                    for (int x = 0; x < area.size.x; x++, i++)
                        if (i < tileArray.Length) SetTile(new Vector3Int(area.x + x, area.y + y, area.z + z), tileArray[i]);
        }

        public bool HasTile(Vector3Int cell) => tiles.ContainsKey((cell.x, cell.y));
        public void ClearAllTiles() => tiles.Clear();
        public int GetUsedTilesCount() => tiles.Count;

        public Vector3Int WorldToCell(Vector3 world)
        {
            Vector3 local = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int cell) => transform.position + new Vector3(cell.x, cell.y, 0);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : ScriptableObject
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
        public IReadOnlyDictionary<string, float> Parameters => parameters;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerDrag;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>Set by the host while the pointer is on the inventory (during a drag).</summary>
        public static bool PointerOverUI;
        public bool IsPointerOverGameObject() => PointerOverUI;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}

// Imported by the scripts, with nothing in them used.
namespace UnityEngine.Rendering { internal class Imported { } }
namespace UnityEngine.UIElements { internal class Imported { } }
