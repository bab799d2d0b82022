// Stand-in for Unity's UnityEngine.Input on a phone: touches and the mouse, fed by the host through Input.SetTouches.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Input as the game reads it. The host sets the state before a frame; a frame reads it. As on a phone,
    /// touches also drive the mouse: mousePosition follows the first touch and button 0 is held while it lasts.
    /// A touch that stays set moves on by itself: Began or Moved become Stationary in the next frame, and
    /// Ended or Canceled touches are gone in the next frame.
    /// </summary>
    public static class Input
    {
        private static bool frameMouseButton;
        private static bool previousMouseButton;
        private static Touch[] touches = new Touch[0];
        private static bool touchesFresh;

        /// <summary>Host side: the touches of the next frame (none: no finger on the screen).</summary>
        public static void SetTouches(params Touch[] current)
        {
            touches = current ?? new Touch[0];
            touchesFresh = true;
        }

        internal static void Reset()
        {
            frameMouseButton = previousMouseButton = false;
            touches = new Touch[0];
            touchesFresh = false;
        }

        internal static void BeginFrame()
        {
            if (!touchesFresh)
            {
                touches = touches
                    .Where(touch => touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    .Select(touch =>
                    {
                        touch.phase = TouchPhase.Stationary;
                        touch.deltaPosition = Vector2.zero;
                        return touch;
                    })
                    .ToArray();
            }
            touchesFresh = false;
            previousMouseButton = frameMouseButton;
            frameMouseButton = touches.Length > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
        }

        public static Vector3 mousePosition
        {
            get { return touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && frameMouseButton;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && frameMouseButton && !previousMouseButton;
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touches[index];
        }
    }
}
