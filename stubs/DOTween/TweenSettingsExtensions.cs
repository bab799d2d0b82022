// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions: eases, loops, callbacks and sequence building.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            tween.easeCurve = null;
            return tween;
        }

        /// <summary>Eases with a curve whose time axis (0 to its last key) spans the tween.</summary>
        public static T SetEase<T>(this T tween, AnimationCurve curve) where T : Tween
        {
            tween.easeCurve = curve;
            return tween;
        }

        /// <summary>Plays <paramref name="loops"/> times in all, restarting each time; -1 loops forever.</summary>
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        /// <summary>Called after every step, after the targets are updated.</summary>
        public static T OnUpdate<T>(this T tween, Action action) where T : Tween
        {
            tween.onUpdate = action;
            return tween;
        }

        /// <summary>Called once when the tween reaches its end (not when killed).</summary>
        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence sequence, Tween tween)
        {
            sequence.Add(tween, sequence.duration);
            return sequence;
        }

        /// <summary>Adds a tween starting with the previously added one.</summary>
        public static Sequence Join(this Sequence sequence, Tween tween)
        {
            sequence.Add(tween, sequence.LastStart);
            return sequence;
        }
    }
}
