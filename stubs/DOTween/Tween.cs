// Stand-in for DOTween's DG.Tweening.Tween, Tweener and Sequence: tweens that interpolate their targets on engine time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween or sequence. Root tweens are stepped each frame by <see cref="DOTween"/>; a tween
    /// appended to a sequence is driven by that sequence only.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal Action onUpdate;
        internal Action onComplete;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isKilled;
        /// <summary>True once the tween has been rendered forward (its start values are captured).</summary>
        internal bool isStarted;
        private float elapsed;
        private int completedLoops;

        protected Tween(Ease defaultEase)
        {
            ease = defaultEase;
            DOTween.Add(this);
        }

        /// <summary>Puts the tween at a position of one loop (0..duration).</summary>
        internal abstract void Render(float position, bool rewinding);

        /// <summary>True when a target object of this tween has been destroyed.</summary>
        internal abstract bool HasDestroyedTarget();

        internal float EasedFraction(float fraction)
        {
            if (easeCurve != null)
            {
                // The curve's time axis runs from 0 to its last key.
                var keys = easeCurve.keys;
                return easeCurve.Evaluate(fraction * (keys.Length > 0 ? keys[keys.Length - 1].time : 1f));
            }
            return EaseCurves.Evaluate(ease, fraction);
        }

        /// <summary>Advances a playing root tween by <paramref name="deltaTime"/> seconds; a tween whose target is gone is killed.</summary>
        internal void Step(float deltaTime)
        {
            if (HasDestroyedTarget())
            {
                Kill();
                return;
            }
            if (!isPlaying)
            {
                return;
            }
            elapsed += deltaTime;
            if (duration <= 0f || (loops >= 0 && elapsed >= duration * Math.Max(loops, 1)))
            {
                Complete();
                return;
            }
            int loop = (int)(elapsed / duration);
            if (loop > completedLoops)
            {
                // Finish the running loop, then go back to the start values: each loop restarts.
                Render(duration, false);
                Render(0f, true);
                completedLoops = loop;
            }
            Render(elapsed - loop * duration, false);
            onUpdate?.Invoke();
        }

        /// <summary>Sends the tween to its end, fires its callbacks and kills it.</summary>
        public void Complete()
        {
            if (isKilled || isComplete || loops < 0)
            {
                return;
            }
            Render(duration, false);
            isComplete = true;
            isPlaying = false;
            onUpdate?.Invoke();
            onComplete?.Invoke();
            Kill();
        }

        /// <summary>Stops the tween for good where it is.</summary>
        public void Kill()
        {
            isKilled = true;
            isPlaying = false;
            DOTween.Remove(this);
        }

        public void Pause()
        {
            if (!isKilled)
            {
                isPlaying = false;
            }
        }

        /// <summary>Rewinds to the start values and plays from the beginning.</summary>
        public void Restart()
        {
            if (isKilled)
            {
                return;
            }
            Render(0f, true);
            elapsed = 0f;
            completedLoops = 0;
            isComplete = false;
            isPlaying = true;
        }

        public bool IsPlaying()
        {
            return !isKilled && isPlaying;
        }
    }

    /// <summary>A tween of one value from its start (captured when it starts) to an end value.</summary>
    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly bool hasTarget;
        private readonly Action captureStart;
        private readonly Action<float> apply;

        /// <param name="target">The object tweened, if any; the tween dies with it.</param>
        /// <param name="captureStart">Reads the start value from the target.</param>
        /// <param name="apply">Writes the value at an eased fraction (0 = start, 1 = end).</param>
        internal Tweener(UnityEngine.Object target, float duration, Action captureStart, Action<float> apply)
            : base(Ease.OutQuad)
        {
            this.target = target;
            hasTarget = target is not null;
            this.duration = duration;
            this.captureStart = captureStart;
            this.apply = apply;
        }

        internal override bool HasDestroyedTarget()
        {
            return hasTarget && target == null;
        }

        internal override void Render(float position, bool rewinding)
        {
            if (!isStarted)
            {
                if (rewinding)
                {
                    return;
                }
                captureStart();
                isStarted = true;
            }
            float fraction = duration > 0f ? Mathf.Clamp01(position / duration) : (rewinding && position <= 0f ? 0f : 1f);
            apply(EasedFraction(fraction));
        }
    }

    /// <summary>
    /// A timeline of tweens. Its ease maps the whole timeline (Linear unless set); the nested
    /// tweens keep their own eases.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(Tween tween, float start)> children = new List<(Tween tween, float start)>();
        private float lastStart;
        private float lastPosition;

        internal Sequence()
            : base(Ease.Linear)
        {
        }

        /// <summary>Adds a tween at <paramref name="start"/> seconds; the sequence takes control of it.</summary>
        internal void Add(Tween tween, float start)
        {
            DOTween.Remove(tween);
            children.Add((tween, start));
            lastStart = start;
            duration = Math.Max(duration, start + tween.duration);
        }

        internal float LastStart
        {
            get { return lastStart; }
        }

        internal override bool HasDestroyedTarget()
        {
            foreach (var child in children)
            {
                if (child.tween.HasDestroyedTarget())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void Render(float position, bool rewinding)
        {
            float from = lastPosition;
            float to = duration > 0f ? duration * EasedFraction(Mathf.Clamp01(position / duration)) : position;
            lastPosition = to;
            if (rewinding || to < from)
            {
                // Backwards: the nested tweens crossed go back, last first.
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var (tween, start) = children[i];
                    if (tween.isStarted && start <= from && start + tween.duration >= to)
                    {
                        tween.Render(Math.Max(to - start, 0f), true);
                    }
                }
                return;
            }
            isStarted = true;
            foreach (var (tween, start) in children)
            {
                if (start <= to && start + tween.duration >= from)
                {
                    tween.Render(Math.Min(to - start, tween.duration), false);
                }
            }
        }
    }
}
