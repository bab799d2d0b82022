using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Kakera;
using TelvaBex.PandaInu;
using TMPro;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PandaInu.Player
{
    /// <summary>
    /// Plays the phone's user: runs frames (on the wall clock, or in fixed steps for tests) and carries out
    /// typed commands (tap, press/move/release, pinch, twist, wait, look, gui, pause/resume, pick).
    /// </summary>
    public class Driver
    {
        private const float FrameSeconds = 1f / 30f;
        private readonly bool realTime;
        private GameObject pressed;
        private Vector2 pressPosition;
        private Vector2 pointerPosition;
        private bool dragging;

        /// <summary>realTime: frames on the wall clock with sleeps between them; otherwise each frame advances 1/30 s at once.</summary>
        public Driver(bool realTime)
        {
            this.realTime = realTime;
        }

        /// <summary>True between pause and resume: the app is in the background and runs no frames.</summary>
        public bool Paused { get; private set; }

        /// <summary>Where output goes (the console by default).</summary>
        public Action<string> Print { get; set; } = Console.WriteLine;

        /// <summary>Runs one frame (none while paused).</summary>
        public void Step()
        {
            if (realTime)
            {
                Thread.Sleep((int)(FrameSeconds * 1000f));
            }
            if (Paused)
            {
                return;
            }
            if (realTime)
            {
                EngineHost.Frame();
            }
            else
            {
                EngineHost.Frame(FrameSeconds);
            }
        }

        /// <summary>Runs frames for seconds of game time (wall clock when realTime).</summary>
        public void Wait(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            int frames = (int)Math.Ceiling(seconds / FrameSeconds);
            for (int frame = 0; realTime ? clock.Elapsed.TotalSeconds < seconds : frame < frames; frame++)
            {
                Step();
            }
        }

        /// <summary>Carries out one command line; false for quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "tap":
                        Tap(rest);
                        break;
                    case "press":
                        Press(Number(words, 1), Number(words, 2), words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                        break;
                    case "move":
                        Move(Number(words, 1), Number(words, 2));
                        break;
                    case "release":
                        Release();
                        break;
                    case "pinch":
                        TwoFingers(Number(words, 1), 0f, words);
                        break;
                    case "twist":
                        TwoFingers(1f, Number(words, 1), words);
                        break;
                    case "wait":
                        Wait(Number(words, 1));
                        break;
                    case "look":
                        Print(Look());
                        break;
                    case "gui":
                        EngineHost.ClickGUI(rest);
                        Step();
                        Step();
                        break;
                    case "pause":
                        EngineHost.Pause(true);
                        Paused = true;
                        break;
                    case "resume":
                        Paused = false;
                        EngineHost.Pause(false);
                        Step();
                        break;
                    case "pick":
                        if (!Unimgpicker.Answer(rest))
                        {
                            Print("no picker is open");
                        }
                        Step();
                        break;
                    case "quit":
                        return false;
                    default:
                        Print("commands: tap NAME | press X Y [NAME] | move X Y | release | pinch FACTOR [X Y] | twist DEGREES [X Y] | wait SECONDS | look | gui TEXT | pause | resume | pick FILE | quit");
                        break;
                }
            }
            catch (FormatException)
            {
                Print("bad number in: " + line);
            }
            return true;
        }

        private static float Number(string[] words, int index)
        {
            if (index >= words.Length)
            {
                throw new FormatException();
            }
            return float.Parse(words[index], CultureInfo.InvariantCulture);
        }

        /// <summary>Leaves the app the way a phone closes it: in the background first, then quit.</summary>
        public void Quit()
        {
            if (!Paused)
            {
                EngineHost.Pause(true);
            }
            EngineHost.Quit();
        }

        #region Finding objects

        /// <summary>Every active object in creation order.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(transform => transform.gameObject);
        }

        /// <summary>
        /// The reachable object called name, tappable ones first; "name[2]" is the second of them (as look
        /// numbers the buttons), and a plain name with several matches is the newest (the one on top).
        /// </summary>
        public static GameObject Find(string name)
        {
            int index = 0;
            int bracket = name.LastIndexOf('[');
            if (bracket > 0 && name.EndsWith("]") && int.TryParse(name.Substring(bracket + 1, name.Length - bracket - 2), out index))
            {
                name = name.Substring(0, bracket);
            }
            var matches = Reachable().Where(gameObject => Plain(gameObject.name) == Plain(name)).ToArray();
            if (matches.Any(Tappable))
            {
                matches = matches.Where(Tappable).ToArray();
            }
            if (matches.Length == 0)
            {
                return null;
            }
            return index > 0 ? (index <= matches.Length ? matches[index - 1] : null) : matches[matches.Length - 1];
        }

        /// <summary>
        /// The active objects a finger can reach: while a pop-up is open, only those on the top pop-up, and
        /// for an overlay pop-up (animation None, as the layout editor) also the world objects (no Graphic).
        /// </summary>
        public static IEnumerable<GameObject> Reachable()
        {
            var top = TopPopUp();
            bool overlay = top != null && top.AnimationType == DialogueManager.AnimationType.None;
            return ActiveObjects().Where(gameObject => top == null || gameObject.transform.IsChildOf(top.transform)
                || overlay && gameObject.GetComponent<Graphic>() == null);
        }

        /// <summary>The pop-up on top of DialogueManager's stack, if any.</summary>
        public static DialogueBase TopPopUp()
        {
            var manager = UnityEngine.Object.FindObjectOfType<DialogueManager>();
            return manager != null && manager.GetPopUpDialogueCount() > 0 ? manager.GetPopUpTopDialogue() : null;
        }

        /// <summary>An object's name without the "(Clone)" that Instantiate adds.</summary>
        public static string Plain(string name)
        {
            return name.Replace("(Clone)", "");
        }

        /// <summary>The screen point of an object: its world position through the main camera.</summary>
        public static Vector2 ScreenPosition(GameObject gameObject)
        {
            var camera = Camera.main;
            Vector3 position = gameObject.transform.position;
            return camera != null ? (Vector2)camera.WorldToScreenPoint(position) : new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        #endregion

        #region Pointer and touches

        /// <summary>A finger taps the object: touch and pointer down, a frame later touch end, pointer up and click.</summary>
        public bool Tap(string name)
        {
            var target = Find(name);
            if (target == null)
            {
                Print("no active object named " + name);
                return false;
            }
            var position = ScreenPosition(target);
            Finger(position, TouchPhase.Began);
            PointerDispatcher.Down(target, position);
            Step();
            Finger(position, TouchPhase.Ended);
            PointerDispatcher.Up(target, position);
            PointerDispatcher.Click(target, position);
            Step();
            Input.SetTouches();
            Step();
            Settle();
            return true;
        }

        /// <summary>Runs frames (a second at most) while a menu or pop-up is still sliding or fading.</summary>
        private void Settle()
        {
            var manager = UnityEngine.Object.FindObjectOfType<DialogueManager>();
            for (int frame = 0; frame < 30 && manager != null && manager.IsAnimation.Value; frame++)
            {
                Step();
            }
        }

        /// <summary>A finger goes down at the screen point, on the named object if given (pointer events go there).</summary>
        public void Press(float x, float y, string name = null)
        {
            pointerPosition = pressPosition = new Vector2(x, y);
            pressed = name != null ? Find(name) : null;
            if (name != null && pressed == null)
            {
                Print("no active object named " + name);
            }
            dragging = false;
            Finger(pointerPosition, TouchPhase.Began);
            if (pressed != null)
            {
                PointerDispatcher.Down(pressed, pointerPosition);
            }
            Step();
        }

        /// <summary>The held finger moves to the screen point in a few frames (a drag for the pressed object).</summary>
        public void Move(float x, float y)
        {
            var from = pointerPosition;
            var to = new Vector2(x, y);
            const int steps = 6;
            for (int step = 1; step <= steps; step++)
            {
                var previous = pointerPosition;
                pointerPosition = Vector2.Lerp(from, to, step / (float)steps);
                Finger(pointerPosition, TouchPhase.Moved, pointerPosition - previous);
                if (pressed != null)
                {
                    if (!dragging)
                    {
                        PointerDispatcher.BeginDrag(pressed, pointerPosition);
                        dragging = true;
                    }
                    PointerDispatcher.Drag(pressed, pointerPosition);
                }
                Step();
            }
        }

        /// <summary>The finger lifts: pointer up, end of drag, or a click if it did not drag.</summary>
        public void Release()
        {
            Finger(pointerPosition, TouchPhase.Ended);
            if (pressed != null)
            {
                PointerDispatcher.Up(pressed, pointerPosition);
                if (dragging)
                {
                    PointerDispatcher.EndDrag(pressed, pointerPosition);
                }
                else
                {
                    PointerDispatcher.Click(pressed, pointerPosition);
                }
            }
            pressed = null;
            dragging = false;
            Step();
            Input.SetTouches();
            Step();
            Settle();
        }

        /// <summary>One finger on the screen (a phone's touch also moves the mouse the game reads).</summary>
        private static void Finger(Vector2 position, TouchPhase phase, Vector2 delta = default)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase });
        }

        /// <summary>Two fingers around a point spread by factor and turn by degrees over a few frames, then lift.</summary>
        private void TwoFingers(float factor, float degrees, string[] words)
        {
            var center = words.Length > 3
                ? new Vector2(Number(words, 2), Number(words, 3))
                : new Vector2(Screen.width / 2f, Screen.height / 2f);
            const float radius = 150f;
            const int steps = 10;
            Vector2 Finger(int finger, float t)
            {
                float angle = (finger == 0 ? 0f : 180f) + degrees * t;
                float distance = radius * (1f + (factor - 1f) * t);
                float radians = angle * Mathf.Deg2Rad;
                return center + new Vector2(Mathf.Cos(radians), Mathf.Sin(radians)) * distance;
            }
            Touch Make(int finger, float t, float previous, TouchPhase phase)
            {
                return new Touch { fingerId = finger, position = Finger(finger, t), deltaPosition = Finger(finger, t) - Finger(finger, previous), phase = phase };
            }
            Input.SetTouches(Make(0, 0f, 0f, TouchPhase.Began), Make(1, 0f, 0f, TouchPhase.Began));
            Step();
            for (int step = 1; step <= steps; step++)
            {
                float t = step / (float)steps;
                float previous = (step - 1) / (float)steps;
                Input.SetTouches(Make(0, t, previous, TouchPhase.Moved), Make(1, t, previous, TouchPhase.Moved));
                Step();
            }
            Input.SetTouches(Make(0, 1f, 1f, TouchPhase.Ended), Make(1, 1f, 1f, TouchPhase.Ended));
            Step();
            Input.SetTouches();
            Step();
        }

        #endregion

        #region Look

        /// <summary>What the screen holds: the open menu and pop-ups, the visible texts, the buttons by the names tap takes.</summary>
        public static string Look()
        {
            var output = new StringBuilder();
            var manager = DialogueManager.IsNullInstance ? UnityEngine.Object.FindObjectOfType<DialogueManager>() : DialogueManager.Instance;
            if (manager != null)
            {
                var menu = manager.GetMenuDialogue(manager.SelectMenu);
                output.AppendLine("menu: " + manager.SelectMenu + (menu != null && menu.gameObject.activeInHierarchy ? " (" + menu.name + ")" : ""));
                var stack = Wire.Get(manager, "popUpDialogueStack") as IEnumerable;
                var popUps = stack == null ? new string[0] : stack.Cast<DialogueBase>().Where(dialogue => dialogue).Select(dialogue => dialogue.name).Reverse().ToArray();
                output.AppendLine("pop-ups: " + (popUps.Length == 0 ? "none" : string.Join(", ", popUps)));
            }
            var objects = ActiveObjects().ToArray();
            output.AppendLine("texts:");
            foreach (var gameObject in objects)
            {
                foreach (var graphic in gameObject.GetComponents<Graphic>())
                {
                    string text = graphic is TMP_Text tmp ? tmp.text : graphic is Text uiText ? uiText.text : null;
                    if (graphic.enabled && !string.IsNullOrEmpty(text))
                    {
                        output.AppendLine("  " + gameObject.name + ": " + text.Replace("\n", " / "));
                    }
                }
            }
            var world = objects.Where(gameObject => gameObject.GetComponent<AnimationControl>() != null || gameObject.GetComponent<WordBall>() != null
                || gameObject.GetComponent<FantasyBalloon>() != null)
                .GroupBy(gameObject => Plain(gameObject.name))
                .Select(group => group.Count() > 1 ? group.Key + " x" + group.Count() : group.Key + Placement(group.First()));
            var room = UnityEngine.Object.FindObjectOfType<RoomControl>();
            var roomSprite = room != null ? (Wire.Get(room, "roomSprite") as SpriteRenderer)?.sprite : null;
            output.AppendLine("world: " + (roomSprite != null ? "room " + roomSprite.name + ", " : "") + string.Join(", ", world));
            var names = new Dictionary<string, int>();
            var buttons = new List<string>();
            foreach (var gameObject in Reachable().Where(Tappable))
            {
                string name = Plain(gameObject.name);
                int count = names.TryGetValue(name, out int seen) ? seen + 1 : 1;
                names[name] = count;
                buttons.Add(name + "[" + count + "]");
            }
            output.Append("buttons:");
            foreach (var button in buttons)
            {
                string plain = button.Substring(0, button.LastIndexOf('['));
                output.Append(" " + (names[plain] == 1 ? plain : button));
            }
            output.AppendLine();
            if (EngineHost.GUITexts.Count > 0)
            {
                output.AppendLine("gui: " + string.Join(" | ", EngineHost.GUITexts));
            }
            return output.ToString().TrimEnd();
        }

        /// <summary>Where a character stands: " at (x, y) scale s angle a" of its parent (the placement the layout editor sets).</summary>
        private static string Placement(GameObject gameObject)
        {
            var parent = gameObject.transform.parent;
            if (gameObject.GetComponent<AnimationControl>() == null || parent == null)
            {
                return "";
            }
            var body = ((Anima2D.SpriteMeshInstance[])Wire.Get(gameObject.GetComponent<AnimationControl>(), "bodyMeshes")).FirstOrDefault(mesh => mesh != null && mesh.spriteMesh != null);
            return string.Format(CultureInfo.InvariantCulture, " at ({0:0.00}, {1:0.00}) scale {2:0.00} angle {3:0}{4}",
                parent.position.x, parent.position.y, parent.localScale.x, parent.eulerAngles.z, body != null ? " wearing " + body.spriteMesh.name : "");
        }

        /// <summary>An object a tap does something on: an enabled button, or an enabled click or down handler.</summary>
        public static bool Tappable(GameObject gameObject)
        {
            foreach (var component in gameObject.GetComponents<Component>())
            {
                if (component is Behaviour behaviour && !behaviour.enabled)
                {
                    continue;
                }
                if (component is Button || component is ObservablePointerClickTrigger || component is ObservableEventTrigger || component is IPointerClickHandler && !(component is ExpansionButton))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
