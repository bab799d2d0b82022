// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and its UI module): DO* tweens on engine objects.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale, t => target.localScale = from + (endValue - from) * t);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.position, t => target.position = from + (endValue - from) * t);
        }

        /// <summary>Rotates through Euler angles to <paramref name="endValue"/>.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var from = Vector3.zero;
            var change = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                change = endValue - from;
                if (mode == RotateMode.Fast)
                {
                    change = new Vector3(ShortestAngle(change.x), ShortestAngle(change.y), ShortestAngle(change.z));
                }
            }, t => target.rotation = Quaternion.Euler(from + change * t));
        }

        /// <summary>Moves to <paramref name="endValue"/> in <paramref name="numJumps"/> hops (at least one) of height <paramref name="jumpPower"/>.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // Unlike DOTween, whose DOJump and DOLocalJump return a Sequence of chained position
            // tweens, both return a single Tweener here. Code that uses the result as a Sequence
            // therefore does not fit this stub.
            var from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.position, t => target.position = JumpPoint(from, endValue, jumpPower, numJumps, t));
        }

        /// <summary>As <see cref="DOJump"/>, in the parent's space.</summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition, t => target.localPosition = JumpPoint(from, endValue, jumpPower, numJumps, t));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.x, t =>
            {
                var position = target.anchoredPosition;
                position.x = from + (endValue - from) * t;
                target.anchoredPosition = position;
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.y, t =>
            {
                var position = target.anchoredPosition;
                position.y = from + (endValue - from) * t;
                target.anchoredPosition = position;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.alpha, t => target.alpha = from + (endValue - from) * t);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, t =>
            {
                var color = target.color;
                color.a = from + (endValue - from) * t;
                target.color = color;
            });
        }

        /// <summary>The angle difference brought into -180..180 degrees.</summary>
        private static float ShortestAngle(float angle)
        {
            return ((angle % 360f) + 540f) % 360f - 180f;
        }

        /// <summary>
        /// A straight line from start to end lifted by parabolic hops, each rising to
        /// <paramref name="jumpPower"/> at its middle and landing at its end.
        /// </summary>
        private static Vector3 JumpPoint(Vector3 from, Vector3 to, float jumpPower, int numJumps, float t)
        {
            var point = from + (to - from) * t;
            float hops = t * System.Math.Max(numJumps, 1);
            float hop = hops - (float)System.Math.Floor(hops);
            point.y += jumpPower * 4f * hop * (1f - hop);
            return point;
        }
    }
}
