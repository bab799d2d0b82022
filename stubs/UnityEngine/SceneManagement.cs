// Stand-in for Unity's UnityEngine.SceneManagement: scenes built by host-registered builders, async loads and unloads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>The engine's record of one scene.</summary>
    internal sealed class SceneData
    {
        public string Name;
        public int Handle;
        public bool IsLoaded;
        public readonly List<GameObject> Roots = new List<GameObject>();
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    /// <summary>A handle on a scene; the default value is not valid.</summary>
    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.Name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.IsLoaded; }
        }

        public int handle
        {
            get { return data?.Handle ?? 0; }
        }

        public static bool operator ==(Scene left, Scene right) { return left.handle == right.handle; }
        public static bool operator !=(Scene left, Scene right) { return left.handle != right.handle; }
        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object other) { return other is Scene scene && Equals(scene); }
        public override int GetHashCode() { return handle; }
    }

    /// <summary>
    /// Loads scenes by running the builder the host registered for the name (EngineHost.RegisterScene).
    /// LoadScene builds at once; LoadSceneAsync loads over frames (progress 0.5, then 0.9, where it stays while
    /// allowSceneActivation is false; then the builder runs and isDone). Operations run one after another.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>Builders by scene name (the host's build settings).</summary>
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loadedScenes = new List<SceneData>();
        private static readonly List<SceneOperation> operations = new List<SceneOperation>();
        private static SceneData activeScene;
        private static SceneData dontDestroyOnLoadScene;
        private static SceneData buildingScene;
        private static int lastHandle;

        public static event UnityAction<Scene> sceneUnloaded;

        private sealed class SceneOperation : AsyncOperation
        {
            public string SceneName;
            public LoadSceneMode Mode;
            public bool Unload;
            public int Stage;
        }

        public static int sceneCount
        {
            get { return loadedScenes.Count; }
        }

        internal static void Reset()
        {
            loadedScenes.Clear();
            operations.Clear();
            buildingScene = null;
            dontDestroyOnLoadScene = new SceneData { Name = "DontDestroyOnLoad", Handle = --lastHandle, IsLoaded = true };
            activeScene = NewScene("Untitled");
            activeScene.IsLoaded = true;
        }

        private static SceneData NewScene(string name)
        {
            var scene = new SceneData { Name = name, Handle = ++lastHandle };
            loadedScenes.Add(scene);
            return scene;
        }

        /// <summary>Where a new GameObject goes: the scene being built, else the active scene.</summary>
        internal static SceneData SceneForNewObjects()
        {
            if (buildingScene != null)
            {
                return buildingScene;
            }
            if (activeScene == null)
            {
                activeScene = NewScene("Untitled");
                activeScene.IsLoaded = true;
            }
            return activeScene;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            RemoveRoot(root);
            EngineHost.MoveToScene(root, dontDestroyOnLoadScene, true);
        }

        internal static void RemoveRoot(GameObject root)
        {
            dontDestroyOnLoadScene?.Roots.Remove(root);
            foreach (var scene in loadedScenes)
            {
                scene.Roots.Remove(root);
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            var data = loadedScenes.FirstOrDefault(item => item.Handle == scene.handle && item.IsLoaded);
            if (data == null)
            {
                return false;
            }
            activeScene = data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loadedScenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loadedScenes.FirstOrDefault(scene => scene.Name == name));
        }

        /// <summary>Loads the scene at once (Single unloads the other scenes, keeping DontDestroyOnLoad objects).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // This stub builds the scene before returning, whereas Unity's LoadScene completes the
            // load only in the next frame.
            if (Known(sceneName))
            {
                Activate(sceneName, mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Known(sceneName))
            {
                return null;
            }
            var operation = new SceneOperation { SceneName = sceneName, Mode = mode };
            operations.Add(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Unloading the only loaded scene is allowed here, whereas Unity refuses to unload the
            // last loaded scene.
            if (!loadedScenes.Any(scene => scene.Name == sceneName))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var operation = new SceneOperation { SceneName = sceneName, Unload = true };
            operations.Add(operation);
            return operation;
        }

        private static bool Known(string sceneName)
        {
            if (Builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        /// <summary>Moves the first pending operation one step on (called once a frame, after the coroutines).</summary>
        internal static void Tick()
        {
            if (operations.Count == 0)
            {
                return;
            }
            var operation = operations[0];
            if (operation.Unload)
            {
                operations.RemoveAt(0);
                Unload(loadedScenes.FirstOrDefault(scene => scene.Name == operation.SceneName));
                operation.Complete();
                return;
            }
            if (operation.Stage < 2)
            {
                operation.Stage++;
                operation.progress = operation.Stage == 1 ? 0.5f : 0.9f;
                return;
            }
            if (operation.allowSceneActivation)
            {
                operations.RemoveAt(0);
                Activate(operation.SceneName, operation.Mode);
                operation.Complete();
            }
        }

        private static void Activate(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var loaded in loadedScenes.ToArray())
                {
                    Unload(loaded);
                }
            }
            var scene = NewScene(sceneName);
            var previous = buildingScene;
            buildingScene = scene;
            try
            {
                EngineHost.Build(Builders[sceneName]);
            }
            finally
            {
                buildingScene = previous;
            }
            // No sceneLoaded event is raised after a load in this stub, unlike Unity, which raises
            // SceneManager.sceneLoaded for each loaded scene.
            scene.IsLoaded = true;
            if (mode == LoadSceneMode.Single || activeScene == null)
            {
                activeScene = scene;
            }
        }

        /// <summary>Destroys the scene's root objects (with OnDisable/OnDestroy) and raises sceneUnloaded.</summary>
        private static void Unload(SceneData scene)
        {
            if (scene == null || !loadedScenes.Contains(scene))
            {
                return;
            }
            foreach (var root in scene.Roots.ToArray())
            {
                EngineHost.DestroyNow(root);
            }
            scene.IsLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = loadedScenes.FirstOrDefault();
            }
            sceneUnloaded?.Invoke(new Scene(scene));
        }
    }
}
