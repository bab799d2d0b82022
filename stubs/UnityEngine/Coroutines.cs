// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitUntil, AsyncOperation...
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators (nested routines) owned by a MonoBehaviour.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool Finished;
        private object waitingOn;
        private int yieldFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return waitingOn is WaitForEndOfFrame; }
        }

        internal void Stop()
        {
            Finished = true;
            Owner.Coroutines.Remove(this);
            EngineHost.Coroutines.Remove(this);
        }

        /// <summary>True when what the routine yielded lets it go on (checked in the frame's coroutine pass).</summary>
        internal bool IsReady(bool endOfFrame)
        {
            if (Finished || endOfFrame != WaitsForEndOfFrame)
            {
                return false;
            }
            if (endOfFrame)
            {
                return true;
            }
            if (Time.frameCount <= yieldFrame)
            {
                return false;
            }
            switch (waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeTime;
                case WaitForSecondsRealtime _:
                    return Time.realtimeSinceStartup >= resumeTime;
                case Coroutine other:
                    return other.Finished;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
        internal void Step()
        {
            while (!Finished)
            {
                if (stack.Count == 0)
                {
                    Stop();
                    return;
                }
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Stop();
                    return;
                }
                if (Finished)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                var yielded = top.Current;
                if (yielded is Coroutine other && other.Finished)
                {
                    continue;
                }
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = yielded;
                yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds seconds)
                {
                    resumeTime = Time.time + seconds.Seconds;
                }
                else if (yielded is WaitForSecondsRealtime realtime)
                {
                    resumeTime = Time.realtimeSinceStartup + realtime.waitTime;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that keeps the coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// In Unity, WaitForSecondsRealtime is a CustomYieldInstruction. Here it is a plain
    /// YieldInstruction that Coroutine.IsReady times, so it cannot be stepped as an IEnumerator.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    /// <summary>An operation that ends in a later frame; a coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;

        public bool isDone
        {
            get { return done; }
        }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// Unity calls a handler at once when it is added after the operation has already
        /// completed. This plain event never calls a handler added after Complete.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }
}
