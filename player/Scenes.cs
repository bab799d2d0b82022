/*
 * Registers the SceneList assets and, by name, the builder for each scene the game loads. Register
 * creates the title and debug lists first, registers every prefab with the title list, then maps
 * each scene name to its builder delegate; the builders are only passed along here, not called.
 * Each builder opens with Wire.BeginScene and closes with Wire.FillScene. It creates parentless
 * roots with Wire.Make, wires private fields by name with Wire.Set, and reads prefabs back with
 * Prefabs.Get.
 */
using System;
using System.Collections.Generic;
using TelvaBex;
using TelvaBex.KataKoto;
using TelvaBex.MobileUtility;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace PandaInu.Player
{
    /// <summary>
    /// The player's "build settings": the scenes by name (Boot, Common, the title list's Home and the
    /// debug lists' test scenes) and the prefabs the code instantiates. Register once; EngineHost.Reset keeps them.
    /// </summary>
    public static class Scenes
    {
        public const string Boot = "Boot";
        public const string Home = "Home";

        /// <summary>The title SceneList (SceneSequencer.titleScene, LanguageDialogueControl.titleScene).</summary>
        public static SceneList TitleList { get; private set; }

        /// <summary>The debug SceneLists that GameStarter's picker offers, one per test scene.</summary>
        public static SceneList[] DebugLists { get; private set; }

        /// <summary>
        /// Guards Register so that any call after the first returns at once. The flag is never
        /// reset, so the lists and registrations from the first call remain in place.
        /// </summary>
        private static bool registered;

        /// <summary>Registers the prefabs and scenes (once).</summary>
        public static void Register()
        {
            if (registered)
            {
                return;
            }
            registered = true;
            // TitleList must exist before Prefabs.Register, which hands it to the language
            // dialogue, and before BuildCommon gives it to SceneSequencer.
            TitleList = List("Assets/TelvaBex/PandaInu/Scenes/Home.unity");
            // Creates one list per test scene, in the order GameStarter receives them when Boot is
            // built.
            DebugLists = new[]
            {
                List("Assets/TelvaBex/Scenes/Test/TestAdmob.unity"),
                List("Assets/TelvaBex/Scenes/Test/TestEveryplay.unity"),
                List("Assets/TelvaBex/Scenes/Test/TestEvleraScene.unity"),
            };
            Prefabs.Register(TitleList);
            // Only delegates are registered here. Each builder reads TitleList, DebugLists and the
            // registered prefabs at the moment it is invoked.
            EngineHost.RegisterScene(Boot, BuildBoot);
            EngineHost.RegisterScene(SceneSequencer.CommonSceneName, BuildCommon);
            EngineHost.RegisterScene(Home, BuildHome);
            EngineHost.RegisterScene("TestAdmob", BuildTestAdmob);
            EngineHost.RegisterScene("TestEveryplay", BuildTestEveryplay);
            EngineHost.RegisterScene("TestEvleraScene", BuildTestEvleraScene);
        }

        private static SceneList List(params string[] paths)
        {
            // The list is named after the scene name SceneSequencer derives from the first path,
            // plus List. Calling this with no paths throws on the paths[0] index.
            var list = ScriptableObject.CreateInstance<SceneList>();
            list.name = SceneSequencer.ToSceneName(paths[0]) + "List";
            // The new List copies the params array, so the asset does not share the array with the
            // caller.
            return Wire.Set(list, "scenePaths", new List<string>(paths));
        }

        /// <summary>Boot: GameStarter with the debug lists, and the fade overlay.</summary>
        private static void BuildBoot()
        {
            Wire.BeginScene();
            // GameStarter receives DebugLists as they stand when Boot is built; if Register has
            // not run yet, it receives null.
            Wire.Set(Wire.Make<GameStarter>("GameStarter"), "scenes", DebugLists);
            var canvas = Wire.Make("TransitionCanvas");
            // The fade Image is a child of the TransitionCanvas object, while TransitionScreen
            // sits on its own root and holds references to both.
            Wire.Set(Wire.Make<TransitionScreen>("TransitionScreen"), "canvasObject", canvas, "image", Wire.Make<Image>("FadeImage", canvas.transform));
            Wire.FillScene();
        }

        /// <summary>Common: the managers that live for the whole run, the main camera and the dialogue canvases.</summary>
        private static void BuildCommon()
        {
            Wire.BeginScene();
            // The SaveLoadManager sits on an object named GameManager.
            Wire.Make<SaveLoadManager>("GameManager");
            Wire.Make<LocalizeRepository>("LocalizeRepository");
            Wire.Make<GameData>("GameData");
            Wire.Make<GameRulesData>("GameRulesData");
            // SceneSequencer takes the title list and the LoadingDialogue prefab, so
            // Prefabs.Register must have run before Common is built.
            Wire.Set(Wire.Make<SceneSequencer>("SceneSequencer"), "titleScene", TitleList, "loadingDialogue", Prefabs.Get("LoadingDialogue"));
            var dialogueManager = Wire.Make<DialogueManager>("DialogueManager");
            // Each layer gets a canvas under DialogueManager with a content child, and the layer
            // name selects the fields. For middle, the suffix is Middle, so middleCanvas and
            // dialogueContentMiddleUI are set.
            foreach (var layer in new[] { "back", "middle", "front" })
            {
                var canvas = Wire.Make(layer + "Canvas", dialogueManager.transform, typeof(CanvasScaler), typeof(CanvasScalerController));
                var content = Wire.Make(layer + "Content", canvas.transform);
                string suffix = char.ToUpper(layer[0]) + layer.Substring(1);
                Wire.Set(dialogueManager, layer + "Canvas", canvas, "dialogueContent" + suffix + "UI", content.transform);
            }
            var camera = Wire.Make<Camera>("Main Camera");
            // The MainCamera tag lets Camera.main find this camera. The z of -10 places objects at
            // z 0 in front of it.
            camera.gameObject.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.gameObject.AddComponent<AudioListener>();
            camera.gameObject.AddComponent<CameraScaleControl>();
            // Each manager sits alone on a root named after its type, so BGMPlayer lives on an
            // object called BGMPlayer.
            foreach (var type in new[]
            {
                typeof(BGMPlayer), typeof(SEPlayer), typeof(PostSNSManager), typeof(ScreenShotManager), typeof(FirebaseAnalyticsTracker),
                typeof(LocalNotification), typeof(ElapsedTimeManager), typeof(PauseManager), typeof(TimeScaleManager), typeof(GoogleAdsUtility),
                typeof(IMobileUtility), typeof(EveryPlayController), typeof(ReviewRequestController), typeof(SetTargetFrameRate), typeof(GoogleAnalyticsTracker),
            })
            {
                Wire.Make(type.Name, null, type);
            }
            // The IMGUI window owner and the two monitors share one root instead.
            Wire.Make("IMGUIWindowOwner", null, typeof(IMGUIWindowOwner), typeof(GameTimeScaleMonitor), typeof(CalculateFPS));
            Wire.FillScene();
        }

        /// <summary>Home: the room, the characters, the hearts, the Home UI and the menu bar.</summary>
        private static void BuildHome()
        {
            Wire.BeginScene();
            var world = Wire.Make("World");
            var room = Wire.Make<RoomControl>("RoomControl");
            // RoomControl is its own root, while the room origin and its tap collider are children
            // of World.
            var roomOrigin = Wire.Make("RoomOrigin", world.transform);
            var roomTap = Wire.Make<BoxCollider2D>("roomTapArea", world.transform);
            // UI sits where a finger on it does not sweep the hearts: the Home UI at the top, the menu bar at the bottom.
            var ui = Wire.Make("HomeUI");
            ui.transform.position = new Vector3(0f, 3.6f, 0f);
            var menuBar = Wire.Make("MenuBar");
            menuBar.transform.position = new Vector3(0f, -4.6f, 0f);

            var charaParent = Wire.Make("CharaParent", world.transform, typeof(SortingGroup), typeof(SortingGroupSetter));
            var friendParents = new Transform[3];
            // Creates three friend parents named FriendParent1 to FriendParent3 (index plus one),
            // each with its own SortingGroup and SortingGroupSetter.
            for (int index = 0; index < friendParents.Length; index++)
            {
                friendParents[index] = Wire.Make("FriendParent" + (index + 1), world.transform, typeof(SortingGroup), typeof(SortingGroupSetter)).transform;
            }
            var animationManager = Wire.Make<AnimationManager>("AnimationManager");
            // friendSortingGroups is built from friendParents in the same order, so entry i of
            // both arrays belongs to the same parent. Both initialise data sets use 6 as the
            // minimum and 12 as the maximum animation change time.
            Wire.Set(animationManager,
                "charaParent", charaParent.transform,
                "charaSortingGroup", charaParent.GetComponent<SortingGroup>(),
                "friendParents", friendParents,
                "friendSortingGroups", Array.ConvertAll(friendParents, parent => parent.GetComponent<SortingGroup>()),
                "idleData", new AnimationInitializeData { animationManager = animationManager, parentType = AnimationManager.ParentType.Chara, animationChangeTimeMin = 6f, animationChangeTimeMax = 12f },
                "friendData", new AnimationInitializeData { animationManager = animationManager, parentType = AnimationManager.ParentType.Friend, animationChangeTimeMin = 6f, animationChangeTimeMax = 12f });

            // hideObjects holds the Home UI and menu bar roots; roomSprite sits under the room
            // origin, which is also wired as targetTransfrom.
            Wire.Set(room, "hideObjects", new[] { ui, menuBar }, "rearrangParent", Wire.Make("RearrangParent", world.transform).transform,
                "tapArea", roomTap, "roomSprite", Wire.Make<SpriteRenderer>("RoomSprite", roomOrigin.transform), "targetTransfrom", roomOrigin.transform);

            // Hearts: they roll into the lower part of the view and fly to the counter at the top left.
            var emitter = Wire.Make<WordBallEmitter>("WordBallEmitter");
            var wordBallArea = Wire.Make("wordBallArea", world.transform, typeof(DebugDrawArea));
            wordBallArea.transform.position = new Vector3(0f, -2f, 0f);
            wordBallArea.transform.localScale = new Vector3(5f, 3f, 1f);
            var scoreBoard = Wire.Make("ScoreBoard", ui.transform);
            var gatherTarget = Wire.Make("gatherTarget", world.transform);
            gatherTarget.transform.position = new Vector3(-2.2f, 4.4f, 0f);
            Wire.Set(emitter, "wordBallPrefab", Prefabs.Get("WordBall"), "cleaningEffectPrefab", Prefabs.Get("CleaningEffect"),
                "parentTarget", Wire.Make("WordBalls", world.transform).transform, "wordBallArea", wordBallArea.transform,
                "gatherTarget", gatherTarget.transform, "boardIcon", Wire.Make<Image>("boardIcon", scoreBoard.transform).transform);
            // The heart area is already a child of World, and its DebugDrawArea is also given
            // World as its parent field.
            Wire.Set(wordBallArea.GetComponent<DebugDrawArea>(), "parent", world.transform);
            var wordBallControl = Wire.Make<WordBallControl>("WordBallControl");
            var gatherArea = Wire.Make("gatherArea", world.transform, typeof(DebugDrawArea));
            // The gather area stays at World's origin, scaled 5.625 by 10, and WordBallControl
            // receives it as its tapArea.
            gatherArea.transform.localScale = new Vector3(5.625f, 10f, 1f);
            Wire.Set(gatherArea.GetComponent<DebugDrawArea>(), "parent", world.transform);
            Wire.Set(wordBallControl, "tapArea", gatherArea);

            // Home UI: score, character tap area, boost and ad buttons, share buttons, new icons.
            var home = Wire.Make<HomeControl>("HomeControl");
            var charaTapArea = Wire.Make<Image>("charaTapArea", ui.transform);
            charaTapArea.transform.position = new Vector3(0f, -1.5f, 0f);
            var boostButton = Wire.Make("boostButton", ui.transform, typeof(ExpansionButton), typeof(CanvasGroup));
            var boostSnsButton = Wire.Make("boostSNSButton", ui.transform, typeof(CanvasGroup));
            var adRewardButton = Wire.Make("adRewardButton", ui.transform, typeof(ExpansionButton), typeof(CanvasGroup));
            var adRewardRareButton = Wire.Make("adRewardRareButton", ui.transform, typeof(ExpansionButton), typeof(CanvasGroup));
            var sns = Wire.Make("snsObject", ui.transform);
            Wire.Set(home,
                "charaTapArea", charaTapArea.transform,
                "scoreText", Wire.Make<TextMeshProUGUI>("scoreText", scoreBoard.transform),
                "boostButton", boostButton.GetComponent<ExpansionButton>(),
                "snsObject", sns,
                "twitterButton", Wire.Make<ExpansionButton>("twitterButton", sns.transform),
                "instagramButton", Wire.Make<ExpansionButton>("instagramButton", sns.transform),
                "adRewardButton", adRewardButton.GetComponent<ExpansionButton>(),
                "adRewardRareButton", adRewardRareButton.GetComponent<ExpansionButton>(),
                "adRewardDialoguePrefab", Prefabs.Get("AdRewardDialogue"),
                "adRewardRareDialoguePrefab", Prefabs.Get("AdRewardRareDialogue"),
                "rectangleDialoguePrefab", Prefabs.Get("RectangleDialogue"),
                "countHeartScalePoint", scoreBoard.transform,
                "newIconClothes", Wire.Make<Image>("newIconClothes", menuBar.transform),
                "newIconFriend", Wire.Make<Image>("newIconFriend", menuBar.transform));
            // BoostModeControl receives the same button objects as HomeControl, but as GameObjects
            // together with their CanvasGroups rather than as ExpansionButtons.
            Wire.Set(Wire.Make<BoostModeControl>("BoostModeControl"),
                "adRewardBoostButton", adRewardButton, "adRewardRareBoostButton", adRewardRareButton,
                "adRewardCanvasGroup", adRewardButton.GetComponent<CanvasGroup>(), "adRewardRareCanvasGroup", adRewardRareButton.GetComponent<CanvasGroup>(),
                "boostButton", boostButton, "boostSNSButton", boostSnsButton,
                "boostCanvasGroup", boostButton.GetComponent<CanvasGroup>(), "boostSNSCanvasGroup", boostSnsButton.GetComponent<CanvasGroup>(),
                "boostEffectPrefab", Prefabs.Get("BoostEffect"), "targetTransform", world.transform);

            var balloonPoint = Wire.Make("balloonPoint", world.transform);
            // The balloon point is placed at (1.5, 1.5), while the omen point below stays at
            // World's origin.
            balloonPoint.transform.position = new Vector3(1.5f, 1.5f, 0f);
            Wire.Set(Wire.Make<FantasyStateControl>("FantasyStateControl"),
                "fantasyOmenPrefab", Prefabs.Get("FantasyOmen"), "fantasyBalloonPrefab", Prefabs.Get("FantasyBalloon"),
                "omenPoint", Wire.Make("omenPoint", world.transform).transform, "balloonPoint", balloonPoint.transform);
            // Every pop-up prefab wired here was built in Prefabs.PopUps.
            Wire.Set(Wire.Make<PopUpStateControl>("PopUpStateControl"),
                "newFriendMakeDialogue", Prefabs.Get("NewFriendMakeFinishDialogue"), "storyUnlockDialogue", Prefabs.Get("StoryUnlockDialogue"),
                "layoutBackGroundDialogue", Prefabs.Get("LayoutBackGroundDialogue"), "reviewDialogue", Prefabs.Get("ReviewDialogue"),
                "tutorialDialogue", Prefabs.Get("TutorialDialogue"));

            // Menu bar: one button per menu, each with its localized label.
            var menu = Wire.Make<MultipleButtonsChecker>("MultipleButtonsChecker");
            // Each field name also names its button and label. homeButton, for example, gets a
            // child homeButtonLabel carrying the key menu_home.
            foreach (var (field, key) in new[] { ("homeButton", "menu_home"), ("clothesButton", "menu_clothes"), ("friendButton", "menu_friend"), ("shopButton", "menu_shop"), ("memoButton", "menu_memo") })
            {
                var button = Wire.Make<ExpansionButton>(field, menuBar.transform);
                Prefabs.Label(button.transform, field + "Label", key);
                Wire.Set(menu, field, button);
            }

            var screenPoints = Wire.Make<ScreenOverPoint>("ScreenOverPoint");
            var leftUp = Wire.Make<RectTransform>("leftUp", screenPoints.transform);
            // The corner points are taken from Screen.width and Screen.height when Home is built.
            // On a 1080 by 1920 screen, leftUp is at (0, 1920) and rightDown is at (1080, 0).
            leftUp.position = new Vector3(0f, Screen.height, 0f);
            var rightDown = Wire.Make<RectTransform>("rightDown", screenPoints.transform);
            rightDown.position = new Vector3(Screen.width, 0f, 0f);
            Wire.Set(screenPoints, "leftUp", leftUp, "rightDown", rightDown);

            // The debug panels: each text, the three lists and the level buttons sit in the object that DebugControl shows and hides.
            var debug = Wire.Make<DebugControl>("DebugControl");
            var debugTextObject = Wire.Make("debugTextObject", debug.transform);
            var debugScrollObject = Wire.Make("debugScrollObject", debug.transform);
            var debugPlayTimeTextObject = Wire.Make("debugPlayTimeTextObject", debug.transform);
            // debugButton receives the DebugNode prefab; the plus and minus buttons sit under the
            // scroll object.
            Wire.Set(debug, "debugButton", Prefabs.Get("DebugNode"),
                "debugTextObject", debugTextObject, "debugText", Wire.Make<TextMeshProUGUI>("debugText", debugTextObject.transform),
                "debugPlayTimeTextObject", debugPlayTimeTextObject, "debugPlayTimeText", Wire.Make<TextMeshProUGUI>("debugPlayTimeText", debugPlayTimeTextObject.transform),
                "debugScrollObject", debugScrollObject,
                "plusButton", Wire.Make<ExpansionButton>("plusButton", debugScrollObject.transform), "minusButton", Wire.Make<ExpansionButton>("minusButton", debugScrollObject.transform));
            // The three list contents are children of debugScrollObject and are wired into
            // DebugControl fields of the same names.
            foreach (var content in new[] { "utilityDebugContent", "clothesDebugContent", "animationDebugContent" })
            {
                Wire.Set(debug, content, Wire.Make(content, debugScrollObject.transform).transform);
            }
            Wire.FillScene();
        }

        /// <summary>The ad test screen: one uGUI button per ad call.</summary>
        private static void BuildTestAdmob()
        {
            Wire.BeginScene();
            // The ad test root carries both TestAdmob and TestAd on one object.
            Wire.Make("TestAdmob", null, typeof(TestAdmob), typeof(TestAd));
            Wire.FillScene();
        }

        /// <summary>The music and recording test screen: buttons bound to TestEveryplay's methods, as a scene's OnClick entries would be.</summary>
        private static void BuildTestEveryplay()
        {
            Wire.BeginScene();
            var test = Wire.Make<TestEveryplay>("TestEveryplay");
            // Calls that take an argument go through lambdas with a fixed string; the others are
            // passed as method groups.
            Prefabs.Button(test.transform, "playBGMButton", () => test.PlayBGM("normal"));
            Prefabs.Button(test.transform, "stopBGMButton", test.StopBGM);
            Prefabs.Button(test.transform, "recordButton", test.Record);
            Prefabs.Button(test.transform, "stopRecordButton", test.StopRecord);
            Prefabs.Button(test.transform, "shareButton", test.ShowSharingModal);
            var socialWorker = Wire.Make<RunSocialWorker>("socialWorkerButton", test.transform);
            // This button is wired directly rather than through Prefabs.Button because
            // RunSocialWorker sits on the button object itself.
            socialWorker.gameObject.AddComponent<Button>().onClick.AddListener(socialWorker.Run);
            Wire.FillScene();
        }

        /// <summary>The save, sound, pause and time-scale test screen with the sample data list.</summary>
        private static void BuildTestEvleraScene()
        {
            Wire.BeginScene();
            var test = Wire.Make<TestEvleraScene>("TestEvleraScene");
            // Each button calls one test method, with a fixed argument string where the method
            // takes one.
            Prefabs.Button(test.transform, "playSEButton", () => test.PlaySE("tap,gather"));
            Prefabs.Button(test.transform, "playLoopSEButton", () => test.PlayLoopSE("flashing"));
            Prefabs.Button(test.transform, "stopLoopSEButton", test.StopLoopSE);
            Prefabs.Button(test.transform, "playBGMButton", () => test.PlayBGM("normal"));
            Prefabs.Button(test.transform, "playBGMCrossButton", () => test.PlayBGMCross("boost"));
            Prefabs.Button(test.transform, "stopBGMButton", test.StopBGM);
            Prefabs.Button(test.transform, "pauseButton", test.Pause);
            Prefabs.Button(test.transform, "unPauseButton", test.UnPause);
            Prefabs.Button(test.transform, "highSpeedButton", test.HightSpeed);
            Prefabs.Button(test.transform, "lowSpeedButton", test.LowSpeed);
            Prefabs.Button(test.transform, "reviewButton", test.Review);
            Wire.FillScene();
        }
    }
}
