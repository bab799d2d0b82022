/*
 * At start-up, registers a draggable debug window with IMGUIWindowOwner that shows the current
 * Time.timeScale to one decimal place; the owner redraws it on each OnGUI while debug windows are
 * visible.
 */
using UnityEngine;

namespace TelvaBex
{
    public class GameTimeScaleMonitor : MonoBehaviour
    {
        void Start()
        {
            InitDebugWindow();
        }

        void InitDebugWindow()
        {
            var instance = IMGUIWindowOwner.Instance;
            // With no owner in the scene the window is simply not registered.
            if (instance == null)
            {
                return;
            }

            var windowSize = new Vector2(400f, 200f);
            var entry = new IMGUIWindowOwner.Entry(
                new Rect(0, 120, windowSize.x, windowSize.y),
                "GameTimeScale",
                WindowCallback
            );
            
            instance.AddEntry(entry);
        }

        void WindowCallback(int windowID)
        {
            var scale = Time.timeScale;
            GUILayout.Label(string.Format("TimeScale: {0:f1}", scale));
            GUI.DragWindow();
        }
    }
}
