/*
 * Bootstraps the game. Non-debug builds start at once, while debug builds draw an IMGUI menu with
 * a start button and one button per assigned SceneList. Starting waits for the splash screen,
 * fades to black through the TransitionScreen singleton, and loads the common scene additively. It
 * then hands control to the SceneSequencer singleton, either at the title or at the chosen scene
 * list. On standalone players Start also resizes the window to a portrait shape.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

namespace TelvaBex
{
    public class GameStarter : MonoBehaviour
    {
        /// <summary>
        /// Width divided by height. Example: a 1080-pixel-high screen gives a window width of
        /// (int)(1080 * 0.5625) = 607.
        /// </summary>
        static readonly float Aspect = 0.5625f; // 縦16 : 横9
        [SerializeField] Vector2 guiScreenSize = new Vector2(1600f, 900f);
        /// <summary>
        /// screenSize and screenScale are overwritten on every OnGUI call while the menu is drawn.
        /// </summary>
        [SerializeField] Vector2 screenSize = Vector2.zero;
        [SerializeField] Vector2 screenScale = Vector2.one;
        [SerializeField] SceneList[] scenes; // SceneListアセットを詰める

        /// <summary>
        /// Set once a menu button starts the game. It stops the menu from being drawn, so the game
        /// cannot be started a second time from it.
        /// </summary>
        bool 	gameStarted;

        void	Awake()
        {
            // Turns off Unity log output for the whole app in non-debug builds.
            Debug.unityLogger.logEnabled = Debug.isDebugBuild;
        }

        void	Start()
        {
            if( !Debug.isDebugBuild )
            {
                StartCoroutine(GameStart());
            }

            // デバイス側の限界解像度設定
            if( Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer ) //スタンドアロンで動いた場合
            {
                int Height = Screen.height;
                int Width  = (int)(Screen.height * Aspect);

                // Keeps the current screen height and opens in windowed mode.
                Screen.SetResolution(Width, Height, false); // ウインドウモード
            }
        }

        void	OnGUI()
        {
            if( !Debug.isDebugBuild )
            {
                return;
            }
            if( gameStarted )
            {
                return;
            }

            // GUI の拡縮.
            screenSize  = new Vector2( Screen.width, Screen.height );
            // The menu is laid out in a fixed 1600x900 virtual space and scaled to the real
            // screen. Example: on an 800x450 screen the scale is (0.5, 0.5).
            screenScale = new Vector2( screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y );
            GUIUtility.ScaleAroundPivot (screenScale, Vector2.zero);
            IMGUIWindowOwner.EnableCustomGUISkin();

            GUILayoutOption[]	options = new GUILayoutOption[]
                {
                    GUILayout.MaxWidth(480f),
                    GUILayout.MaxHeight(96f)
                };

            Vector2 winSize = new Vector2(480f, 320f);
            // Centres a 480x320 area in the virtual space: x = (1600 - 480) / 2 = 560 and y = (900
            // - 320) / 2 = 290.
            GUILayout.BeginArea(new Rect((guiScreenSize.x-winSize.x) * 0.5f, (guiScreenSize.y-winSize.y) * 0.5f, winSize.x, winSize.y));
            if( GUILayout.Button( "ゲーム開始", options ) )
            {
                StartCoroutine(GameStart());
                gameStarted	=	true;
            }
            foreach( SceneList sceneList in scenes )
            {
                GUILayout.FlexibleSpace();
                // The label is taken from ScenePaths[0], so each assigned list is expected to hold
                // at least one path.
                if( GUILayout.Button( SceneSequencer.ToSceneName( sceneList.ScenePaths[0] ), options ) )
                {
                    StartCoroutine(GameStart(sceneList));
                    gameStarted	=	true;
                }
            }
            GUILayout.EndArea();

            // GUI の設定をもとに戻す.　ユーザが組んだコードに影響が出ないように.
            GUI.matrix = Matrix4x4.identity;
        }

        /// <summary>
        /// With a null sceneList the coroutine ends at the title; otherwise it ends at that scene
        /// list.
        /// </summary>
        IEnumerator GameStart(SceneList sceneList = null)
        {
            // スプラッシュスクリーンの表示が終わるまで待ち
            yield return new WaitUntil(() => SplashScreen.isFinished);

            // 準備開始
            SingletonMonoBehaviour<TransitionScreen>.Instance.StartLoadingAnimation();

            // フェードの完了を待ち
            yield return new WaitUntil(() => SingletonMonoBehaviour<TransitionScreen>.Instance.finished);

            string commonSceneName = SceneSequencer.CommonSceneName;

            // StartLoad and StopLoad bracket the additive load, and the tracker's log is written
            // through SceneSequencer.LogFormat afterwards.
            SceneLoadTracker sceneLoadTracker = new SceneLoadTracker();
            sceneLoadTracker.StartLoad(commonSceneName);

            // SceneManagerを使用して共通シーンを加算シーンとしてロード
            var asyncOp = SceneManager.LoadSceneAsync(commonSceneName, LoadSceneMode.Additive);

            // Yielding the AsyncOperation resumes the coroutine only after the common scene has
            // finished loading.
            yield return asyncOp;

            sceneLoadTracker.StopLoad();

            SceneSequencer.LogFormat(sceneLoadTracker.GetLog());

            // 終了開始
            SingletonMonoBehaviour<TransitionScreen>.Instance.StopLoadingAnimation();

            // StopLoadingAnimation only clears its flag and starts no fade, so the screen is still
            // covered when control passes to SceneSequencer.
            if (sceneList != null)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
            }
            else
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
            }
        }
    }
}
