// Stand-in for DOTween's DG.Tweening.DOTween: creates tweens and steps them every frame on engine time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;

        static DOTween()
        {
            EngineHost.Resetting += () =>
            {
                tweens.Clear();
                runner = null;
            };
        }

        /// <summary>A new empty sequence, playing from the next frame.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Tweens a value read by <paramref name="getter"/> and written by <paramref name="setter"/>.</summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(null, duration, () => from = getter(), t => setter(from + (endValue - from) * t));
        }

        /// <summary>Registers a new root tween and makes sure the frame runner exists.</summary>
        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                var host = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<DOTweenRunner>();
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        /// <summary>Steps every root tween; tweens created meanwhile start on the next frame.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.isKilled)
                {
                    tween.Step(deltaTime);
                }
            }
        }
    }

    /// <summary>Hidden component that steps the tweens in the frame loop.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
