/*
 * Buffers select-content events and screen changes in a static queue and forwards them to Firebase
 * Analytics once Firebase reports its dependencies as available. Any code can enqueue through the
 * static LogEventSelectContent and SetCurrentScreen methods. Start on a scene instance begins the
 * dependency check and a coroutine that waits for the initialized flag and then drains the queue
 * every frame. SendAnalytics can also be called directly, as SaveLoadManager does on pause; it
 * returns without sending until the flag is set, so queued entries are kept rather than dropped.
 * The logging helpers prefix their messages and are compiled out of builds that are neither the
 * editor nor a development build.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Analytics;

namespace TelvaBex
{
    public class FirebaseAnalyticsTracker : MonoBehaviour
    {
        #region Const / static / delegate

        static readonly string LogPrefix = "<Analytics> ";

        /// <summary>
        /// One queued entry. Which pair of fields is filled decides the call made later: a
        /// non-empty contentType sends a select-content event, otherwise a non-empty screenName
        /// sets the current screen.
        /// </summary>
        class Argument
        {
            public string contentType;
            public string itemId;
            public string screenName;
            public string screenClass;
        }

        /// <summary>
        /// Static, so it is shared by every instance. It is set only by the continuation of the
        /// dependency check and is never set back to false.
        /// </summary>
        static bool isInitialized = false;
        /// <summary>
        /// Static, so entries survive scene changes and may be queued before any tracker exists;
        /// they are sent once one has initialized.
        /// </summary>
        static Queue<Argument> arguments = new Queue<Argument>();

        /// <summary>
        /// Example: in a debug build a contentType of "Shop" is stored as "[Dev] Shop"; in other
        /// builds it is stored unchanged.
        /// </summary>
        static private string DebugPrefix{
            get{
                if(Debug.isDebugBuild){
                    return "[Dev] ";
                }
                return "";
            }
        }
        #endregion // Const / static / delegate

        #region MonoBehaviour methods

        #endregion // MonoBehaviour methods

        #region Public methods

        // デバッグビルドのデータが集計に混ざらないよう、デバッグビルド時のみ識別名を付加してキューに積む
        /// <param name="contentType">送信データ</param>
        /// <param name="itemId">送信するシステム上のデータ</param>
        public static void LogEventSelectContent(string contentType, string itemId)
        {
            string dataName = DebugPrefix + contentType;
            arguments.Enqueue(
                new Argument()
                {
                    contentType = dataName,
                    itemId = itemId,
                }
            );
        }

        // デバッグビルドのデータが集計に混ざらないよう、デバッグビルド時のみ識別名を付加してキューに積む
        /// <param name="screenName">送信データ</param>
        public static void SetCurrentScreen(string screenName)
        {
            string dataName = DebugPrefix + screenName;
            arguments.Enqueue(
                new Argument()
                {
                    screenName = dataName,
                    screenClass = dataName,
                }
            );
        }

        // Queueに溜まったデータをFireBase側に送信する。初期化前は送信せずに保持する
        static public void SendAnalytics()
        {
            if (!isInitialized){
                return;
            }

            while(arguments.Count > 0){
                Argument argument = arguments.Dequeue();

                // contentType is checked first, so an entry with both fields filled only logs the
                // event. In a non-debug build a null or empty contentType is stored as an empty
                // string, so that entry falls through to the screen check and, having no screen
                // name, is dequeued without anything being sent.
                if (!string.IsNullOrEmpty(argument.contentType)){
                    FirebaseAnalytics.LogEvent(
                        FirebaseAnalytics.EventSelectContent,
                        new Parameter(FirebaseAnalytics.ParameterContentType, argument.contentType),
                        new Parameter(FirebaseAnalytics.ParameterItemId, argument.itemId));
                }else if (!string.IsNullOrEmpty(argument.screenName)){
                    FirebaseAnalytics.SetCurrentScreen(argument.screenName, argument.screenClass);
                }
            }
        }

        /// <summary>
        /// With these Conditional attributes, calls to the method, including the evaluation of
        /// their arguments, are removed at compile time unless UNITY_EDITOR or DEVELOPMENT_BUILD is
        /// defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void LogFormat(string format, params object[] args)
        {
            Debug.LogFormat(LogPrefix + format, args);
        }

        // send to error for Development Build or Unity Editor
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat(LogPrefix + format, args);
        }
        #endregion // Public methods

        #region Private methods

        void Start()
        {
            // Firebase logs at info level in debug builds and only errors otherwise.
            var logLevel = Debug.isDebugBuild ? LogLevel.Info : LogLevel.Error;
            FirebaseApp.LogLevel = logLevel;

            // The continuation runs when the async check completes. Only
            // DependencyStatus.Available sets the flag; on any other status the queue keeps
            // growing and nothing is sent.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                if (task.Result == DependencyStatus.Available)
                    isInitialized = true;
            });
            // Started at once rather than inside the continuation; the coroutine does its own
            // waiting on the flag.
            StartCoroutine(AutoSendAnalytics());
        }
        IEnumerator AutoSendAnalytics()
        {
            // initializing wait for Firebase
            yield return new WaitUntil(() => isInitialized);

            // After initialization this loop never ends. It drains the queue once per frame for as
            // long as the component's GameObject stays active.
            for(;;){
                SendAnalytics();
                yield return null;
            }
        }

        #endregion // Private methods
    } // class FirebaseAnalyticsTracker
} // namespace TelvaBex
