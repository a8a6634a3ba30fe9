// Stand-in for the Unity engine, written for this project so that the game's scripts build and
// run without Unity: the player loop (life cycle, coroutines, destroys, scene loads) and cloning.
// Engine is not a Unity type: it is the handle the host and the tests drive the stand-in with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        internal static bool loading;
        internal static double time;
        internal static bool inFixedUpdate;
        internal static int frameCount;

        /// <summary>While true, new game objects are assets (prefabs): no callbacks, not found, no physics.</summary>
        public static bool BuildingAssets;
        /// <summary>Set by Application.Quit; the host stops after the frame.</summary>
        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = "";

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public double resumeAt;
            public int startedFrame;
        }

        /// <summary>Forgets every object, scene, timer and setting, as a fresh start of the player would.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) Kill(go);
            objects.Clear();
            colliders.Clear();
            sceneBuilders.Clear();
            destroyQueue.Clear();
            routines.Clear();
            Physics2D.Forget();
            pendingScene = null;
            ActiveScene = "";
            QuitRequested = false;
            BuildingAssets = false;
            time = 0;
            frameCount = 0;
            Time.timeScale = 1f;
            Input.Clear();
            Input.ClearAxes();
            Screen.fullScreen = true;
            Resources.Clear();
            PlayerPrefs.Forget();
        }

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c is Collider2D col && !c.isAsset) colliders.Add(col);
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed);
        internal static IEnumerable<Collider2D> LiveColliders() =>
            colliders.Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy);

        /// <summary>Every live scene object, for the host's screen print and lookups.</summary>
        public static IEnumerable<GameObject> Objects => SceneObjects().ToList();

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken && !loading && !c.isAsset)
            {
                mb.awoken = true;
                // Unlike Unity, OnEnable is never called after Awake here, nor when a behaviour or
                // object is enabled later.
                Call(mb, "Awake");
            }
        }

        /// <summary>Runs Awake on every behaviour of an object tree that has just become active.</summary>
        internal static void WakeTree(GameObject go)
        {
            if (loading || go.isAsset || !go.activeInHierarchy) return;
            go.awakeDone = true;
            foreach (Component c in go.components.ToList()) Awake(c);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) WakeTree(child.gameObject);
        }

        /// <summary>Loads a scene at once: what the scene held is destroyed and its builder runs.</summary>
        public static void LoadScene(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out Action build))
                throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            foreach (GameObject go in SceneObjects().ToList())
                if (!go.transform.root.gameObject.persistent) Kill(go);
            objects.RemoveAll(g => g.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            ActiveScene = name;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in SceneObjects().ToList())
                if (!go.awakeDone && go.transform.parent is null) WakeTree(go);
        }

        internal static void RequestLoad(string name) => pendingScene = name;

        internal static void RequestDestroy(Object obj, float delay)
        {
            if (obj.isAsset && (obj is GameObject || obj is Component))
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else if (obj.isAsset) obj.destroyed = true;
            else destroyQueue.Add((obj, time + delay));
        }

        /// <summary>Destroys at once; OnDestroy runs on each behaviour that had woken.</summary>
        private static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            // OnDisable never runs before OnDestroy here, unlike Unity, which disables a live
            // behaviour first.
            if (obj is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
                // As in the engine, each OnDestroy runs while the object still holds all its components.
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Call(b, "OnDestroy");
                foreach (Component c in go.components.ToList())
                {
                    c.destroyed = true;
                    if (!(c is Transform)) go.components.Remove(c);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Kill(c.gameObject); return; }
                c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Runs one 0.02 s frame of the player loop.</summary>
        public static void Frame()
        {
            frameCount++;
            time += Time.deltaTime;
            RunStarts();
            if (Time.timeScale > 0)
            {
                inFixedUpdate = true;
                try { Broadcast("FixedUpdate"); }
                finally { inFixedUpdate = false; }
                Physics2D.Step();
            }
            Broadcast("Update");
            StepRoutines();
            EndOfFrame();
        }

        private static void RunStarts()
        {
            List<MonoBehaviour> waiting;
            while ((waiting = Behaviours().Where(b => !b.started && b.awoken).ToList()).Count > 0)
                foreach (MonoBehaviour b in waiting)
                {
                    b.started = true;
                    Call(b, "Start");
                }
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => !b.destroyed && b.enabled);

        private static void Broadcast(string method)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, method);
        }

        internal static void SendTrigger(GameObject go, string method, Collider2D other)
        {
            // Behaviours that are disabled get no trigger message here, unlike Unity, which sends
            // trigger events to disabled MonoBehaviours too.
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && b.enabled && go.activeInHierarchy) Call(b, method, other);
        }

        private static void EndOfFrame()
        {
            foreach (var entry in destroyQueue.Where(e => e.at <= time + 1e-6).ToList())
            {
                destroyQueue.Remove(entry);
                Kill(entry.obj);
            }
            objects.RemoveAll(g => g.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            routines.RemoveAll(r => r.owner.destroyed);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>Calls a callback found by name, private ones too; an exception is printed and the frame goes on.</summary>
        internal static void Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                methods[(type, method)] = info;
            }
            if (info == null) return;
            try
            {
                object result = info.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                Debug.LogError($"{inner.GetType().Name}: {inner.Message} (in {type.Name}.{method})\n{inner.StackTrace}");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner, startedFrame = frameCount };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        private static void StepRoutines()
        {
            foreach (Routine r in routines.ToList())
            {
                if (Object.Dead(r.owner) || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (r.startedFrame == frameCount || time + 1e-6 < r.resumeAt) continue;
                Advance(r);
            }
        }

        /// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs to its end first.</summary>
        private static void Advance(Routine r)
        {
            r.startedFrame = frameCount;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
                    routines.Remove(r);
                    return;
                }
                if (!more) { r.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
                // Any other yielded value, a Coroutine included, resumes on the next frame here;
                // Unity waits until a yielded Coroutine has finished.
                r.resumeAt = current is WaitForSeconds w ? time + w.seconds : 0;
                return;
            }
            routines.Remove(r);
        }

        /// <summary>
        /// Clones an object with its children and components. Serialized fields are copied, and every
        /// reference into the original is pointed at its counterpart in the clone. A scriptable object
        /// is copied field by field into a new, non-asset object; those that a cloned object refers to
        /// stay shared.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original is ScriptableObject)
            {
                // This copy is shallow, so arrays, lists and nested objects stay shared with the
                // original, unlike Unity, which gives the clone its own copy of serialized data.
                T made = (T)original.Copy();
                made.isAsset = false;
                made.name = original.name + "(Clone)";
                return made;
            }
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = BuildingAssets;
            BuildingAssets = false;
            GameObject copy;
            try { copy = CopyTree(source, map); }
            finally { BuildingAssets = wasBuilding; }
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            WakeTree(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                Added(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children.Where(t => !t.destroyed))
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic ? !f.IsNotSerialized : f.GetCustomAttribute<SerializeField>() != null;
                    // Unlike Unity, a field that passes this test is copied whatever its type, so
                    // readonly fields are set too, and dictionaries and nested non-Object class
                    // instances end up shared with the original through Remap.
                    if (!serialized && t.Assembly != typeof(Engine).Assembly || t == typeof(MonoBehaviour)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
