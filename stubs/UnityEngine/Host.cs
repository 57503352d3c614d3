// Stand-in for the Unity engine, written for this project from how its scripts call it: the scene,
// the frame loop, resources and levels, which the engine runs for the scripts. Host is the part the
// start program and the tests call in place of the engine's own player.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<GameObject> Built = new List<GameObject>();
        internal static readonly Dictionary<string, GameObject> Resources = new Dictionary<string, GameObject>();
        internal static readonly List<KeyValuePair<string, Action>> Levels = new List<KeyValuePair<string, Action>>();
        internal static int BuildingAsset;
        internal static bool InFrame;
        internal static string PendingLevel;

        internal static void Add(GameObject go)
        {
            if (BuildingAsset > 0)
            {
                Built.Add(go);
                return;
            }
            if (go.transform.parent == null && !Roots.Contains(go))
                Roots.Add(go);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return Roots.ToList().SelectMany(r => r.Hierarchy()).ToList();
        }

        internal static List<T> Alive<T>() where T : Component
        {
            return AllObjects().Where(g => g.Alive).SelectMany(g => g.Components).OfType<T>().Where(c => !c.Destroyed).ToList();
        }

        /// <summary>
        /// Builds objects as assets: no messages run, and none of them joins the scene.
        /// </summary>
        internal static List<GameObject> Build(Action build)
        {
            BuildingAsset++;
            var start = Built.Count;
            try
            {
                build();
            }
            finally
            {
                BuildingAsset--;
            }
            var made = Built.Skip(start).ToList();
            Built.RemoveRange(start, made.Count);
            return made;
        }

        internal static void LoadLevel(string name)
        {
            var index = Levels.FindIndex(l => l.Key == name);
            if (index < 0)
                throw new ArgumentException("Level '" + name + "' is not in the build.");
            foreach (var root in Roots.Where(r => !r.KeepOnLoad).ToList())
                root.DestroyNow();
            Application.loadedLevelName = name;
            var made = Build(Levels[index].Value);
            foreach (var go in made)
                go.IsAsset = false;
            var roots = made.Where(g => g.transform.parent == null).ToList();
            Roots.AddRange(roots);
            foreach (var root in roots)
                root.Activate();
            foreach (var c in Alive<MonoBehaviour>())
                if (!c.Destroyed)
                    c.Message("OnLevelWasLoaded", index);
        }

        internal static void ProcessDestroyed()
        {
            while (PendingDestroy.Count > 0)
            {
                var obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                var go = obj as GameObject;
                if (go != null)
                {
                    go.DestroyNow();
                }
                else if (obj is Component && !obj.Destroyed)
                {
                    var component = (Component)obj;
                    if (component.gameObject.activeInHierarchy)
                        component.Sleep(true);
                    component.Message("OnDestroy");
                    component.Destroyed = true;
                    component.gameObject.Components.Remove(component);
                }
            }
        }
    }

    /// <summary>
    /// What the engine's player does for the scripts: resources, levels, the frame loop and quitting.
    /// </summary>
    public static partial class Host
    {
        /// <summary>
        /// Adds a prefab that Resources.Load finds by name. It is an asset: only its clones come
        /// alive.
        /// </summary>
        public static GameObject AddResource(string name, Action<GameObject> build)
        {
            GameObject prefab = null;
            Scene.Build(() =>
            {
                prefab = new GameObject(name);
                build(prefab);
            });
            Scene.Resources[name] = prefab;
            return prefab;
        }

        /// <summary>
        /// Adds a level that Application.LoadLevel loads by name; its build index is the order of
        /// adding.
        /// </summary>
        public static void AddLevel(string name, Action build)
        {
            Scene.Levels.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>
        /// Runs one frame: Start where due, FixedUpdate, the built-in components, Update, then the
        /// coroutines; objects destroyed and a level loaded during the frame go at its end.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Scene.InFrame = true;
            try
            {
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                Time.frameCount++;
                foreach (var c in Scene.Alive<MonoBehaviour>().Where(c => c.enabled && c.Awoken && !c.Started))
                {
                    if (c.Destroyed || !c.enabled)
                        continue;
                    c.Started = true;
                    c.Message("Start");
                }
                Send("FixedUpdate");
                foreach (var c in Scene.Alive<Component>().Where(c => !(c is MonoBehaviour) && c.IsEnabled))
                    c.EngineUpdate();
                Send("Update");
                foreach (var c in Scene.Alive<MonoBehaviour>())
                    foreach (var routine in c.Coroutines.ToList())
                    {
                        if (c.Destroyed || !c.Coroutines.Contains(routine) || routine.StepFrame == Time.frameCount || !routine.Ready)
                            continue;
                        routine.StepFrame = Time.frameCount;
                        routine.Step();
                        if (routine.Finished)
                            c.Coroutines.Remove(routine);
                    }
            }
            finally
            {
                Scene.InFrame = false;
            }
            Scene.ProcessDestroyed();
            if (Scene.PendingLevel != null)
            {
                var level = Scene.PendingLevel;
                Scene.PendingLevel = null;
                Scene.LoadLevel(level);
            }
        }

        static void Send(string message)
        {
            foreach (var c in Scene.Alive<MonoBehaviour>().Where(c => c.enabled && c.Started))
                if (!c.Destroyed && c.enabled && c.gameObject.activeInHierarchy)
                    c.Message(message);
        }

        /// <summary>
        /// Runs frames of the given length for that many seconds of game time.
        /// </summary>
        public static void Wait(float seconds, float deltaTime = 0.02f)
        {
            for (var t = 0f; t < seconds - 1e-4f; t += deltaTime)
                Frame(deltaTime);
        }

        /// <summary>
        /// The app goes to the background (true) or comes back (false): every live script hears it.
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (var c in Scene.Alive<MonoBehaviour>())
                c.Message("OnApplicationPause", paused);
        }

        /// <summary>
        /// The app quits as on a phone: it is paused, then every object is destroyed.
        /// </summary>
        public static void Quit()
        {
            Pause(true);
            foreach (var root in Scene.Roots.ToList())
                root.DestroyNow();
            Scene.PendingDestroy.Clear();
        }

        /// <summary>
        /// Drops every object, resource and level without a message, and resets time and the
        /// device, so that a new run starts clean.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in Scene.AllObjects())
            {
                go.Destroyed = true;
                foreach (var c in go.Components)
                    c.Destroyed = true;
            }
            Scene.Roots.Clear();
            Scene.PendingDestroy.Clear();
            Scene.Resources.Clear();
            Scene.Levels.Clear();
            Scene.PendingLevel = null;
            Application.loadedLevelName = null;
            Time.time = 0;
            Time.deltaTime = 0;
            Input.Reset();
            QualitySettings.SetQualityLevel(0);
        }
    }
}
