// Not part of Unity: the host side of the engine stand-in (frame loop, input, data folder, resources),
// used by the example and the tests in place of Unity's player loop.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static int frame;
        static bool endOfFrame;
        static bool inFrame;
        static string dataPath;

        /// <summary>Game time one Frame() advances.</summary>
        public static float FrameTime = 1f / 30;

        /// <summary>
        /// While true, Frame() keeps game time from running ahead of the clock, so what a server sends
        /// arrives after as much game time as it took (the Photon stand-in sets it while connected).
        /// </summary>
        public static bool RealTime;
        static Stopwatch pace;
        static double paceFrom;

        /// <summary>What Application.internetReachability reports; true unless the host switches it off.</summary>
        public static bool Reachable = true;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Raised when a Text, TextMesh, GUIText or InputField gets a new text.</summary>
        public static event Action<Object, string> Shown;

        /// <summary>The clipboard's text (GUIUtility.systemCopyBuffer); Copied is raised when it is set.</summary>
        public static string Clipboard = string.Empty;
        public static event Action<string> Copied;

        /// <summary>Folder for persistent data (Application.persistentDataPath, PlayerPrefs).</summary>
        public static string DataPath
        {
            get
            {
                // Unlike Unity's read-only Application.persistentDataPath, this folder comes from
                // NARDI_DATA or else "nardi-data" under the working directory, and the host may
                // set it; setting it unloads PlayerPrefs so they are read from the new folder.
                return dataPath ??= Environment.GetEnvironmentVariable("NARDI_DATA")
                    ?? Path.Combine(Environment.CurrentDirectory, "nardi-data");
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Unload();
            }
        }

        /// <summary>The live GameObjects, active or not.</summary>
        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToList(); }
        }

        /// <summary>Runs one frame: posted actions, Start, Update, coroutines, end of frame, destroys.</summary>
        public static void Frame()
        {
            frame++;
            inFrame = true;
            // Every frame advances Time.deltaTime by the fixed FrameTime, whereas Unity measures
            // it from the real time between frames; with RealTime set, the stub sleeps to keep
            // game time from running ahead of the clock.
            Time.deltaTime = FrameTime;
            Time.now += FrameTime;
            if (RealTime)
            {
                if (pace == null)
                {
                    pace = Stopwatch.StartNew();
                    paceFrom = Time.now;
                }
                double ahead = Time.now - paceFrom - pace.Elapsed.TotalSeconds;
                if (ahead > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
                else
                {
                    // Time spent with no frames (waiting for input) is not made up afterwards.
                    pace.Restart();
                    paceFrom = Time.now;
                }
            }
            else
                pace = null;
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            while (posted.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.started && b.enabled && b.gameObject.activeInHierarchy)
                    b.Call("Update");
            }
            foreach (var c in coroutines.ToList())
                if (!c.done && Ready(c))
                    Step(c);
            endOfFrame = true;
            foreach (var c in coroutines.ToList())
                if (!c.done && c.wait is WaitForEndOfFrame && frame >= c.frame)
                    Step(c);
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            keysDown.Clear();
            endOfFrame = inFrame = false;
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        /// <summary>Queues an action for the main thread; it runs at the start of the next Frame(). Thread-safe.</summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        /// <summary>What Resources.Load(path) returns. A GameObject becomes an asset: it leaves the scene.</summary>
        public static void AddResource(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject go)
                foreach (var o in go.Hierarchy())
                {
                    objects.Remove(o);
                    foreach (var b in o.components.OfType<MonoBehaviour>())
                    {
                        behaviours.Remove(b);
                        StopCoroutines(c => c.owner == b);
                    }
                }
        }

        /// <summary>Destroys every object and forgets coroutines, resources and input; time back to 0.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToList())
                if (o.transform.parent == null)
                    DestroyNow(o);
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            resources.Clear();
            pendingKeys.Clear();
            keysDown.Clear();
            posted.Clear();
            frame = 0;
            Time.now = 0;
            Time.deltaTime = 0;
            QuitRequested = false;
            Reachable = true;
            RealTime = false;
        }

        internal static void Show(Object source, string text)
        {
            Shown?.Invoke(source, text);
        }

        internal static void Copy(string text)
        {
            Clipboard = text;
            Copied?.Invoke(text);
        }

        internal static Object Load(string path, Type type)
        {
            return resources.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset) ? asset : null;
        }

        internal static void DestroyLater(Object o)
        {
            if (!pendingDestroy.Contains(o))
                pendingDestroy.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            if (o is GameObject go)
            {
                var all = go.Hierarchy().ToList();
                foreach (var b in all.SelectMany(x => x.components).OfType<MonoBehaviour>().ToList())
                    Remove(b);
                go.transform.parent?.children.Remove(go.transform);
                foreach (var x in all)
                {
                    foreach (var c in x.components)
                        c.destroyed = true;
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here, while Unity refuses it and logs
                // an error.
                if (o is Transform)
                    return;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour b)
                    Remove(b);
                c.destroyed = true;
            }
            else
                o.destroyed = true;
        }

        static void Remove(MonoBehaviour b)
        {
            // Only OnDestroy is called here, and only for a behaviour that got Awake; Unity also
            // calls OnDisable first on an enabled behaviour of an active object.
            if (b.awoken)
                b.Call("OnDestroy");
            behaviours.Remove(b);
            StopCoroutines(c => c.owner == b);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.Where(c => match(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (frame < c.frame || c.wait is WaitForEndOfFrame)
                return false;
            switch (c.wait)
            {
                case WaitForSeconds _:
                    return Time.now + 1e-5 >= c.until;
                case Coroutine nested:
                    return nested.done;
                case WWW www:
                    return www.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            var y = c.routine.Current;
            c.frame = y is WaitForEndOfFrame && inFrame && !endOfFrame ? frame : frame + 1;
            if (y is WaitForSeconds wait)
                c.until = Time.now + wait.seconds;
            if (y is IEnumerator nested)
                y = StartCoroutine(c.owner, nested, null);
            c.wait = y;
        }
    }
}
