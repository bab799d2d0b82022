// Stand-in for DOTween's DG.Tweening.Ease and RotateMode: the easing curves and rotation modes the game uses.
using System;

namespace DG.Tweening
{
    /// <summary>Easing curve of a tween or sequence.</summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutQuad,
        InOutQuad,
        OutCubic,
        InCirc,
    }

    /// <summary>How DORotate reaches its end angles.</summary>
    public enum RotateMode
    {
        /// <summary>The shortest way on each axis (never beyond 360 degrees).</summary>
        Fast,
        /// <summary>Straight from the start angles to the end angles, whole turns included.</summary>
        FastBeyond360,
    }

    internal static class EaseCurves
    {
        /// <summary>Maps a time fraction 0..1 to a value fraction.</summary>
        public static float Evaluate(Ease ease, float time)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(time * Math.PI / 2);
                case Ease.OutQuad:
                    return 1f - (1f - time) * (1f - time);
                case Ease.InOutQuad:
                    return time < 0.5f ? 2f * time * time : 1f - 2f * (1f - time) * (1f - time);
                case Ease.OutCubic:
                    return 1f - (1f - time) * (1f - time) * (1f - time);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - time * time);
                default:
                    return time;
            }
        }
    }
}
