/*
 * Builds every prefab the game instantiates in code and registers each one under a Resources-style
 * path so that Get can load it back. Register runs the builders inside one EngineHost.Build call
 * in a fixed order, because later builders fetch earlier prefabs through Get and store them in
 * component fields. Each prefab root starts with Wire.BeginScene, through Dialogue, Plain or
 * Instantiate. Children are created with Wire.Make, private fields are assigned by name with
 * Wire.Set, and Save passes the finished root to Wire.Fill and then to EngineHost.RegisterPrefab.
 */
using System;
using System.Linq;
using Anima2D;
using Kakera;
using TelvaBex;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace PandaInu.Player
{
    /// <summary>
    /// The prefabs the code instantiates, registered under Resources "Prefabs/NAME": dialogues (menus and
    /// pop-ups), list nodes, hearts, effects and character animations. Art is blank; texts come from the
    /// localisation table.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Prefix shared by Get and Save, so a root named X is registered and looked up under the
        /// same key. Renaming a root changes the key that every Get call for it must use.
        /// </summary>
        public const string Root = "Prefabs/";

        /// <summary>A registered prefab by name (null if none).</summary>
        public static GameObject Get(string name)
        {
            // Resources.Load returns null when nothing is found under the path. A builder that
            // reads a prefab before that prefab's builder has run therefore stores null in the
            // field it wires.
            return Resources.Load<GameObject>(Root + name);
        }

        /// <summary>A text with its localisation key set (LocalizeTextSetter) and its font (LocalizeTextFontSetter).</summary>
        public static TextMeshProUGUI Label(Transform parent, string name, string key)
        {
            // The key is written into LocalizeTextSetter's field named seachName through Wire.Set;
            // the font setter is added with no field set.
            var text = Wire.Make<TextMeshProUGUI>(name, parent);
            Wire.Set(text.gameObject.AddComponent<LocalizeTextSetter>(), "seachName", key);
            text.gameObject.AddComponent<LocalizeTextFontSetter>();
            return text;
        }

        /// <summary>A uGUI button whose OnClick entry calls action, as a scene's persistent listener would.</summary>
        public static Button Button(Transform parent, string name, Action action)
        {
            var button = Wire.Make<Button>(name, parent);
            // The action is wrapped in a lambda and invoked on every click. A null action is
            // accepted here and only throws when the button is clicked.
            button.onClick.AddListener(() => action());
            return button;
        }

        /// <summary>An ExpansionButton with a localized label.</summary>
        public static ExpansionButton Expansion(Transform parent, string name, string key = null)
        {
            var button = Wire.Make<ExpansionButton>(name, parent);
            // Without a key the button gets no label child. With a key, the label is named after
            // the button plus Label, so closeButton gets closeButtonLabel.
            if (key != null)
            {
                Label(button.transform, name + "Label", key);
            }
            return button;
        }

        /// <summary>A dialogue root: RectTransform, CanvasGroup and the dialogue's class with its animation type.</summary>
        private static T Dialogue<T>(string name, DialogueManager.AnimationType animationType) where T : DialogueBase
        {
            // Opens a fresh Wire scene and makes a parentless root carrying a CanvasGroup. The
            // dialogue component's animationType is set by Wire.Set, whose return value is the
            // component itself, so the caller receives a typed T.
            Wire.BeginScene();
            var root = Wire.Make(name, null, typeof(CanvasGroup));
            return Wire.Set(root.AddComponent<T>(), "animationType", animationType);
        }

        /// <summary>
        /// Root for a non-dialogue prefab: opens a fresh Wire scene and makes a parentless object
        /// with the given component types. Passing no types yields a bare object, as RoomLayer
        /// uses.
        /// </summary>
        private static GameObject Plain(string name, params Type[] components)
        {
            Wire.BeginScene();
            return Wire.Make(name, null, components);
        }

        /// <summary>
        /// Overload for dialogues and other components; it saves the GameObject the component sits
        /// on.
        /// </summary>
        private static void Save(Component component)
        {
            Save(component.gameObject);
        }

        private static void Save(GameObject root)
        {
            // Wire.Fill runs on the whole root before registration. Copies made afterwards with
            // Instantiate therefore start from the filled state.
            Wire.Fill(root);
            EngineHost.RegisterPrefab(Root + root.name, root);
        }

        private static ShopDialogueControl.ItemButtonData[] ButtonData(params string[] keys)
        {
            // Produces one ItemButtonData per key, in the same order, each with a new Sprite named
            // by its position. Four keys give sprites button_0 to button_3, each paired with the
            // key at the same index.
            return keys.Select((key, index) => Wire.Set(new ShopDialogueControl.ItemButtonData(), "imageSprite", new Sprite { name = "button_" + index }, "textKey", key)).ToArray();
        }

        /// <summary>Builds and registers every prefab, the menus last (Data/MenuButtonData refers to them).</summary>
        public static void Register(SceneList titleList)
        {
            // The order forms a dependency chain. PopUps saves StoryItemNode before
            // StoryUnlockDialogue reads it. Memo saves LanguageConfirmDialogue and the layout
            // prefabs before the dialogues that use them. Menus reads AdRewardDialogue,
            // PurchaseFailedDialogue and every Memo dialogue through Get, so it must run last.
            EngineHost.Build(() =>
            {
                Characters();
                Home();
                PopUps();
                Memo(titleList);
                Menus();
            });
        }

        /// <summary>Character animations: panda poses re-skinned by clothes, dog poses, companions, tap reactions, special.</summary>
        private static void Characters()
        {
            // The character prefabs built here are exactly the names this asset lists. If the
            // asset is missing, prefabData is null and the next line throws.
            var prefabData = Resources.Load<AnimationPrefabData>("Data/AnimationPrefabData");
            // Takes the idle poses of the character at PandaIndex. These, together with the tap
            // and special names, are built with the panda flag and so receive the clothes mesh
            // data.
            var panda = prefabData.charaData[AnimationManager.PandaIndex].charaIdlePrefabData.Select(data => data.prefabName);
            var tap = prefabData.charaTapData.prefabData.Select(data => data.prefabName).Concat(prefabData.specialData.prefabData.Select(data => data.prefabName));
            foreach (var name in panda.Concat(tap))
            {
                // A second child is added only where the name contains Tap, so a special prefab
                // without Tap in its name gets none.
                Character(name, true, name.Contains("Tap"));
            }
            // Builds the idle poses at UmekitiIndex and every friend's idle poses without the
            // panda mesh data and without an extra child.
            foreach (var name in prefabData.charaData[AnimationManager.UmekitiIndex].charaIdlePrefabData.Select(data => data.prefabName)
                .Concat(prefabData.friendData.SelectMany(list => list.charaIdlePrefabData.Select(data => data.prefabName))))
            {
                Character(name, false, false);
            }
        }

        /// <summary>
        /// Each name is read as a seven-character prefix plus a tag. For a name such as
        /// Chara01TapA, the body child is Chara01Body, animationTag is TapA, and the tap variant's
        /// extra child is Chara02TapA. A name shorter than seven characters makes Substring throw.
        /// </summary>
        private static void Character(string name, bool panda, bool withDog)
        {
            var root = Plain(name, typeof(AnimationControl));
            var body = Wire.Make(name.Substring(0, 7) + "Body", root.transform, typeof(SpriteMeshInstance), typeof(Animator));
            // A fixed child two units above the root, wired below as wordBallPoint.
            var point = Wire.Make("wordBallPoint", root.transform);
            point.transform.localPosition = new Vector3(0f, 2f, 0f);
            var control = root.GetComponent<AnimationControl>();
            if (withDog)
            {
                var dog = Wire.Make("Chara02" + name.Substring(7), root.transform, typeof(SpriteMeshInstance), typeof(Animator));
                // The extra child is both the hideObject and the owner of the Animator wired as
                // stopAnimatior.
                Wire.Set(control, "hideObject", dog, "stopAnimatior", dog.GetComponent<Animator>());
            }
            // animators and spriteMeshInstances are collected after every child exists, including
            // inactive ones because of the true argument, so the body and any extra child are both
            // listed. Non-panda prefabs get empty arrays rather than null for spriteMeshData and
            // bodyMeshes.
            Wire.Set(control,
                "animationTag", name.Substring(7),
                "animators", root.GetComponentsInChildren<Animator>(true),
                "spriteMeshInstances", root.GetComponentsInChildren<SpriteMeshInstance>(true),
                "spriteMeshData", panda ? new[] { Resources.Load<CharaSpriteMeshData>("Data/CharaSpriteMeshData") } : new CharaSpriteMeshData[0],
                "bodyMeshes", panda ? new[] { body.GetComponent<SpriteMeshInstance>() } : new SpriteMeshInstance[0],
                "wordBallPoint", point.transform);
            Save(root);
        }

        /// <summary>Hearts, effects, the dream omen and balloon, and the debug list node.</summary>
        private static void Home()
        {
            var wordBall = Plain("WordBall", typeof(SortingGroup), typeof(WordBall));
            // The WordBall component is handed the SortingGroup on its own root.
            Wire.Set(wordBall.GetComponent<WordBall>(), "sortingGroup", wordBall.GetComponent<SortingGroup>());
            Save(wordBall);
            Save(Plain("CleaningEffect", typeof(Animator)));
            Save(Plain("BoostEffect", typeof(Animator)));
            Save(Plain("FantasyOmen", typeof(Animator)));
            // The balloon's TextMeshPro and MeshRenderer start disabled. FantasyBalloon holds both
            // of them and also an Image child as its tap area.
            var balloon = Plain("FantasyBalloon", typeof(FantasyBalloon));
            var balloonText = Wire.Make<TextMeshPro>("balloonTextMesh", balloon.transform);
            balloonText.enabled = false;
            var balloonRenderer = Wire.Make<MeshRenderer>("balloonTextMeshRender", balloon.transform);
            balloonRenderer.enabled = false;
            Wire.Set(balloon.GetComponent<FantasyBalloon>(), "balloonTextMesh", balloonText, "balloonTextMeshRender", balloonRenderer,
                "tapArea", Wire.Make("balloonTapArea", balloon.transform, typeof(Image)));
            Save(balloon);
            // DebugNode is an Image root with the DebugNode component; the Home scene builder
            // wires it as DebugControl's debugButton.
            Save(Plain("DebugNode", typeof(Image), typeof(DebugNode)));
        }

        /// <summary>The pop-ups that Home, the shop and the scene change open.</summary>
        private static void PopUps()
        {
            var loading = Dialogue<LoadingControl>("LoadingDialogue", DialogueManager.AnimationType.Dialogue);
            var loadingBar = Wire.Make<Image>("lodadingBar", loading.transform);
            // The bar starts empty, with fillAmount 0; the child and the field it is wired to
            // share the name lodadingBar.
            loadingBar.fillAmount = 0f;
            Wire.Set(loading, "lodadingBar", loadingBar);
            Save(loading);
            // The normal and rare ad reward dialogues have the same structure and differ only in
            // prefab name, which is how the Home scene builder fetches each of them.
            foreach (var name in new[] { "AdRewardDialogue", "AdRewardRareDialogue" })
            {
                var adReward = Dialogue<AdRewardControl>(name, DialogueManager.AnimationType.Dialogue);
                Label(adReward.transform, "adRewardText", "ad_reward_text");
                Wire.Set(adReward, "watchVideoButton", Expansion(adReward.transform, "watchVideoButton", "button_yes"),
                    "notWatchVideoButton", Expansion(adReward.transform, "notWatchVideoButton", "button_no"));
                Save(adReward);
            }
            var rectangle = Dialogue<RectangleDialogueControl>("RectangleDialogue", DialogueManager.AnimationType.Dialogue);
            Wire.Set(rectangle, "closeButton", Expansion(rectangle.transform, "closeButton", "button_close"));
            Save(rectangle);
            var newFriend = Dialogue<NewFriendMakeFinishDialogueControl>("NewFriendMakeFinishDialogue", DialogueManager.AnimationType.Dialogue);
            Wire.Set(newFriend, "closeButton", Expansion(newFriend.transform, "closeButton", "button_ok"));
            Save(newFriend);

            // StoryItemNode is saved before either story dialogue is built, because both read it
            // back with Get. Its root is sized 900 by 1400.
            var storyNode = Plain("StoryItemNode", typeof(StoryItemNode));
            storyNode.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 1400f);
            // Both image fields and both text fields start disabled, so a fresh node shows none of
            // them until something enables them.
            foreach (var field in new[] { "storyTitleTextImage", "storyTextImage" })
            {
                Wire.Set(storyNode.GetComponent<StoryItemNode>(), field, Disabled(Wire.Make<Image>(field, storyNode.transform)));
            }
            foreach (var field in new[] { "storyTitleText", "storyText" })
            {
                Wire.Set(storyNode.GetComponent<StoryItemNode>(), field, Disabled(Wire.Make<TextMeshProUGUI>(field, storyNode.transform)));
            }
            Save(storyNode);
            var storyUnlock = Dialogue<StoryUnlockDialogueControl>("StoryUnlockDialogue", DialogueManager.AnimationType.Dialogue);
            Wire.Set(storyUnlock, "storyItemNodePrefab", Get("StoryItemNode"), "closeButton", Expansion(storyUnlock.transform, "closeButton", "button_close"));
            Save(storyUnlock);

            // The background dialogue uses AnimationType.None, as the layout editor dialogue does,
            // while the other pop-ups here use AnimationType.Dialogue.
            var layoutBackGround = Dialogue<LayoutBackGroundDialogueControl>("LayoutBackGroundDialogue", DialogueManager.AnimationType.None);
            Save(layoutBackGround);
            var review = Dialogue<ReviewDialogueControl>("ReviewDialogue", DialogueManager.AnimationType.Dialogue);
            Label(review.transform, "reviewText", "review_text");
            Wire.Set(review, "yesButton", Expansion(review.transform, "yesButton", "button_yes"),
                "againButton", Expansion(review.transform, "againButton", "button_no"),
                "noButton", Expansion(review.transform, "noButton", "review_never"));
            Save(review);
            var tutorial = Dialogue<TutorialDialogueControl>("TutorialDialogue", DialogueManager.AnimationType.Dialogue);
            Wire.Set(tutorial, "closeButton", Expansion(tutorial.transform, "closeButton", "button_ok"));
            Save(tutorial);
            var purchaseFailed = Dialogue<PurchaseFailedDialogControl>("PurchaseFailedDialogue", DialogueManager.AnimationType.Dialogue);
            Label(purchaseFailed.transform, "purchaseFailedText", "purchase_failed_text");
            Wire.Set(purchaseFailed, "closeButton", Expansion(purchaseFailed.transform, "closeButton", "button_close"));
            Save(purchaseFailed);
        }

        /// <summary>
        /// Disables the behaviour and returns it, so it can be used inline inside a Wire.Set
        /// argument list.
        /// </summary>
        private static T Disabled<T>(T behaviour) where T : Behaviour
        {
            behaviour.enabled = false;
            return behaviour;
        }

        /// <summary>The memo menu and the dialogues it opens: settings, record, story, layout editor, how-to, language.</summary>
        private static void Memo(SceneList titleList)
        {
            var setting = Dialogue<SettingControl>("SettingDialogue", DialogueManager.AnimationType.Dialogue);
            var rows = new[] { ("BGM", "setting_bgm"), ("SE", "setting_se"), ("Notification", "setting_notification") };
            var buttons = new ExpansionButton[6];
            var texts = new TextMeshProUGUI[6];
            // Each of the three rows owns two consecutive slots in the six-element arrays: On at
            // row*2 and Off at row*2+1. Row 1 (SE) gives seOnButton at index 2 and seOffButton at
            // index 3. Adding a row requires both arrays to hold twice the new row count.
            for (int row = 0; row < rows.Length; row++)
            {
                // Child names come from the lower-cased row id, so Notification becomes
                // notificationLabel, notificationOnButton and so on.
                Label(setting.transform, rows[row].Item1.ToLowerInvariant() + "Label", rows[row].Item2);
                buttons[row * 2] = Wire.Make<ExpansionButton>(rows[row].Item1.ToLowerInvariant() + "OnButton", setting.transform);
                buttons[row * 2 + 1] = Wire.Make<ExpansionButton>(rows[row].Item1.ToLowerInvariant() + "OffButton", setting.transform);
                texts[row * 2] = Wire.Make<TextMeshProUGUI>(rows[row].Item1.ToLowerInvariant() + "OnText", setting.transform);
                texts[row * 2].text = "ON";
                texts[row * 2 + 1] = Wire.Make<TextMeshProUGUI>(rows[row].Item1.ToLowerInvariant() + "OffText", setting.transform);
                texts[row * 2 + 1].text = "OFF";
            }
            // charaIconSprites holds two sprites, on first and off second.
            Wire.Set(setting, "settingButton", buttons, "settingText", texts,
                "charaIconSprites", new[] { new Sprite { name = "chara_icon_on" }, new Sprite { name = "chara_icon_off" } },
                "backButton", Expansion(setting.transform, "backButton", "button_close"));
            Save(setting);

            var record = Dialogue<RecordDialogueControl>("RecordDialogue", DialogueManager.AnimationType.Dialogue);
            // Each record label is named by its own localisation key.
            foreach (var key in new[] { "record_start_date", "record_login_days", "record_tap_count", "record_best", "record_per_tap", "record_per_auto", "record_tap_total", "record_auto_total", "record_total" })
            {
                Label(record.transform, key, key);
            }
            // Both image lists are made with a count of 15. The two share buttons use the same
            // key, button_share.
            Wire.Set(record, "clothesImage", Wire.Many<Image>("clothesImage", record.transform, 15), "diaryImage", Wire.Many<Image>("diaryImage", record.transform, 15),
                "closeButton", Expansion(record.transform, "closeButton", "button_close"),
                "twitterButton", Expansion(record.transform, "twitterButton", "button_share"),
                "instaglamButton", Expansion(record.transform, "instaglamButton", "button_share"));
            Save(record);

            var story = Dialogue<StoryDialogueControl>("StoryDialogue", DialogueManager.AnimationType.Dialogue);
            var storyGroup = Wire.Make<HorizontalLayoutGroup>("moveContent", story.transform);
            // A single HorizontalLayoutGroup object serves as the dialogue's layoutGroup, its
            // moving RectTransform and its targetParent.
            Wire.Set(story, "storyItemNodePrefab", Get("StoryItemNode"), "layoutGroup", storyGroup, "moveContent", storyGroup.GetComponent<RectTransform>(),
                "targetParent", storyGroup.transform, "closeButton", Expansion(story.transform, "closeButton", "button_close"));
            // The scroll child is created without keeping its reference. The next line finds it by
            // the name triggerObject, so renaming it here makes Find return null and the following
            // .gameObject throw.
            Wire.Set(Wire.Make<HorizontalScroll>("triggerObject", story.transform), "content", storyGroup.GetComponent<RectTransform>());
            Wire.Set(story, "triggerObject", story.transform.Find("triggerObject").gameObject);
            Save(story);

            // HowtoItemNode must be saved before HowtoDialogue reads it with Get. Each node has
            // two images and two texts.
            var howtoNode = Plain("HowtoItemNode", typeof(HowtoItemNode));
            howtoNode.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 1400f);
            Wire.Set(howtoNode.GetComponent<HowtoItemNode>(), "howtoImages", Wire.Many<Image>("howtoImage", howtoNode.transform, 2),
                "howtoTexts", Wire.Many<TextMeshProUGUI>("howtoText", howtoNode.transform, 2));
            Save(howtoNode);
            var howto = Dialogue<HowtoDialogueControl>("HowtoDialogue", DialogueManager.AnimationType.Dialogue);
            var howtoGroup = Wire.Make<HorizontalLayoutGroup>("moveContent", howto.transform);
            Wire.Set(howto, "howtoNodePrefab", Get("HowtoItemNode"), "layoutGroup", howtoGroup, "moveContent", howtoGroup.GetComponent<RectTransform>(),
                "targetParent", howtoGroup.transform, "closeButton", Expansion(howto.transform, "closeButton", "button_close"));
            // Same scroll wiring as the story dialogue, but it uses the component that Wire.Set
            // returns instead of finding it by name.
            Wire.Set(howto, "triggerObject", Wire.Set(Wire.Make<HorizontalScroll>("triggerObject", howto.transform), "content", howtoGroup.GetComponent<RectTransform>()).gameObject);
            Save(howto);

            // The confirm dialogue is saved first because the language dialogue stores it through
            // Get.
            var confirm = Dialogue<LanguageConfirmDialogue>("LanguageConfirmDialogue", DialogueManager.AnimationType.Dialogue);
            Label(confirm.transform, "languageConfirmText", "language_confirm_text");
            Wire.Set(confirm, "yesButton", Expansion(confirm.transform, "yesButton", "button_yes"), "noButton", Expansion(confirm.transform, "noButton", "button_no"));
            Save(confirm);
            var language = Dialogue<LanguageDialogueControl>("LanguageDialogue", DialogueManager.AnimationType.Dialogue);
            // Each language button's label is fixed text in that language's own name, set directly
            // rather than through a localisation key.
            Wire.Make<TextMeshProUGUI>("japaneseLabel", Wire.Make<ExpansionButton>("japaneseButton", language.transform).transform).text = "日本語";
            Wire.Make<TextMeshProUGUI>("englishLabel", Wire.Make<ExpansionButton>("englishButton", language.transform).transform).text = "English";
            Wire.Make<TextMeshProUGUI>("koreanLabel", Wire.Make<ExpansionButton>("koreanButton", language.transform).transform).text = "한국어";
            // The three buttons are found back by name under the dialogue root. titleScene
            // receives the SceneList passed into Register.
            Wire.Set(language, "japaneseButton", language.transform.Find("japaneseButton").GetComponent<ExpansionButton>(),
                "englishButton", language.transform.Find("englishButton").GetComponent<ExpansionButton>(),
                "koreanButton", language.transform.Find("koreanButton").GetComponent<ExpansionButton>(),
                "closeButton", Expansion(language.transform, "closeButton", "button_close"),
                "languageConfirmDialogue", Get("LanguageConfirmDialogue"), "titleScene", titleList);
            Save(language);

            // Builds the layout editor; Menus later reads RearrangingDialogue.
            Rearranging();
        }

        /// <summary>The layout editor and its points and nodes.</summary>
        private static void Rearranging()
        {
            // charaSprite, tapPoint and a SortingGroup all hang under transformTarget, which is a
            // child of the root.
            var charaPoint = Plain("CharaPoint", typeof(CharacterPoint));
            var charaTarget = Wire.Make("transformTarget", charaPoint.transform);
            Wire.Set(charaPoint.GetComponent<CharacterPoint>(), "transformTarget", charaTarget.transform,
                "charaSprite", Wire.Make<SpriteRenderer>("charaSprite", charaTarget.transform), "tapPoint", Wire.Make("tapPoint", charaTarget.transform),
                "sortingGroup", charaTarget.AddComponent<SortingGroup>());
            // Reads charaSprite back from the component with Wire.Get, so changeColorSprites is a
            // one-element array holding that same renderer.
            Wire.Set(charaPoint.GetComponent<CharacterPoint>(), "changeColorSprites", new[] { (SpriteRenderer)Wire.Get(charaPoint.GetComponent<CharacterPoint>(), "charaSprite") });
            Save(charaPoint);
            // FriendPoint is a renamed copy of the already saved CharaPoint and carries the same
            // CharacterPoint wiring. It has to come after Save(charaPoint) so that the copy is
            // taken from the filled root.
            var friendPoint = Instantiate(charaPoint, "FriendPoint");
            Save(friendPoint);
            // The layout list nodes share one shape: an Image root, the node component, and an
            // ExpansionButton child named buttonName that is wired as selectButton.
            Save(Node<RearrangingCharaNode>("RearrangingCharaNode", "charaSelectButton"));
            Save(Node<RearrangingFriendNode>("RearrangingFriendNode", "friendSelectButton"));
            var upperLimit = Plain("UpperLimitPopUp", typeof(CanvasGroup));
            Save(upperLimit);
            var roomPoint = Plain("RoomPoint", typeof(RoomPoint));
            var roomOrigin = Wire.Make("roomOrigin", roomPoint.transform);
            Wire.Set(roomPoint.GetComponent<RoomPoint>(), "roomOrigin", roomOrigin.transform, "roomSprite", Wire.Make<SpriteRenderer>("roomSprite", roomOrigin.transform),
                "tapPoint", Wire.Make("tapPoint", roomOrigin.transform));
            Save(roomPoint);
            Save(Plain("RoomPointCover", typeof(SpriteRenderer)));
            Save(Node<RearrangingRoomNode>("RearrangingRoomNode", "roomSelectButton"));
            // The camera roll node reuses RearrangingRoomNode; only its prefab name and button
            // name differ.
            Save(Node<RearrangingRoomNode>("RearrangingCameraRollNode", "cameraRollButton"));
            Save(Plain("RoomLayer"));

            var dialogue = Dialogue<RearrangingDialogueControl>("RearrangingDialogue", DialogueManager.AnimationType.None);
            var supporter = Wire.Make<RearrangingSystemSupporter>("supporter", dialogue.transform);
            // The layout dialogue is assembled from the prefabs saved above, each read back
            // through Get, plus the RearrangingData asset.
            Wire.Set(supporter, "rearrangingData", Resources.Load<RearrangingData>("Data/RearrangingData"));
            var charactersBord = Wire.Make("charactersBord", dialogue.transform);
            var backGroundBord = Wire.Make("backGroundBord", dialogue.transform);
            // The character and friend controls go under charactersBord and the room control goes
            // under backGroundBord. These two transforms are the ones the tab data references.
            var chara = Wire.Make<CharaRearrangingControl>("charaRearrangingControl", charactersBord.transform);
            Wire.Set(chara, "charaPointPrefab", Get("CharaPoint"), "charaNodePrefab", Get("RearrangingCharaNode"), "content", Wire.Make("charaContent", charactersBord.transform).transform);
            var friend = Wire.Make<FriendRearrangingControl>("friendRearrangingControl", charactersBord.transform);
            Wire.Set(friend, "friendPointPrefab", Get("FriendPoint"), "friendNodePrefab", Get("RearrangingFriendNode"), "upperLimitPopUp", Get("UpperLimitPopUp"),
                "content", Wire.Make("friendContent", charactersBord.transform).transform, "upperLimitParent", dialogue.transform);
            var room = Wire.Make<RoomRearrangingControl>("roomRearrangingControl", backGroundBord.transform);
            Wire.Set(room, "roomPointPrefab", Get("RoomPoint"), "roomPointCoverPrefab", Get("RoomPointCover"), "roomNodePrefab", Get("RearrangingRoomNode"),
                "roomCameraNodePrefab", Get("RearrangingCameraRollNode"), "content", Wire.Make("roomContent", backGroundBord.transform).transform,
                "unimgpicker", Wire.Make<Unimgpicker>("unimgpicker", dialogue.transform));
            // The tab data is filled in two steps because its images come from the buttons created
            // inside this initializer.
            var tabs = new RearrangingDialogueControl.RearrangingTabData
            {
                charactersBordButton = Expansion(dialogue.transform, "charactersTabButton", "layout_character"),
                backGroundBordButton = Expansion(dialogue.transform, "backGroundTabButton", "layout_room"),
                charactersBordTransform = charactersBord.transform,
                backGroundBordTransform = backGroundBord.transform,
            };
            // GetComponent returns null when a tab button's object carries no Image, which leaves
            // that tab image unset.
            tabs.charactersTabImage = tabs.charactersBordButton.GetComponent<Image>();
            tabs.backGroundTabImage = tabs.backGroundBordButton.GetComponent<Image>();
            // resetButtonSprites holds two sprites, the character one first and the friend one
            // second.
            Wire.Set(dialogue, "rearrangingTabData", tabs, "roomLayerPrefab", Get("RoomLayer"),
                "resetButtonSprites", new[] { new Sprite { name = "reset_chara" }, new Sprite { name = "reset_friend" } },
                "cancelButton", Expansion(dialogue.transform, "cancelButton", "button_cancel"),
                "okButton", Expansion(dialogue.transform, "okButton", "button_ok"),
                "resetButton", Expansion(dialogue.transform, "resetButton", "layout_reset"));
            Save(dialogue);
        }

        /// <summary>A layout editor list node whose select button is named buttonName (the name tap takes).</summary>
        private static GameObject Node<T>(string name, string buttonName) where T : MonoBehaviour
        {
            // The selectButton field is set by name, so any node type used with this method has to
            // declare that field.
            var node = Plain(name, typeof(Image), typeof(T));
            Wire.Set(node.GetComponent<T>(), "selectButton", Wire.Make<ExpansionButton>(buttonName, node.transform));
            return node;
        }

        /// <summary>
        /// Opens a fresh Wire scene before copying. The copy is renamed because Unity's Instantiate
        /// appends (Clone) to the name, and Save keys the prefab by its name.
        /// </summary>
        private static GameObject Instantiate(GameObject original, string name)
        {
            Wire.BeginScene();
            var copy = UnityEngine.Object.Instantiate(original);
            copy.name = name;
            return copy;
        }

        /// <summary>The four menus of the menu bar and their nodes.</summary>
        private static void Menus()
        {
            // ClothesNode and FriendNode are built from the same layout and both carry the
            // ClothesNode component; only the prefab name differs.
            foreach (var name in new[] { "ClothesNode", "FriendNode" })
            {
                var node = Plain(name, typeof(ClothesNode));
                var off = Wire.Make("clothesDataOff", node.transform);
                var on = Wire.Make("clothesDataOn", node.transform);
                // clothesDataOn starts inactive while clothesDataOff stays active; levelMaxText
                // below also starts disabled.
                on.SetActive(false);
                var levelUp = Wire.Make("levelUpData", node.transform);
                var delivery = Wire.Make("deliveryTimer", node.transform);
                Label(on.transform, "tapLabel", "clothes_tap");
                Label(on.transform, "autoLabel", "clothes_auto");
                Label(delivery.transform, "deliveringLabel", "clothes_delivering");
                var button = Wire.Make<ExpansionButton>("button", levelUp.transform);
                Wire.Set(node.GetComponent<ClothesNode>(),
                    "button", button, "buttonText", Wire.Make<TextMeshProUGUI>("buttonText", button.transform),
                    "tapArea", Wire.Make("tapArea", node.transform, typeof(Image)),
                    "clothesLevelText", Label(node.transform, "clothesLevelText", "clothes_level"),
                    "levelMaxText", Disabled(Label(node.transform, "levelMaxText", "clothes_level_max")),
                    "clothesDataOff", off, "status", Wire.Make<TextMeshProUGUI>("status", off.transform),
                    "notHaveText", Label(off.transform, "notHaveText", "clothes_not_have"),
                    "clothesDataOn", on, "explanationData_1", Wire.Make<TextMeshProUGUI>("explanationData_1", on.transform),
                    "explanationData_2", Wire.Make<TextMeshProUGUI>("explanationData_2", on.transform),
                    "levelUpData", levelUp, "priceIcon", Wire.Make<Image>("priceIcon", levelUp.transform), "priceText", Wire.Make<TextMeshProUGUI>("priceText", levelUp.transform),
                    "deliveryTimer", delivery, "deliveryTimeText", Wire.Make<TextMeshProUGUI>("deliveryTimeText", delivery.transform),
                    "adRewardButton", Expansion(delivery.transform, "adRewardButton", "button_ad_skip"));
                Save(node);
            }
            // Each menu reads its node prefab and AdRewardDialogue through Get, so the node loop
            // above and PopUps must already have run. The four ItemButtonData entries pair two
            // level-up keys with two buy or make keys.
            var clothes = Dialogue<ClothesMenuControl>("ClothesDialogue", DialogueManager.AnimationType.Menu);
            Wire.Set(clothes, "clothesNodePrefab", Get("ClothesNode"), "adRewardDialoguePrefab", Get("AdRewardDialogue"),
                "itemButtonData", ButtonData("button_level_up", "button_level_up", "button_buy", "button_buy"));
            Save(clothes);

            var friend = Dialogue<FriendMenuControl>("FriendDialogue", DialogueManager.AnimationType.Menu);
            Wire.Set(friend, "friendNodePrefab", Get("FriendNode"), "adRewardDialoguePrefab", Get("AdRewardDialogue"),
                "itemButtonData", ButtonData("button_level_up", "button_level_up", "button_make", "button_make"));
            Save(friend);

            // IAPItemNode is saved before ShopDialogue reads it with Get.
            var iapNode = Plain("IAPItemNode", typeof(IAPItemNode));
            var iapButton = Wire.Make<ExpansionButton>("button", iapNode.transform);
            Wire.Set(iapNode.GetComponent<IAPItemNode>(), "button", iapButton, "buttonText", Wire.Make<TextMeshProUGUI>("buttonText", iapButton.transform));
            Save(iapNode);
            var shop = Dialogue<ShopDialogueControl>("ShopDialogue", DialogueManager.AnimationType.Menu);
            // The shop root carries an IAPListener alongside its ShopDialogueControl.
            shop.gameObject.AddComponent<IAPListener>();
            Wire.Set(shop, "itemNodePrefab", Get("IAPItemNode"), "purchaseFailedDialogue", Get("PurchaseFailedDialogue"),
                "tokusyouButton", Expansion(shop.transform, "tokusyouButton", "shop_legal_notice"),
                "itemButtonData", ButtonData("shop_button_buy", "shop_button_purchased", "shop_button_on", "shop_button_off"));
            Save(shop);

            // Every prefab field here is read with Get, so all the Memo dialogues and
            // RearrangingDialogue must already be saved; any that is missing is stored as null.
            var memo = Dialogue<GameMenuControl>("MemoDialogue", DialogueManager.AnimationType.Menu);
            Wire.Set(memo,
                "settingButton", Expansion(memo.transform, "settingButton", "memo_setting"),
                "recordButton", Expansion(memo.transform, "recordButton", "memo_record"),
                "storyButton", Expansion(memo.transform, "storyButton", "memo_story"),
                "layoutButton", Expansion(memo.transform, "layoutButton", "memo_layout"),
                "howtoButton", Expansion(memo.transform, "howtoButton", "memo_howto"),
                "languageButton", Expansion(memo.transform, "languageButton", "memo_language"),
                "settingDialoguePrefab", Get("SettingDialogue"), "recordDialoguePrefab", Get("RecordDialogue"),
                "storyDialoguePrefab", Get("StoryDialogue"), "rearrangingDialoguePrefab", Get("RearrangingDialogue"),
                "howtoDialoguePrefab", Get("HowtoDialogue"), "languageDialoguePrefab", Get("LanguageDialogue"),
                "diaryImages", Wire.Many<Image>("diaryImage", memo.transform, 15),
                "diaryTitleTexts", Wire.Many<TextMeshProUGUI>("diaryTitleText", memo.transform, 15));
            var license = Wire.Make("license", memo.transform);
            Label(license.transform, "licenseTitle", "memo_license");
            // licenseText is wired to a text child of the license object.
            Wire.Set(license.AddComponent<LicenseTextSetter>(), "licenseText", Wire.Make<TextMeshProUGUI>("licenseText", license.transform));
            // The privacy button combines OpenURL, a uGUI Button and OpenURLOnClick on one object;
            // only the Android URL field is set.
            var privacy = Wire.Make<OpenURL>("privacyPolicyButton", memo.transform);
            privacy.URLNameForAndroid = "http://www.maker.example/privacy";
            privacy.gameObject.AddComponent<Button>();
            privacy.gameObject.AddComponent<OpenURLOnClick>();
            Save(memo);
        }
    }
}
