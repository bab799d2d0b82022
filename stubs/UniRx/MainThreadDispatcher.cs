// Stand-in for UniRx's UniRx.MainThreadDispatcher: a hidden component that runs UniRx's frame-bound work in the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Runs the per-frame steps of the frame and time streams in its Update, on a hidden object
    /// kept across scene loads and made again when it has been destroyed. A step added during a
    /// frame first runs in the next frame.
    /// </summary>
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static readonly List<FrameStep> steps = new List<FrameStep>();
        private static MainThreadDispatcher instance;

        static MainThreadDispatcher()
        {
            EngineHost.Resetting += () =>
            {
                steps.Clear();
                instance = null;
            };
        }

        /// <summary>The dispatcher's component (made if missing), to run coroutines on.</summary>
        internal static MainThreadDispatcher GetInstance()
        {
            if (instance == null)
            {
                var host = new GameObject("UniRx MainThreadDispatcher");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<MainThreadDispatcher>();
            }
            return instance;
        }

        /// <summary>
        /// Calls <paramref name="step"/> once in each following frame until it returns false or the
        /// returned subscription is disposed.
        /// </summary>
        internal static IDisposable EveryFrame(Func<bool> step)
        {
            var frameStep = new FrameStep(step, Time.frameCount);
            steps.Add(frameStep);
            GetInstance();
            return frameStep;
        }

        /// <summary>Runs each step on its own: a step that throws is logged and dropped, as a failed coroutine is in Unity.</summary>
        private void Update()
        {
            foreach (var frameStep in steps.ToArray())
            {
                if (frameStep.IsDisposed || frameStep.AddedFrame >= Time.frameCount)
                {
                    continue;
                }
                bool goOn;
                try
                {
                    goOn = frameStep.Step();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    goOn = false;
                }
                if (!goOn)
                {
                    frameStep.Dispose();
                }
            }
            steps.RemoveAll(frameStep => frameStep.IsDisposed);
        }

        private sealed class FrameStep : IDisposable
        {
            public readonly Func<bool> Step;
            public readonly int AddedFrame;
            public bool IsDisposed;

            public FrameStep(Func<bool> step, int addedFrame)
            {
                Step = step;
                AddedFrame = addedFrame;
            }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }
    }
}
