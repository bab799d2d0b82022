/*
 * Drives the friend and memo menus, and the dialogues the memo menu opens, through taps on the
 * menu bar. The constructor subscribes to Debug.Logged and collects every error and exception
 * message. Dispose unsubscribes, runs the base teardown and then asserts that the list is empty,
 * so a logged error fails a test even when all of its assertions passed. Small helpers boot to
 * Home, open the memo menu, open a dialogue and check its type, tap with a named failure, read TMP
 * text, and look up localised text directly from the table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelvaBex;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BigInteger = System.Numerics.BigInteger;
using Driver = PandaInu.Player.Driver;

namespace PandaInu.Tests
{
    /// <summary>
    /// The friend and memo menus and the dialogues the memo menu opens, driven from the menu bar as a player taps.
    /// Every test also fails on an error or exception the game logs.
    /// </summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Filled by OnLogged during the test and checked in Dispose.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        public MenuTests()
        {
            // xUnit creates a new class instance for each test, so each test subscribes once and
            // has its own error list.
            Debug.Logged += OnLogged;
        }

        public override void Dispose()
        {
            // The handler is removed first, so it is already gone when the assertion below throws.
            Debug.Logged -= OnLogged;
            base.Dispose();
            Assert.Empty(errors);
        }

        private void OnLogged(string message, LogType type)
        {
            // Only errors and exceptions are recorded; warnings and plain logs pass.
            if (type == LogType.Error || type == LogType.Exception)
            {
                errors.Add(message);
            }
        }

        [Fact]
        public void CompanionIsMadeOnceFinishedByTheAdSkipAndLevelledUpAtTheTablePrice()
        {
            Home();
            var gameData = GameData.Instance;
            var friend = gameData.FriendDataArray[0];
            gameData.CurrentHoldProduction = 20000;
            Tap("friendButton");
            // The menu builds its nodes over several frames, so the test waits for creation to
            // finish before tapping.
            WaitUntil(() => !DialogueManager.Instance.GetMenuDialogue(DialogueManager.MenuType.FriendMenu).GetComponent<FriendMenuControl>().IsNodeCreate);
            Driver.Wait(0.5f);

            Tap("button");
            Driver.Wait(1f);
            // Making the companion costs 5000: the production drops from 20000 to 15000.
            Assert.Equal(15000, gameData.CurrentHoldProduction);
            Assert.True(gameData.IsMakeFriend(0));
            // The make button disappears while the companion is being made.
            Assert.Null(Driver.Find("button"));
            Assert.StartsWith("180", Text("deliveryTimeText[1]"));

            // Watching the reward video finishes the making at once, and the unchanged production
            // shows the skip is free.
            Tap("adRewardButton");
            Tap("watchVideoButton");
            WaitUntil(() => friend.Have.Value);
            Assert.Equal(1, friend.Level.Value);
            Assert.False(gameData.IsMakeFriend(0));
            Assert.Equal(15000, gameData.CurrentHoldProduction);

            Tap("homeButton");
            WaitUntil(() => Driver.TopPopUp()?.GetComponent<NewFriendMakeFinishDialogueControl>() != null);
            // Every queued pop-up is closed before the friend menu is opened again.
            while (Driver.TopPopUp() != null)
            {
                Tap("closeButton");
                Driver.Wait(1f);
            }
            Tap("friendButton");
            Driver.Wait(1f);
            var storage = gameData.Storage;
            // The price is A × C / growthCurveDigit + B, using BigInteger division, which
            // truncates. For example, A = 100, C = 150, a digit of 100 and B = 10 give 160.
            var price = BigInteger.Parse(storage.friendLevelUpWordBallTableDataA.tableData[0]) * BigInteger.Parse(storage.friendLevelUpWordBallTableDataC.tableData[0])
                / storage.growthCurveDigit + BigInteger.Parse(storage.friendLevelUpWordBallTableDataB.tableData[0]);
            // priceText[1] belongs to the first row, the companion just made.
            Assert.Equal(TelvaBex.PandaInu.Utility.ToUnitValueString(price), Text("priceText[1]"));
            Tap("button[1]");
            Assert.Equal(2, friend.Level.Value);
            // The level-up subtracts exactly the table price.
            Assert.Equal(15000 - price, gameData.CurrentHoldProduction);
        }

        [Fact]
        public void MemoButtonsOpenTheirDialoguesOnTopAndTheLayoutEditorEditsTheHomeRoom()
        {
            OpenMemo();
            var room = UnityEngine.Object.FindObjectOfType<RoomControl>();
            foreach (var (button, type, close) in new[]
            {
                ("settingButton", typeof(SettingControl), "backButton"),
                ("recordButton", typeof(RecordDialogueControl), "closeButton"),
                ("storyButton", typeof(StoryDialogueControl), "closeButton"),
                ("howtoButton", typeof(HowtoDialogueControl), "closeButton"),
                ("languageButton", typeof(LanguageDialogueControl), "closeButton"),
                ("layoutButton", typeof(RearrangingDialogueControl), "okButton"),
            })
            {
                Tap(button);
                // Each memo button opens exactly one pop-up, of the listed type.
                Assert.Equal(1, DialogueManager.Instance.GetPopUpDialogueCount());
                Assert.NotNull(Driver.TopPopUp().GetComponent(type));
                if (type == typeof(RearrangingDialogueControl))
                {
                    // The layout editor adds a RoomLayer clone as the last child of
                    // RearrangParent.
                    Assert.Equal("RoomLayer(Clone)", room.RearrangParent.GetChild(room.RearrangParent.childCount - 1).name);
                }
                Tap(close);
                Driver.Wait(1f);
                // After the close button and a one-second wait, no pop-up is left.
                Assert.Equal(0, DialogueManager.Instance.GetPopUpDialogueCount());
            }
        }

        [Fact]
        public void DiaryStatusFollowsTheOpenedStories()
        {
            OpenMemo();
            Assert.Equal(Localized("secret_displayName"), Text("diaryTitleText2"));
            // Before any story is opened, slot 2 shows the secret name and its image is disabled.
            Assert.False(Driver.Find("diaryImage2").GetComponent<Image>().enabled);

            GameData.Instance.OpenStory(1);
            // Going home and reopening the memo menu makes it rebuild with the newly opened story.
            Tap("homeButton");
            Driver.Wait(1f);
            Tap("memoButton");
            Driver.Wait(1f);

            Assert.Equal(Localized("friend_data_name_2"), Text("diaryTitleText2"));
            Assert.True(Driver.Find("diaryImage2").GetComponent<Image>().enabled);
            // Slot 2 corresponds to story index 1, so its sprite comes from list[1].
            Assert.Equal(Resources.Load<DiaryDataList>("Data/DiaryDataList").list[1].story.name, Driver.Find("diaryImage2").GetComponent<Image>().sprite.name);
            // Slot 1 stays secret because story 0 was never opened.
            Assert.Equal(Localized("secret_displayName"), Text("diaryTitleText1"));
        }

        [Fact]
        public void SettingsTurnMusicSoundsAndNotificationsOffAtOnce()
        {
            OpenMemo();
            Open<SettingControl>("settingButton");
            var music = BGMPlayer.Instance.GetComponentsInChildren<AudioSource>();
            Assert.Contains(music, source => source.volume > 0f);

            Tap("bgmOnButton");
            Tap("seOnButton");
            // As the assertions show, tapping bgmOnButton and seOnButton sets every music and
            // sound source to volume 0.
            Assert.All(music, source => Assert.Equal(0f, source.volume));
            Assert.All(SEPlayer.Instance.GetComponentsInChildren<AudioSource>(), source => Assert.Equal(0f, source.volume));
            Tap("bgmOffButton");
            // Tapping bgmOffButton brings at least one music source back above 0.
            Assert.Contains(music, source => source.volume > 0f);

            Tap("notificationOnButton");
            // With notifications set by that tap, pausing schedules nothing.
            base.Driver.Run("pause");
            Assert.Empty(UniLocalNotification.Scheduled);
        }

        [Fact]
        public void RecordShowsTheStartDateLoginsTapsAndTotals()
        {
            Home();
            for (int tap = 0; tap < 3; tap++)
            {
                Tap("charaTapArea");
            }
            OpenMemo(false);
            Open<RecordDialogueControl>("recordButton");

            var record = GameData.Instance.RecordData;
            // The start date is written in the ja-JP short date format.
            Assert.Equal(DateTime.Now.ToString("d", CultureInfo.CreateSpecificCulture("ja-JP")), Text("dateText"));
            // One login and three tapped strokes give "1" and "3".
            Assert.Equal("1", Text("textValue2"));
            Assert.Equal("3", Text("textValue5"));
            Assert.Equal(TelvaBex.PandaInu.Utility.ToCommaValueStr(record.TotalProduction), Text("textValue11"));
        }

        [Fact]
        public void StoryViewerPagesByButtonsAndSwipes()
        {
            OpenMemo();
            GameData.Instance.OpenStory(0);
            GameData.Instance.OpenStory(2);
            Open<StoryDialogueControl>("storyButton");
            // Only stories 0 and 2 are opened, so the viewer has two pages.
            Assert.Equal("2", Text("pageMaxText"));
            Assert.Equal("1", Text("pageCurrentText"));
            // The first page has no left button.
            Assert.Null(Driver.Find("leftButton"));
            SwipeRightStaysOnTheFirstPage();

            Tap("rightButton");
            Driver.Wait(1f);
            Assert.Equal("2", Text("pageCurrentText"));
            Assert.Null(Driver.Find("rightButton"));

            // A 400 px drag to the right on page 2 goes back to page 1.
            base.Driver.Press(300f, 800f, "triggerObject");
            base.Driver.Move(700f, 800f);
            base.Driver.Release();
            Driver.Wait(1f);
            Assert.Equal("1", Text("pageCurrentText"));
            // After the swipe, the content snaps back to x = 0 within a tolerance of 1.
            Assert.Equal(0f, Driver.Find("moveContent").GetComponent<RectTransform>().anchoredPosition.x, 1);
        }

        [Fact]
        public void LanguageChoiceIsSavedAndTheTitleReloadsInIt()
        {
            OpenMemo();
            Open<LanguageDialogueControl>("languageButton");
            Tap("englishButton");
            // Picking a language first asks for confirmation in its own pop-up.
            Assert.NotNull(Driver.TopPopUp().GetComponent<LanguageConfirmDialogue>());
            Tap("yesButton");
            // The title reloads in English; the wait ends when the home label shows the English
            // text.
            WaitUntil(() => Driver.Find("homeButtonLabel") != null && Text("homeButtonLabel") == Localized("menu_home", SystemLanguage.English));

            Assert.Equal(SystemLanguage.English, LocalizeRepository.Instance.LanguageType);
            Assert.Equal("English", GameData.Instance.GetSaveData().languageType);
            // After the reload, the selected menu is Home.
            Assert.Equal(DialogueManager.MenuType.Home, DialogueManager.Instance.SelectMenu);
        }

        /// <summary>A drag right past the threshold on the first page: the page stays.</summary>
        private void SwipeRightStaysOnTheFirstPage()
        {
            // The drag is 400 px to the right, the same drag that turns page 2 back to page 1.
            base.Driver.Press(300f, 800f, "triggerObject");
            base.Driver.Move(700f, 800f);
            base.Driver.Release();
            Driver.Wait(1f);
            Assert.Equal("1", Text("pageCurrentText"));
        }

        [Fact]
        public void HowtoPagesByButtonsAndSwipes()
        {
            OpenMemo();
            Open<HowtoDialogueControl>("howtoButton");
            // The page count equals the number of how-to sprites.
            Assert.Equal(Resources.Load<HowtoSpriteData>("Data/HowtoSpriteData").howtoSprites.Length.ToString(), Text("pageMaxText"));
            Assert.Equal(Localized("howto_msg_1_1"), Text("howtoText1[1]"));
            SwipeRightStaysOnTheFirstPage();

            Tap("rightButton");
            Driver.Wait(1f);
            Assert.Equal("2", Text("pageCurrentText"));
            // The left button turns page 2 back to page 1.
            Tap("leftButton");
            Driver.Wait(1f);
            Assert.Equal("1", Text("pageCurrentText"));
        }

        [Fact]
        public void MemoMenuShowsTheLicenceText()
        {
            OpenMemo();
            // The shown text must equal the License text asset word for word.
            Assert.Equal(Resources.Load<TextAsset>("License").text, Text("licenseText"));
        }

        /// <summary>Boots to Home with the tutorial steps seen, so no tutorial pop-up covers the menu bar.</summary>
        private void Home()
        {
            Boot();
            // Unlike HomeTests, this does not wait; the next tap runs right after.
            GameData.Instance.ShowedTutorialIndex = 5;
        }

        /// <summary>Opens the memo menu from the menu bar (booting first unless booted).</summary>
        private void OpenMemo(bool boot = true)
        {
            if (boot)
            {
                Home();
            }
            Tap("memoButton");
            Driver.Wait(1f);
            // The memo button opens the GameMenu dialogue.
            Assert.NotNull(DialogueManager.Instance.GetMenuDialogue(DialogueManager.MenuType.GameMenu));
        }

        private void Open<T>(string button) where T : DialogueBase
        {
            Tap(button);
            Driver.Wait(1f);
            // The opened pop-up must carry the component T, which must derive from DialogueBase.
            Assert.NotNull(Driver.TopPopUp().GetComponent<T>());
        }

        private void Tap(string name)
        {
            // base.Driver.Tap reports whether it found something to tap, and the failure message
            // names the missing object.
            Assert.True(base.Driver.Tap(name), "no " + name);
        }

        private static string Text(string name)
        {
            return Driver.Find(name).GetComponent<TMP_Text>().text;
        }

        private static string Localized(string key, SystemLanguage language = SystemLanguage.Japanese)
        {
            // Reads the table from Resources rather than the repository, so the expected text does
            // not depend on the current language. First throws when the key is missing, and any
            // language other than English gives the Japanese entry.
            var data = Resources.Load<LocalizeTextExcelDataList>("Data/LocalizeTextExcelDataList").list.First(entry => entry.searchName == key);
            return language == SystemLanguage.English ? data.en : data.ja;
        }
    }
}
