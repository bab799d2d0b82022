// Not a Unity API: the host's handle on the stand-in engine (reset, frame loop, scene and prefab registration, host events).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in engine: a host (the player or a test) resets the world (Reset first: it chooses
    /// persistentDataPath), registers scene builders and prefabs, and runs frames. The engine's state is static,
    /// as Unity's is.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<GameObject> heldObjects = new List<GameObject>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static TimeSpan lastFrameClock;
        private static int holdDepth;
        private static string resourcesRoot;

        static EngineHost()
        {
            SceneManager.Reset();
        }

        /// <summary>Raised first by Reset, so libraries clear their static state (tween lists, schedulers...).</summary>
        public static event Action Resetting;

        /// <summary>Folder of Assets/Resources; by default found by walking up from the current and the program's folder.</summary>
        public static string ResourcesRoot
        {
            get { return resourcesRoot ?? (resourcesRoot = FindResourcesRoot()); }
            set { resourcesRoot = value; }
        }

        private static string FindResourcesRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
                {
                    string candidate = Path.Combine(folder.FullName, "Assets", "Resources");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
        }

        /// <summary>
        /// Empties the world at once (every object destroyed without callbacks), keeps registered scenes and prefabs,
        /// sets time back to 0 and reloads PlayerPrefs from persistentDataPath (a new temporary folder when null).
        /// </summary>
        public static void Reset(string persistentDataPath = null)
        {
            Resetting?.Invoke();
            foreach (var gameObject in GameObjects)
            {
                MarkDestroyed(gameObject);
            }
            GameObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            pendingDestroys.Clear();
            heldObjects.Clear();
            holdDepth = 0;
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Debug.Reset();
            Screen.Reset();
            GUI.Reset();
            Resources.ClearCache();
            Application.Reset(persistentDataPath ?? Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N")));
            PlayerPrefs.Load();
            lastFrameClock = clock.Elapsed;
        }

        /// <summary>SceneManager.LoadScene(Async) of this name runs build; objects created in it belong to that scene.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Builders[name] = build;
        }

        /// <summary>
        /// Makes prefab a prefab asset that Resources.Load(resourcesPath) returns: it leaves the world, never runs,
        /// and no search finds it. Build it inside Build(...) so its scripts do not wake while it is made.
        /// </summary>
        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            foreach (var gameObject in Subtree(prefab))
            {
                gameObject.IsAsset = true;
                gameObject.Held = false;
                gameObject.Scene = null;
                GameObjects.Remove(gameObject);
                heldObjects.Remove(gameObject);
                foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>())
                {
                    Behaviours.Remove(behaviour);
                }
            }
            prefab.transform.SetParent(null, false);
            SceneManager.RemoveRoot(prefab);
            Resources.Prefabs[resourcesPath] = prefab;
        }

        /// <summary>
        /// Runs build with Awake and OnEnable held back, as Unity deserializes a scene or prefab before waking it:
        /// set the fields of the components build adds, and they wake (in creation order) when build returns.
        /// Scene builders always run inside it.
        /// </summary>
        public static void Build(Action build)
        {
            holdDepth++;
            try
            {
                build();
            }
            finally
            {
                holdDepth--;
                if (holdDepth == 0)
                {
                    ReleaseHeld();
                }
            }
        }

        /// <summary>Runs one frame on the wall clock (the step is the real time since the last frame, capped as Unity does).</summary>
        public static void Frame()
        {
            TimeSpan now = clock.Elapsed;
            float elapsed = (float)(now - lastFrameClock).TotalSeconds;
            lastFrameClock = now;
            RunFrame(elapsed, true);
        }

        /// <summary>Runs one frame that advances engine time by deltaTime seconds (tests).</summary>
        public static void Frame(float deltaTime)
        {
            lastFrameClock = clock.Elapsed;
            RunFrame(deltaTime, false);
        }

        /// <summary>Sends OnApplicationPause(paused) to every active and enabled behaviour, as the phone does on leaving or returning.</summary>
        public static void Pause(bool paused)
        {
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.EnableCalled)
                {
                    LifecycleMethods.Call(behaviour, behaviour.Methods.OnApplicationPause, paused);
                }
            }
        }

        /// <summary>Sends OnApplicationQuit to every active and enabled behaviour, destroys every object with callbacks, and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.EnableCalled)
                {
                    LifecycleMethods.Call(behaviour, behaviour.Methods.OnApplicationQuit);
                }
            }
            foreach (var gameObject in GameObjects.ToArray())
            {
                if (gameObject && gameObject.transform.parent == null)
                {
                    DestroyNow(gameObject);
                }
            }
            PlayerPrefs.Save();
        }

        /// <summary>Presses the IMGUI button labelled text in the next OnGUI pass (GUI.Button/GUILayout.Button return true once).</summary>
        public static void ClickGUI(string text)
        {
            GUI.PendingClick = text;
        }

        /// <summary>The labels and button texts that the last OnGUI pass showed.</summary>
        public static IReadOnlyList<string> GUITexts
        {
            get { return GUI.LastPass; }
        }

        private static MonoBehaviour[] LiveBehaviours()
        {
            return Behaviours.Where(behaviour => !behaviour.IsDestroyed).ToArray();
        }

        private static void RunFrame(float elapsed, bool capStep)
        {
            Time.Advance(elapsed, capStep);
            Input.BeginFrame();
            RunStarts();
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.EnableCalled && behaviour.Started && !behaviour.IsDestroyed)
                {
                    LifecycleMethods.Call(behaviour, behaviour.Methods.Update);
                }
            }
            ResumeCoroutines(false);
            SceneManager.Tick();
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.EnableCalled && behaviour.Started && !behaviour.IsDestroyed)
                {
                    LifecycleMethods.Call(behaviour, behaviour.Methods.LateUpdate);
                }
            }
            GUI.BeginPass();
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.EnableCalled && !behaviour.IsDestroyed && behaviour.Methods.OnGUI != null)
                {
                    LifecycleMethods.Call(behaviour, behaviour.Methods.OnGUI);
                }
            }
            GUI.EndPass();
            ResumeCoroutines(true);
            RunDestroys();
        }

        /// <summary>Start for every active, enabled behaviour not yet started (also those created by a Start).</summary>
        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var waiting = Behaviours.Where(behaviour => behaviour.EnableCalled && !behaviour.Started && !behaviour.IsDestroyed).ToArray();
                if (waiting.Length == 0)
                {
                    return;
                }
                foreach (var behaviour in waiting)
                {
                    if (behaviour.Started || !behaviour.EnableCalled || behaviour.IsDestroyed || IsBeingDestroyed(behaviour))
                    {
                        continue;
                    }
                    behaviour.Started = true;
                    var routine = LifecycleMethods.Call(behaviour, behaviour.Methods.Start) as System.Collections.IEnumerator;
                    if (routine != null)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
        }

        /// <summary>True when a Destroy due this frame targets the behaviour or its object (it gets no Start, as in Unity).</summary>
        private static bool IsBeingDestroyed(MonoBehaviour behaviour)
        {
            foreach (var entry in pendingDestroys)
            {
                if (entry.Value <= Time.time && (entry.Key == behaviour
                    || (entry.Key is GameObject target && behaviour.transform.IsChildOf(target.transform))))
                {
                    return true;
                }
            }
            return false;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.IsReady(endOfFrame))
                {
                    coroutine.Step();
                }
            }
        }

        /// <summary>Executes the destroys that are due (delay 0: this frame's end), including those their OnDestroy asks for.</summary>
        private static void RunDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = pendingDestroys.Where(entry => entry.Value <= Time.time).ToArray();
                if (due.Length == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(entry => entry.Value <= Time.time);
                foreach (var entry in due)
                {
                    if (entry.Key)
                    {
                        DestroyNow(entry.Key);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(target, Time.time + Math.Max(0f, delay)));
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.Children.ToArray())
            {
                foreach (var gameObject in Subtree(child.gameObject))
                {
                    yield return gameObject;
                }
            }
        }

        /// <summary>Destroys now: OnDisable then OnDestroy (for the whole hierarchy of a GameObject), then detaches it.</summary>
        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject gameObject:
                    var all = Subtree(gameObject).ToArray();
                    var behaviours = all.SelectMany(item => item.Components.OfType<MonoBehaviour>()).ToArray();
                    foreach (var behaviour in behaviours)
                    {
                        Disable(behaviour);
                    }
                    foreach (var behaviour in behaviours)
                    {
                        Finish(behaviour);
                    }
                    if (gameObject.transform.parent != null)
                    {
                        gameObject.transform.parent.Children.Remove(gameObject.transform);
                    }
                    SceneManager.RemoveRoot(gameObject);
                    foreach (var item in all)
                    {
                        MarkDestroyed(item);
                        GameObjects.Remove(item);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component component:
                    if (component is MonoBehaviour monoBehaviour)
                    {
                        Disable(monoBehaviour);
                        Finish(monoBehaviour);
                    }
                    component.IsDestroyed = true;
                    component.gameObject.Components.Remove(component);
                    break;
                default:
                    target.IsDestroyed = true;
                    break;
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.EnableCalled && !behaviour.IsDestroyed)
            {
                behaviour.EnableCalled = false;
                LifecycleMethods.Call(behaviour, behaviour.Methods.OnDisable);
            }
        }

        private static void Finish(MonoBehaviour behaviour)
        {
            behaviour.StopAllCoroutines();
            if (behaviour.Awoken && !behaviour.IsDestroyed)
            {
                LifecycleMethods.Call(behaviour, behaviour.Methods.OnDestroy);
            }
            behaviour.IsDestroyed = true;
            Behaviours.Remove(behaviour);
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.IsDestroyed = true;
            foreach (var component in gameObject.Components)
            {
                component.IsDestroyed = true;
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.Coroutines.Clear();
                }
            }
        }

        /// <summary>A new GameObject joins the world, in the scene being built or the active scene; held while building.</summary>
        internal static void RegisterGameObject(GameObject gameObject)
        {
            GameObjects.Add(gameObject);
            MoveToScene(gameObject, SceneManager.SceneForNewObjects(), true);
            if (holdDepth > 0)
            {
                gameObject.Held = true;
                heldObjects.Add(gameObject);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour && !component.gameObject.IsAsset)
            {
                Behaviours.Add(behaviour);
                RefreshBehaviour(behaviour);
            }
        }

        /// <summary>Sets the scene of a hierarchy; asRoot adds it to the scene's roots.</summary>
        internal static void MoveToScene(GameObject gameObject, SceneData scene, bool asRoot)
        {
            if (gameObject.IsAsset)
            {
                return;
            }
            foreach (var item in Subtree(gameObject))
            {
                item.Scene = scene;
            }
            if (asRoot && scene != null && !scene.Roots.Contains(gameObject))
            {
                scene.Roots.Add(gameObject);
            }
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable up to date with its enabled flag and its object's activity.</summary>
        internal static void RefreshBehaviour(MonoBehaviour behaviour)
        {
            var gameObject = behaviour.gameObject;
            if (behaviour.IsDestroyed || gameObject.Held || gameObject.IsAsset)
            {
                return;
            }
            bool active = gameObject.activeInHierarchy;
            if (active && !behaviour.Awoken)
            {
                behaviour.Awoken = true;
                LifecycleMethods.Call(behaviour, behaviour.Methods.Awake);
                if (behaviour.IsDestroyed)
                {
                    return;
                }
                active = gameObject.activeInHierarchy;
            }
            bool shouldEnable = active && behaviour.enabled;
            if (shouldEnable && !behaviour.EnableCalled)
            {
                behaviour.EnableCalled = true;
                LifecycleMethods.Call(behaviour, behaviour.Methods.OnEnable);
            }
            else if (!shouldEnable && behaviour.EnableCalled)
            {
                behaviour.EnableCalled = false;
                LifecycleMethods.Call(behaviour, behaviour.Methods.OnDisable);
            }
            if (!gameObject.activeInHierarchy)
            {
                behaviour.StopAllCoroutines();
            }
        }

        /// <summary>After an activity change: refreshes every behaviour of the hierarchy, parents first.</summary>
        internal static void RefreshHierarchy(GameObject root)
        {
            foreach (var gameObject in Subtree(root).ToArray())
            {
                foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>().ToArray())
                {
                    RefreshBehaviour(behaviour);
                }
            }
        }

        /// <summary>Runs make with new objects held; they wake when the outermost hold ends.</summary>
        internal static T Hold<T>(Func<T> make)
        {
            T result = default(T);
            Build(() => result = make());
            return result;
        }

        private static void ReleaseHeld()
        {
            var released = heldObjects.ToArray();
            heldObjects.Clear();
            foreach (var gameObject in released)
            {
                gameObject.Held = false;
            }
            foreach (var gameObject in released)
            {
                if (!gameObject.IsDestroyed && !gameObject.IsAsset)
                {
                    foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>().ToArray())
                    {
                        RefreshBehaviour(behaviour);
                    }
                }
            }
        }
    }
}
