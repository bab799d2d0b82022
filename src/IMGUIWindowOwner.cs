/*
 * Draws a Debug toggle button and a list of registered IMGUI windows, only when Debug.isDebugBuild
 * is true. Other components call AddEntry to register a window callback. On each OnGUI the owner
 * scales the GUI matrix from a reference resolution to the real screen and applies larger font
 * sizes. It then draws the button and, while toggled on, every visible entry, and finally resets
 * the matrix.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelvaBex
{
    public class IMGUIWindowOwner : SingletonMonoBehaviour<IMGUIWindowOwner>
    {
        /// <summary>
        /// One registered window: its title, its current rectangle (which the owner updates after
        /// each drag), and the callback that draws its contents.
        /// </summary>
        public class Entry
        {
            public string name = "";
            public Rect rect;
            public bool visible = true;
            public GUI.WindowFunction func;

            public Entry(Rect rect, string name, GUI.WindowFunction func)
            {
                this.rect = rect;
                this.name = name;
                this.func = func;
            }
        }

        [SerializeField]
        private bool isAdjustScale = true;

        [SerializeField]
        private Vector2 guiScreenSize = new Vector2(1600f, 900f);
        [SerializeField]
        private Vector2 screenSize = Vector2.zero;
        [SerializeField]
        private Vector2 screenScale = Vector2.one;

        public Vector2 GuiScreenSize
        {
            get
            {
                return guiScreenSize;
            }
        }

        bool visibleWindows;
        public bool VisibleWindows
        {
            get
            {
                return visibleWindows;
            }
            set
            {
                visibleWindows = value;
            }
        }

        private bool IsEnabled
        {
            get
            {
                if (!Debug.isDebugBuild) return false;
                return true;
            }
        }

        List<Entry> entries = new List<Entry>();

        // 独自GUIスキンの有効化
        public static void EnableCustomGUISkin()
        {
            GUI.skin.box.fontSize = 24;
            GUI.skin.button.fontSize = 22;
            GUI.skin.toggle.fontSize = 40;
            GUI.skin.label.fontSize = 40;
            GUI.skin.window.fontSize = 20;
        }

        void OnGUI()
        {
            if (!IsEnabled)
            {
                return;
            }

            // 描画開始
            BeginDrawGUI();


            if (GUI.Button(new Rect(20f, 20f, 180f, 70f), "Debug"))
            {
                visibleWindows = !visibleWindows;
            }
            if (visibleWindows)
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];
                    if (entry.visible)
                    {
                        // The list index is passed as the window ID, matching the value AddEntry
                        // returned; storing the returned Rect keeps the window where the user
                        // dragged it.
                        entry.rect = GUILayout.Window(i, entry.rect, entry.func, entry.name);
                    }
                }
            }

            // 描画終了
            EndDrawGUI();
        }

        /// <summary>
        /// IMGUIの描画開始
        /// </summary>
        void BeginDrawGUI()
        {
            // そのフレームのスクリーンサイズを取得しておく
            screenSize.x = Screen.width;
            screenSize.y = Screen.height;

            // 表示スケールを算出する
            screenScale = (isAdjustScale)
                ? new Vector2(screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y)
                : Vector2.one;

            // スケールマトリクスを更新する
            GUIUtility.ScaleAroundPivot(screenScale, Vector2.zero);
            // 独自GUIスキンの有効化
            EnableCustomGUISkin();
        }

        /// <summary>
        /// IMGUIの描画終了
        /// </summary>
        void EndDrawGUI()
        {
            // マトリクスを単位行列に戻す（戻さないと他のGUIが崩れる）
            GUI.matrix = Matrix4x4.identity;
        }

        public int AddEntry(Entry entry)
        {
            entries.Add(entry);

            // Entries are only ever appended, so this index stays valid both as the window ID and
            // as the key for GetEntry, which throws for an out-of-range ID.
            int windowID = entries.Count - 1;
            return windowID;
        }

        public Entry GetEntry(int windowID)
        {
            return entries[windowID];
        }

    }

}
