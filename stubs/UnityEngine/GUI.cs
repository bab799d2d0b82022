// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIUtility, GUISkin, GUIStyle): nothing is drawn; a host presses buttons by text.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle toggle { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle window { get; } = new GUIStyle();
    }

    /// <summary>
    /// IMGUI: controls are only recorded (EngineHost.GUITexts lists the labels and button texts of the last OnGUI pass).
    /// A button returns true once when its text equals the click the host set with EngineHost.ClickGUI.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        internal static string PendingClick;
        internal static readonly List<string> Drawn = new List<string>();
        internal static List<string> LastPass = new List<string>();

        public static GUISkin skin { get; private set; } = new GUISkin();

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        internal static void Reset()
        {
            PendingClick = null;
            Drawn.Clear();
            LastPass = new List<string>();
            skin = new GUISkin();
            matrix = Matrix4x4.identity;
        }

        internal static void BeginPass()
        {
            Drawn.Clear();
        }

        /// <summary>Ends the pass: the click is used up, whether a button took it or not.</summary>
        internal static void EndPass()
        {
            LastPass = new List<string>(Drawn);
            PendingClick = null;
        }

        internal static bool Press(string text)
        {
            Drawn.Add(text);
            if (PendingClick != null && PendingClick == text)
            {
                PendingClick = null;
                return true;
            }
            return false;
        }

        public static bool Button(Rect position, string text)
        {
            return Press(text);
        }

        public static void DragWindow()
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Press(text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add(text);
        }

        /// <summary>Calls the window function at once, as the pass that draws the window would.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction function, string text, params GUILayoutOption[] options)
        {
            GUI.Drawn.Add(text);
            function(id);
            return screenRect;
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption();
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
        }
    }
}
