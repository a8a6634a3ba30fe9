// Stand-in for the Unity player, written for this project: it loads the scenes that Scenes.cs
// builds, runs frames and feeds typed input to the game's scripts, as the player and its event
// system would. It does none of the game's work itself.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class Host
{
    private readonly TextWriter output;
    private InventoryItem hovered;

    public Scenes Scenes { get; }

    /// <summary>Starts the player: options --seed N, --data DIR, --enemy dash; then the main menu.</summary>
    public Host(string[] args, TextWriter output = null)
    {
        this.output = output ?? Console.Out;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        int seed = Environment.TickCount;
        bool dash = false;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
            else if (args[i] == "--data") Application.persistentDataPath = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--enemy") dash = args[i + 1] == "dash";
            else throw new ArgumentException("unknown option " + args[i]);
        }
        UnityEngine.Random.InitState(seed);
        Scenes = new Scenes(dash);
        Engine.LoadScene("MainMenuScene");
    }

    public static int Main(string[] args)
    {
        Host host;
        try { host = new Host(args); }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message + "\nusage: dotnet run --project host [-- --seed N] [--data DIR] [--enemy dash]");
            return 2;
        }
        Console.WriteLine("Loaded " + Engine.ActiveScene + ". Type commands, one a line ('help' lists them).");
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line)) { }
        return 0;
    }

    /// <summary>Carries out one command; false once the player has stopped.</summary>
    public bool Execute(string line)
    {
        string[] t = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (t.Length == 0 || t[0].StartsWith("#")) return true;
        try
        {
            switch (t[0])
            {
                case "quit": return false;
                case "frames": Run(int.Parse(t[1])); break;
                case "press": Input.PressKey(Enum.Parse<KeyCode>(t[1], true)); Run(1); break;
                case "fire": Input.PressButton("Fire1"); Run(1); break;
                case "scroll": Input.mouseScrollDelta = new Vector2(0, float.Parse(t[1])); Run(1); break;
                case "axis": Input.SetAxis(t[1], float.Parse(t[2])); break;
                case "mouse": Input.mousePosition = ToScreen(new Vector3(float.Parse(t[1]), float.Parse(t[2]))); break;
                case "button": Button(t); break;
                case "slider": (Need(t[1]).GetComponent<Slider>() ?? throw new HostException("no slider on '" + t[1] + "'")).value = float.Parse(t[2]); break;
                case "drag": Drag(t[1], t[2]); break;
                case "hover": Hover(t[1]); break;
                case "unhover": Unhover(); break;
                case "show": output.Write(Show(t.Length > 1 ? string.Join(" ", t.Skip(1)) : null)); break;
                case "help": output.WriteLine(Help); break;
                default: output.WriteLine("host: unknown command '" + t[0] + "' ('help' lists them)"); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is HostException)
        {
            output.WriteLine("host: " + (e is IndexOutOfRangeException ? "missing argument for '" + t[0] + "'" : e.Message));
        }
        return !Engine.QuitRequested;
    }

    private const string Help = "frames N | press KEY | axis NAME V | mouse X Y | fire | scroll N | button OBJ METHOD [ARG] | " +
        "slider OBJ V | drag FROM TO | hover SLOT | unhover | show [OBJ] | quit";

    private class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }

    /// <summary>Runs frames; each key, button and wheel input lasts for the first of them.</summary>
    public void Run(int frames)
    {
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            Engine.Frame();
            Input.Clear();
        }
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    private static GameObject Need(string name) => Find(name) ?? throw new HostException("no active object named '" + name + "'");

    private static Vector3 ToScreen(Vector3 world)
    {
        Camera camera = Find("Main Camera")?.GetComponent<Camera>();
        if (camera != null) return camera.WorldToScreenPoint(world);
        return new Vector3(Screen.width / 2f + world.x * Screen.height / 10f, Screen.height / 2f + world.y * Screen.height / 10f);
    }

    /// <summary>What a UI button wired in the scene does: a method of a behaviour on the object, then the frame.</summary>
    private void Button(string[] t)
    {
        for (int split = t.Length - 1; split >= 2; split--)
        {
            GameObject target = Find(string.Join(" ", t.Skip(1).Take(split - 1)));
            if (target == null) continue;
            string method = t[split];
            string argument = split + 1 < t.Length ? string.Join(" ", t.Skip(split + 1)) : null;
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo info = behaviour.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
                if (info == null) continue;
                object[] args = argument == null ? new object[0] : new[] { Argument(argument, info.GetParameters()[0].ParameterType) };
                try { info.Invoke(behaviour, args); }
                catch (TargetInvocationException e)
                {
                    Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message}\n{e.InnerException.StackTrace}");
                }
                Run(1);
                return;
            }
        }
        throw new HostException("no active object with a button method '" + string.Join(" ", t.Skip(1)) + "'");
    }

    private object Argument(string text, Type type)
    {
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            return Scenes.Assets.TryGetValue(text, out UnityEngine.Object asset) ? asset : throw new HostException("no asset named '" + text + "'");
        if (type == typeof(bool)) return bool.Parse(text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    private static InventoryItem ItemIn(string slot) =>
        Need(slot).GetComponentInChildren<InventoryItem>() ?? throw new HostException("no item in '" + slot + "'");

    /// <summary>Drags the item in one slot onto another: begin drag, drag, drop on the target, end drag.</summary>
    private void Drag(string from, string to)
    {
        InventoryItem item = ItemIn(from);
        GameObject target = Need(to);
        PointerEventData data = new PointerEventData(EventSystem.current) { pointerDrag = item.gameObject, position = target.transform.position };
        EventSystem.PointerOverUI = true;
        try
        {
            foreach (IBeginDragHandler h in item.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            foreach (IDragHandler h in item.GetComponents<IDragHandler>()) h.OnDrag(data);
            foreach (IDropHandler h in target.GetComponents<IDropHandler>()) h.OnDrop(data);
            foreach (IEndDragHandler h in item.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }
        finally { EventSystem.PointerOverUI = false; }
        Run(1);
    }

    private void Hover(string slot)
    {
        Unhover();
        hovered = ItemIn(slot);
        foreach (IPointerEnterHandler h in hovered.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(EventSystem.current));
        Run(1);
    }

    private void Unhover()
    {
        if (hovered != null)
            foreach (IPointerExitHandler h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData(EventSystem.current));
        hovered = null;
    }

    /// <summary>The screen as text: each active object, indented by hierarchy, and what it shows.</summary>
    public string Show(string root = null)
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine($"scene {Engine.ActiveScene}  time {Time.time:0.00}  timeScale {Time.timeScale}");
        var roots = root != null ? new[] { Need(root) } : Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy);
        foreach (GameObject go in roots) Describe(go, 0, text);
        return text.ToString();
    }

    private static void Describe(GameObject go, int depth, StringBuilder text)
    {
        text.Append(new string(' ', depth * 2)).Append(go.name).Append(' ').Append(go.transform.position);
        foreach (Component c in go.GetComponents<Component>())
        {
            string shown = c switch
            {
                Image i => $"Image {i.sprite?.name ?? "none"} fill {i.fillAmount:0.00}{(i.enabled ? "" : " off")}{(i.color == Color.white ? "" : " " + i.color)}",
                TMP_Text s => $"text \"{s.text?.Replace("\n", "\\n")}\"",
                SpriteRenderer r => $"SpriteRenderer {r.sprite?.name ?? "none"}{(r.enabled ? "" : " off")}{(r.color == Color.white ? "" : " " + r.color)}",
                Animator a => $"Animator {a.State} speed {a.speed}{(a.Triggers.Any() ? " triggers " + string.Join(",", a.Triggers) : "")}",
                AudioSource s => $"AudioSource {s.clip?.name ?? "none"} volume {s.volume:0.00}{(s.isPlaying ? " playing" : "")}{(s.LastOneShot != null ? " last " + s.LastOneShot.name : "")}",
                Slider s => $"Slider {s.value:0.00}",
                Tilemap m => $"Tilemap {m.GetUsedTilesCount()} tiles",
                _ => c.GetType().GetFields().Where(f => f.FieldType == typeof(AudioMixer)).Select(f => f.GetValue(c) as AudioMixer)
                    .Where(m => m != null).Select(m => "AudioMixer " + string.Join(" ", m.Parameters.Select(p => p.Key + "=" + p.Value))).FirstOrDefault(),
            };
            if (shown != null) text.Append(" [").Append(shown).Append(']');
        }
        text.AppendLine();
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, text);
    }
}
