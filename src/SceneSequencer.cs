/*
 * Drives scene transitions: SceneSequencer unloads the scenes it treats as current and additively
 * loads the scenes of a SceneList. SceneLoadTracker times each load and keeps per-scene progress
 * for TotalProgress. A transition runs as one coroutine guarded by IsLoading. It raises
 * OnBeforeLoadScene and OnDestroyedScenes, unloads the old scenes in order, and loads each new
 * scene with activation held until it is ready. It raises OnAfterLoadScene for each loaded scene
 * and then OnStartedScenes. Scenes in the don't-destroy list, Common from Awake on, are neither
 * unloaded nor loaded, and log text is buffered in a static builder until OutputLog writes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.Profiling;
using TelvaBex.PandaInu;
using Debug = UnityEngine.Debug;

namespace TelvaBex
{
    /// <summary>
    /// Expected order for one load is StartLoad, optionally BeforeActivation then AfterActivation,
    /// then StopLoad and GetLog; load times and progress are kept per scene name until cleared.
    /// </summary>
    public class
    SceneLoadTracker
    {
        private string currentSceneName = "";

        private Stopwatch stopwatch = new Stopwatch();
        private Stopwatch stopwatchActivation = new Stopwatch();
        private StringBuilder stringBuilder = new StringBuilder();
        private StringBuilder stringBuilderActivation = new StringBuilder();
        /// <summary>
        /// Last measured load time in milliseconds for each scene name.
        /// </summary>
        private Dictionary<string, long> loadTimes = new Dictionary<string, long>();
        /// <summary>
        /// Progress in 0..1 for each scene; GetTotalProgress averages these values.
        /// </summary>
        private Dictionary<string, float> progresses = new Dictionary<string, float>();
        private int beforeActivationFrame;

        public void
        StartLoad(string sceneName)
        {
            currentSceneName = sceneName;
            // Both builders are cleared here, so GetLog holds only the line of the most recent
            // load.
            stringBuilder.Length           = 0;
            stringBuilderActivation.Length = 0;
            stopwatch.Reset();
            stopwatch.Start();
        }

        public void
        BeforeActivation()
        {
            beforeActivationFrame = Time.frameCount;
            stopwatchActivation.Reset();
            stopwatchActivation.Start();
        }

        public void
        AfterActivation()
        {
            stopwatchActivation.Stop();
            // Frames spent between the two calls; e.g. frame 100 to frame 112 gives 12.
            var frame = Time.frameCount - beforeActivationFrame;
            stringBuilderActivation.AppendFormat(
                "(BeforeActivation: {0} ms, {1} frame)",
                stopwatchActivation.ElapsedMilliseconds,
                frame);
        }

        public void
        StopLoad()
        {
            stopwatch.Stop();
            // If AfterActivation was not called since StartLoad, the activation part is empty and
            // the line ends after the milliseconds.
            stringBuilder.AppendFormat(
                "LoadScene: '{0}', {1} ms {2}",
                currentSceneName, stopwatch.ElapsedMilliseconds, stringBuilderActivation.ToString());
            UpdateLoadTime(currentSceneName, stopwatch.ElapsedMilliseconds);
        }

        public string
        GetLog()
        {
            return stringBuilder.ToString();
        }

        public void
        UpdateLoadTime(string sceneName, long time)
        {
            if(!loadTimes.ContainsKey(sceneName))
            {
                loadTimes.Add(sceneName, 0);
            }
            loadTimes[sceneName] = time;
        }

        public long
        GetLoadTime(string sceneName)
        {
            if(loadTimes.ContainsKey(sceneName))
            {
                return loadTimes[sceneName];
            }
            // -1 marks a scene that was never timed; the sequencer records don't-destroy scenes as
            // 0.
            return -1;
        }

        public void
        ClearLoadTimes()
        {
            loadTimes.Clear();
        }

        public void
        InitProgress(string sceneName)
        {
            // Registering scenes at 0 before they load makes unstarted scenes pull the average
            // down; an existing entry keeps its value.
            if(!progresses.ContainsKey(sceneName))
            {
                progresses.Add(sceneName, 0.0f);
            }
        }
        
        public void
        UpdateProgress(float progress)
        {
            // Writes to the entry of the scene named by the latest StartLoad.
            if(!progresses.ContainsKey(currentSceneName))
            {
                progresses.Add(currentSceneName, 0.0f);
            }
            progresses[currentSceneName] = progress;
        }

        public float
        GetProgress(string sceneName)
        {
            if(progresses.ContainsKey(sceneName))
            {
                return progresses[sceneName];
            }
            return 0.0f;
        }

        public float
        GetTotalProgress()
        {
            // An empty set gives 0 instead of a division by zero.
            if(progresses.Count == 0)
            {
                return 0.0f;
            }
            float total = 0.0f;
            foreach(var progress in progresses.Values)
            {
                total += progress;
            }
            // Plain mean; e.g. scenes at 1.0, 0.45 and 0 give about 0.483.
            return total / progresses.Count;
        }

        public void
        ClearProgresses()
        {
            progresses.Clear();
        }
    }

    public class SceneSequencer : SingletonMonoBehaviour<SceneSequencer>
    {
        private SceneLoadTracker sceneLoadTracker = new SceneLoadTracker();
        /// <summary>
        /// Raised once for each scene a transition loads, in list order, after the first scene has
        /// been made active.
        /// </summary>
        public static event OnAfterLoadSceneCallback OnAfterLoadScene;
        /// <summary>
        /// Raised at the start of each transition coroutine, before any scene is unloaded.
        /// </summary>
        public static event OnBeforeLoadSceneCallback OnBeforeLoadScene;
        /// <summary>
        /// Forwards subscriptions straight to SceneManager.sceneUnloaded, so it fires for every
        /// unload, including those from RemoveScene.
        /// </summary>
        public static event UnityAction<Scene> OnSceneUnloaded
        {
            add { SceneManager.sceneUnloaded += value; }
            remove { SceneManager.sceneUnloaded -= value; }
        }
        public delegate void OnAfterLoadSceneCallback(Scene scene);
        public delegate void OnBeforeLoadSceneCallback();
        /// <summary>
        /// Handed to the transition screen when LoadScene fades back in.
        /// </summary>
        public static event Action OnFadeInFinished;

        /// <summary>
        /// Invoked before the previous scenes are unloaded.
        /// </summary>
        public System.Action OnDestroyedScenes;
        /// <summary>
        /// Invoked after all scenes are loaded and the loading camera is turned off; the time it
        /// takes is logged.
        /// </summary>
        public System.Action OnStartedScenes;

        public SceneList titleScene;

        [SerializeField]
        private Camera loadingCamera;
        [SerializeField]
        private GameObject loadingDialogue;

        /// <summary>
        /// Short names the sequencer treats as loaded; rebuilt from SceneManager only while empty,
        /// and otherwise replaced by each target list.
        /// </summary>
        public List<string> CurrentSceneNames { get; private set; }
        public List<string> PrevSceneNames    { get; private set; }

        public bool IsLoading { get; private set; }

        public SceneList CurrenSceneList { get; private set;  }
        /// <summary>
        /// Takes the value of CurrenSceneList when a transition starts loading, so it holds the
        /// list of the transition before.
        /// </summary>
        public SceneList PrevTargetSceneList { get; private set; }

        public static readonly string CommonSceneName = "Common";
        public static readonly string CommonScenePath = "Assets/TelvaBex/Scenes/Common/Common.unity";
        private static readonly string LogPrefix      = "<Scene> ";

        /// <summary>
        /// Short names built from targetSceneList by UpdateNextSceneNames.
        /// </summary>
        private List<string> nextSceneNames;
        /// <summary>
        /// Names skipped by both unloading and loading; Awake seeds it with Common.
        /// </summary>
        private List<string> dontDestroySceneList;
        private SceneList    targetSceneList;
        private Stopwatch    stopwatch;
        private StringBuilder stringBuilder = new StringBuilder();


        /// <summary>
        /// Strips the "Assets/" prefix and the ".unity" suffix. For example,
        /// "Assets/TelvaBex/Scenes/Common/Common.unity" becomes "TelvaBex/Scenes/Common/Common".
        /// </summary>
        public
        static string
        ToSceneFullName(string scenePath)
        {
            return scenePath
                .Replace("Assets/", "")
                .Replace(".unity", "");
        }

        public
        static string
        ToSceneName(string scenePath)
        {
            string sceneFullName = ToSceneFullName(scenePath);
            // Keeps the text after the last '/', e.g. "Assets/TelvaBex/Scenes/Common/Common.unity"
            // gives "Common"; a name without '/' comes back whole, since LastIndexOf gives -1.
            return sceneFullName.Substring(sceneFullName.LastIndexOf('/') + 1);
        }

        public
        static
        void
        AddScene(string scenePath)
        {
            string sceneName = ToSceneName(scenePath);
            // Loads outside any transition: IsLoading and CurrentSceneNames are not touched, so a
            // later transition unloads this scene only if CurrentSceneNames is empty and gets
            // rebuilt from the loaded scenes.
            Instance.StartLoadAddScene(sceneName);
        }

        public
        static
        void
        RemoveScene(string scenePath)
        {
            var sceneName = ToSceneName(scenePath);
            // Flushes the buffered log before the unload starts; the unload is not awaited, and
            // CurrentSceneNames is left as it is.
            LogFormat("UnloadScene:  '{0}'", sceneName);
            OutputLog();
            SceneManager.UnloadSceneAsync(sceneName);
        }

        public
        static
        bool
        IsBelongActiveScene(GameObject obj)
        {
            // Compares by name, so an object in another scene with the same name also counts as
            // belonging.
            return SceneManager.GetActiveScene().name == obj.scene.name;
        }

        // NOTE 多重登録を解消するのに有効
        public
        static
        void
        ResolveMultipleAudioListener()
        {
            // INFO : 複数のAudioListenerを登録しているCamera.main.gameObjectを取得できないことが分かったので、
            // 全てのカメラを走査して、現在のアクティブなシーン内にない（アクティブなシーンのCamera.mainの元がめぼしいと思われるが存在しないため）AudioListnerを持つカメラの
            // AudioListerをオフにする
            foreach (var cam in Camera.allCameras)
            {
                // Camera.allCameras lists only enabled cameras; listeners on cameras outside the
                // active scene are switched off here and never re-enabled.
                if (!IsBelongActiveScene(cam.gameObject))
                {
                    var audioListener = cam.GetComponent<AudioListener>();
                    if (audioListener) audioListener.enabled = false;

                    // INFO : このやり方後、シーン遷移を行うと複数AudioListenerが登録されている問題を解消するには十分である
                    // しかし、登録されているシーンが起動時に登録されているシーンの一つであった場合は、複数登録となる
                    // （両方のシーンを使用しているため、）該当したシーンがEventSystemを確実に持っていると思われるので、
                    // 複雑になるため、このままにしておく
                }
            }
        }


        public
        static
        void
        LogFormat(string format, params object[] args)
        {
            // Lines are buffered only in debug builds; nothing appears until OutputLog runs.
            if (!Debug.isDebugBuild) { return; }
            // Each call adds the prefix and a newline, so OutputLog prints all buffered lines as
            // one message.
            logStackBuilder.AppendFormat(LogPrefix + format + "\n", args);
        }

        private static StringBuilder logStackBuilder = new StringBuilder();

        public
        static
        void
        OutputLog()
        {
            if (logStackBuilder.Length > 0)
            {
                Debug.Log(logStackBuilder.ToString());
                // Cleared after printing, so each buffered line is printed once.
                logStackBuilder.Length = 0;
            }
        }

        public
        static
        void
        LogErrorFormat(string format, params object[] args)
        {
            // Errors bypass the buffer and are written at once, in every build.
            Debug.LogErrorFormat(LogPrefix + format, args);
        }

        public
        bool
        IsDontDestroyScene(string sceneName)
        {
            // Exact, case-sensitive name match.
            return dontDestroySceneList.Exists(name => name == sceneName);
        }

        public
        void
        AddDontDestroyScene(string sceneName)
        {
            // A name already in the list is not added again.
            if (!dontDestroySceneList.Exists(name => name == sceneName))
            {
                dontDestroySceneList.Add(sceneName);
            }
        }

        public
        void
        RemoveDontDestroyScene(string sceneName)
        {
            // Removes the first matching entry; an absent name is ignored.
            var index = dontDestroySceneList.FindIndex(name => name == sceneName);
            if (index >= 0)
            {
                dontDestroySceneList.RemoveAt(index);
            }
        }

        public
        SceneList
        TargetSceneList
        {
            get { return targetSceneList; }
        }

        public
        float
        TotalProgress
        {
            // Mean of per-scene progress for the running transition; the values are cleared when
            // the transition ends.
            get { return sceneLoadTracker.GetTotalProgress(); }
        }

        protected override
        void
        Awake()
        {
            base.Awake();

            CurrentSceneNames        = new List<string>();
            // PrevSceneNames stays null until the first transition runs.
            PrevSceneNames           = null;
            IsLoading                = false;
            dontDestroySceneList     = new List<string>();
            // With Common in this list, transitions never unload or load it.
            dontDestroySceneList.Add(CommonSceneName);

            stopwatch      = new Stopwatch();
        }

        /// <summary>
        /// A call refused while a load is running leaves that load's target list as it is.
        /// </summary>
        public
        void
        StartChangeScene(SceneList sceneList)
        {
            if (!IsLoading) { targetSceneList = sceneList; }
            StartChangeSceneInner();
        }

        public
        void
        StartChangeSceneToLoading(SceneList sceneList)
        {
            if (!IsLoading) { targetSceneList = sceneList; }
            // Shows the loading dialogue as front UI; this path uses no transition-screen fades.
            DialogueManager.Instance.CreatePopUpDialogue(loadingDialogue, DialogueManager.DialogueType.FrontUI);

            StartChangeSceneToLoadingInner();
        }


        public
        void
        StartTitle()
        {
            if (!IsLoading) { targetSceneList = titleScene; }
            StartChangeSceneInner();
        }

        private
        void
        StartChangeSceneInner()
        {
            // StartCoroutine runs LoadScene up to its first yield right away, and that sets
            // IsLoading, so even a second call in the same frame is refused here.
            if (IsLoading)
            {
                LogErrorFormat(
                    "SceneSequencer::StartChangeScene Now loading");
                return;
            }

            StartCoroutine(LoadScene());
        }

        private
        void
        StartChangeSceneToLoadingInner()
        {
            if (IsLoading)
            {
                LogErrorFormat(
                    "SceneSequencer::StartChangeSceneToLoading Now loading");
                return;
            }

            StartCoroutine(LoadSceneToLoading());
        }

        private
        void
        UpdateNextSceneNames(SceneList sceneList)
        {
            if (sceneList == null)
            { Debug.LogError("SceneList is Null"); }
            nextSceneNames = new List<string>();
            // Order is kept, so the first path gives the scene that the load loop makes active.
            for (int i = 0; i < sceneList.ScenePaths.Count; i++)
            {
                string sceneName = ToSceneName(sceneList.ScenePaths[i]);
                nextSceneNames.Add(sceneName);
            }
        }


        private
        IEnumerator
        LoadScene()
        {
            // Set first, so Start* requests made from the callbacks below are refused.
            IsLoading = true;

            if (OnBeforeLoadScene != null) { OnBeforeLoadScene(); }

            // Polls once per frame until the transition screen reports that the fade-out is done.
            TransitionScreen.Instance.StartFadeOut(0f, null);
            while (!TransitionScreen.Instance.finished)
            {
                yield return new WaitForEndOfFrame();
            }

            TransitionScreen.Instance.StartLoadingAnimation();
            if (loadingCamera) { loadingCamera.enabled = true; }

            var totalStopwatch = new Stopwatch();
            totalStopwatch.Start();

            // Empty only before the first transition or after a target list with no scenes; the
            // list is then rebuilt from the scenes SceneManager has loaded, skipping don't-destroy
            // ones.
            if (CurrentSceneNames.Count == 0)
            {
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    var scene = SceneManager.GetSceneAt(i);
                    if (scene.isLoaded && !IsDontDestroyScene(scene.name))
                    {
                        CurrentSceneNames.Add(scene.name);
                    }
                }
            }

            if (OnDestroyedScenes != null) { OnDestroyedScenes(); }

            // Snapshot of the outgoing scenes; they are unloaded one after another, each awaited
            // before the next.
            PrevSceneNames = new List<string>(CurrentSceneNames);
            if (PrevSceneNames != null)
            {
                for (int i = 0; i < PrevSceneNames.Count; i++)
                {
                    string sceneName = PrevSceneNames[i];
                    if (!IsDontDestroyScene(sceneName))
                    {
                        LogFormat("UnloadScene: '{0}'", sceneName);
                        yield return SceneManager.UnloadSceneAsync(sceneName);
                    }
                }
                yield return new WaitForEndOfFrame();
            }

            if (Debug.isDebugBuild)
            {
                stringBuilder.Length = 0;
                // Byte counts become MB by dividing by 1024*1024, e.g. 52428800 bytes prints 50.0;
                // each percentage is used over heap or reserved.
                float monoUsedSize  = Profiler.GetMonoUsedSizeLong();
                float monoHeapSize  = Profiler.GetMonoHeapSizeLong();
                float totalAllocated = Profiler.GetTotalAllocatedMemoryLong();
                float totalReserved  = Profiler.GetTotalReservedMemoryLong();
                stringBuilder.AppendFormat("mono: {0:f1} / {1:f1} MB ({2:f1}%)\ntotal: {3:f1} / {4:f1} MB ({5:f1}%)\n",
                    monoUsedSize/(float)(1024*1024),
                    monoHeapSize/(float)(1024*1024),
                    monoUsedSize/monoHeapSize * 100f,
                    totalAllocated/(float)(1024*1024),
                    totalReserved/(float)(1024*1024),
                    totalAllocated/totalReserved * 100f);

                Debug.Log(stringBuilder.ToString());
            }
            // Builds the incoming names from targetSceneList, which the public Start* methods set
            // only while no load was running.
            UpdateNextSceneNames(targetSceneList);

            // Replaced before loading, so a callback reading CurrentSceneNames already sees the
            // incoming scenes.
            CurrentSceneNames = new List<string>(nextSceneNames);

            // 前回読み込んでいるSceneListのコピー
            PrevTargetSceneList = CurrenSceneList;

            // 現在読み込み中のSceneListのコピー
            CurrenSceneList = targetSceneList;

            // All incoming scenes are registered at 0 first, so TotalProgress averages over the
            // whole batch; e.g. with three scenes, the first finished and the others at 0 gives
            // 0.333.
            for(int i = 0; i < CurrentSceneNames.Count; ++i)
            {
                string sceneName = CurrentSceneNames[i];
                if (!IsDontDestroyScene(sceneName))
                {
                    sceneLoadTracker.InitProgress(sceneName);
                }
            }

            for (int i = 0; i < CurrentSceneNames.Count; i++)
            {
                string sceneName = CurrentSceneNames[i];
                // Don't-destroy scenes are already loaded, so they only get a load time of 0.
                if (IsDontDestroyScene(sceneName))
                {
                    sceneLoadTracker.UpdateLoadTime(sceneName, 0);
                }
                else
                {
                    // Scenes load one after another; each nested coroutine finishes, activation
                    // included, before the next one starts.
                    yield return StartCoroutine(LoadAddScene(sceneName));

                    Scene loaded = SceneManager.GetSceneByName(sceneName);
                    // Only the first list entry becomes active, and only when it is not a
                    // don't-destroy scene.
                    if (i == 0 && loaded != SceneManager.GetActiveScene())
                    {
                        SceneManager.SetActiveScene(loaded);
                    }

                    if (OnAfterLoadScene != null) { OnAfterLoadScene(loaded); }
                }
            }

            // Realtime wait, so a time scale of 0 does not hold the transition here.
            yield return new WaitForSecondsRealtime(0.1f);

            TransitionScreen.Instance.StopLoadingAnimation();
            if (loadingCamera) { loadingCamera.enabled = false; }

            if (OnStartedScenes != null)
            {
                stopwatch.Reset();
                stopwatch.Start();
                OnStartedScenes();
                stopwatch.Stop();
                LogFormat("OnStartedScenes = {0} ms", stopwatch.ElapsedMilliseconds);
            }

            totalStopwatch.Stop();
            LogFormat("TotalLoadTime = {0} ms", totalStopwatch.ElapsedMilliseconds);
            OutputLog();
            // Progress is cleared, so the next transition's average starts from an empty set.
            sceneLoadTracker.ClearProgresses();

            // OnFadeInFinished is passed as its current delegate value, so handlers subscribed
            // after this point are not invoked for this fade.
            TransitionScreen.Instance.StartFadeIn(0f, OnFadeInFinished);
            while (!TransitionScreen.Instance.finished)
            {
                yield return new WaitForEndOfFrame();
            }

            // Cleared only after the fade-in finishes, so new transitions are refused until the
            // screen is fully shown.
            IsLoading                = false;
        }

        /// <summary>
        /// Same sequence as LoadScene, but without the transition-screen fade-out, loading
        /// animation and fade-in, so OnFadeInFinished is not raised and IsLoading clears right
        /// after OnStartedScenes.
        /// </summary>
        private
        IEnumerator
        LoadSceneToLoading()
        {
            IsLoading = true;

            if (OnBeforeLoadScene != null) { OnBeforeLoadScene(); }
             
            if (loadingCamera) { loadingCamera.enabled = true; }

            var totalStopwatch = new Stopwatch();
            totalStopwatch.Start();

            if (CurrentSceneNames.Count == 0)
            {
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    var scene = SceneManager.GetSceneAt(i);
                    if (scene.isLoaded && !IsDontDestroyScene(scene.name))
                    {
                        CurrentSceneNames.Add(scene.name);
                    }
                }
            }

            if (OnDestroyedScenes != null) { OnDestroyedScenes(); }

            PrevSceneNames = new List<string>(CurrentSceneNames);
            if (PrevSceneNames != null)
            {
                for (int i = 0; i < PrevSceneNames.Count; i++)
                {
                    string sceneName = PrevSceneNames[i];
                    if (!IsDontDestroyScene(sceneName))
                    {
                        LogFormat("UnloadScene: '{0}'", sceneName);
                        yield return SceneManager.UnloadSceneAsync(sceneName);
                    }
                }
                yield return new WaitForEndOfFrame();
            }

            if (Debug.isDebugBuild)
            {
                stringBuilder.Length = 0;
                float monoUsedSize = Profiler.GetMonoUsedSizeLong();
                float monoHeapSize = Profiler.GetMonoHeapSizeLong();
                float totalAllocated = Profiler.GetTotalAllocatedMemoryLong();
                float totalReserved = Profiler.GetTotalReservedMemoryLong();
                stringBuilder.AppendFormat("mono: {0:f1} / {1:f1} MB ({2:f1}%)\ntotal: {3:f1} / {4:f1} MB ({5:f1}%)\n",
                    monoUsedSize / (float)(1024 * 1024),
                    monoHeapSize / (float)(1024 * 1024),
                    monoUsedSize / monoHeapSize * 100f,
                    totalAllocated / (float)(1024 * 1024),
                    totalReserved / (float)(1024 * 1024),
                    totalAllocated / totalReserved * 100f);

                Debug.Log(stringBuilder.ToString());
            }
            UpdateNextSceneNames(targetSceneList);

            CurrentSceneNames = new List<string>(nextSceneNames);

            // 前回読み込んでいるSceneListのコピー
            PrevTargetSceneList = CurrenSceneList;

            // 現在読み込み中のSceneListのコピー
            CurrenSceneList = targetSceneList;

            for (int i = 0; i < CurrentSceneNames.Count; ++i)
            {
                string sceneName = CurrentSceneNames[i];
                if (!IsDontDestroyScene(sceneName))
                {
                    sceneLoadTracker.InitProgress(sceneName);
                }
            }

            for (int i = 0; i < CurrentSceneNames.Count; i++)
            {
                string sceneName = CurrentSceneNames[i];
                if (IsDontDestroyScene(sceneName))
                {
                    sceneLoadTracker.UpdateLoadTime(sceneName, 0);
                }
                else
                {
                    yield return StartCoroutine(LoadAddScene(sceneName));

                    Scene loaded = SceneManager.GetSceneByName(sceneName);
                    if (i == 0 && loaded != SceneManager.GetActiveScene())
                    {
                        SceneManager.SetActiveScene(loaded);
                    }

                    if (OnAfterLoadScene != null) { OnAfterLoadScene(loaded); }
                }
            }

            yield return new WaitForSecondsRealtime(0.1f);

            if (loadingCamera) { loadingCamera.enabled = false; }

            if (OnStartedScenes != null)
            {
                stopwatch.Reset();
                stopwatch.Start();
                OnStartedScenes();
                stopwatch.Stop();
                LogFormat("OnStartedScenes = {0} ms", stopwatch.ElapsedMilliseconds);
            }

            totalStopwatch.Stop();
            LogFormat("TotalLoadTime = {0} ms", totalStopwatch.ElapsedMilliseconds);
            OutputLog();
            sceneLoadTracker.ClearProgresses();

            IsLoading = false;
        }

        public
        void
        StartLoadAddScene(string sceneName)
        {
            // Takes the held-activation path and flushes the log at the end.
            StartCoroutine(LoadAddScene(sceneName, false, true));
        }

        /// <summary>
        /// With allowSceneActivation true, the operation is simply awaited. Otherwise activation is
        /// held until loading reaches 0.9, with progress reported meanwhile; then activation is
        /// allowed and awaited, and progress is set to 1.
        /// </summary>
        private
        IEnumerator
        LoadAddScene(
            string sceneName,
            bool allowSceneActivation = false,
            bool outputLog = false)
        {
            Action beforeActivation = () => {
                sceneLoadTracker.BeforeActivation();
            };
            Action afterActivation = () => {
                sceneLoadTracker.AfterActivation();
            };
            Action<float> onProgress = (float progress) => {
                sceneLoadTracker.UpdateProgress(progress);
            };

            // Starts the overall stopwatch and names the scene that UpdateProgress writes to.
            sceneLoadTracker.StartLoad(sceneName);

            var loadAsync = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (allowSceneActivation)
            {
                yield return loadAsync;
            }
            else
            {
                if (beforeActivation != null)
                {
                    beforeActivation();
                }
                loadAsync.allowSceneActivation = false;
                // Unity stops progress at 0.9 while activation is held, so 0.9 means loaded and
                // waiting; the values reported stay below 0.9 until the final 1.
                while (loadAsync.progress < 0.9f)
                {
                    if (onProgress != null)
                    {
                        onProgress(loadAsync.progress);
                    }
                    yield return null;
                }
                // The activation stopwatch stops right after this, so it covers the loading phase
                // up to 0.9, not the activation itself.
                loadAsync.allowSceneActivation = true;

                if (afterActivation != null)
                {
                    afterActivation();
                }

                // Waits for activation to complete and isDone to turn true.
                yield return new WaitUntil(() => loadAsync.isDone);

                if (onProgress != null)
                {
                    onProgress(1);
                }
            }

            sceneLoadTracker.StopLoad();
            // The tracker's line is buffered and printed here only when outputLog is set;
            // otherwise it goes out with the transition's own OutputLog.
            LogFormat(sceneLoadTracker.GetLog());
            if(outputLog)
            {
                OutputLog();
            }
        }
    }
}
