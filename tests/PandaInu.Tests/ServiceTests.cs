/*
 * Checks the services around the game: music crossfades and sounds, local notifications on pause,
 * the analytics queue, the loading scene change, the debug panel, window and test screens, pause
 * and time scale, and screen fitting. Most tests boot to Home with the tutorial marked as seen and
 * wait for the scene loading to end; others switch on a debug build and start one of the scene
 * lists from Boot's picker. Results are read from the singletons, from Unity objects found in the
 * scene, and from the tagged lines the services print to Output, which Printed filters by prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using PandaInu.Player;
using TelvaBex;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace PandaInu.Tests
{
    /// <summary>
    /// The services around the game: music and sounds, local notifications, analytics, the loading
    /// scene change, the debug tools and test screens, pause and time scale, and the small helpers.
    /// </summary>
    public class ServiceTests : GameTest
    {
        private static GameData Game => GameData.Instance;

        private static string Localized(string key)
        {
            // Uses the repository, so the text is in the current language.
            return LocalizeRepository.Instance.GetLocalizeText(key);
        }

        /// <summary>The lines the services printed, of one kind ("[ad]", "[recording]"...).</summary>
        private string[] Printed(string prefix)
        {
            // Splits the output into lines and trims '\r', so Windows line endings don't break the
            // prefix or equality checks; lines keep their printed order.
            return Output.ToString().Split('\n').Select(line => line.TrimEnd('\r')).Where(line => line.StartsWith(prefix)).ToArray();
        }

        /// <summary>Boots with every tutorial step already seen, so no pop-up covers Home, and waits out the title's fade.</summary>
        private void BootHome()
        {
            Boot();
            SkipTutorial();
        }

        private void SkipTutorial()
        {
            Game.ShowedTutorialIndex = 5;
            // Waits for the scene sequencer to finish loading, which covers the title's fade.
            WaitUntil(() => !SceneSequencer.Instance.IsLoading);
        }

        /// <summary>A debug build: Boot shows the scene picker, and its button starts the list named.</summary>
        private void BootDebug(string button)
        {
            // Set before Boot loads, so that Boot shows the picker; "gui" presses the picker
            // button with that label.
            Debug.SetDebugBuild(true);
            SceneManager.LoadScene(Scenes.Boot);
            Driver.Run("gui " + button);
            // The wait ends once a scene list is set and it has finished loading.
            WaitUntil(() => SceneSequencer.Instance != null && SceneSequencer.Instance.CurrenSceneList != null && !SceneSequencer.Instance.IsLoading);
        }

        /// <summary>Changes to the test scene list at index, as the picker's scene change does.</summary>
        private void ChangeToTestScreen(int index)
        {
            SceneSequencer.Instance.StartChangeScene(Scenes.DebugLists[index]);
            WaitUntil(() => !SceneSequencer.Instance.IsLoading);
        }

        [Fact]
        public void MusicCrossfadesIntoBoostAndATapSoundPlaysOnce()
        {
            BootHome();
            var channels = BGMPlayer.Instance.GetComponentsInChildren<AudioSource>();
            // A channel playing at volume 1 means the normal music's fade-in is done.
            WaitUntil(() => channels.Any(channel => channel.isPlaying && channel.volume == 1f));
            // Exactly one channel is playing; the other is the one the boost music will use.
            var normal = channels.Single(channel => channel.isPlaying);
            var next = channels.Single(channel => channel != normal);
            Assert.Equal("normal", normal.clip.name);

            GameRulesData.Instance.BoostStart();
            Driver.Wait(0.5f);
            // Half a second into the boost, the normal music is mid-fade and the other channel has
            // not started.
            Assert.InRange(normal.volume, 0.1f, 0.9f);
            Assert.False(next.isPlaying);
            // After its one-second delay the boost music fades in while the old music still fades out.
            Driver.Wait(0.8f);
            Assert.Equal("boost", next.clip.name);
            Assert.True(normal.isPlaying && next.isPlaying);
            Assert.InRange(normal.volume, 0.01f, 0.99f);
            Assert.InRange(next.volume, 0.01f, 0.99f);
            // Two seconds later the old channel has stopped and the boost music is at full volume.
            Driver.Wait(2f);
            Assert.False(normal.isPlaying);
            Assert.Equal(1f, next.volume);
            Assert.Equal("boost", BGMPlayer.Instance.CurrentClipName);

            Driver.Run("tap charaTapArea");
            Assert.Contains("[sound] cat_tap", Printed("[sound]"));
            // The tap sound plays on PLAY_ID_0 and has finished after 1.2 s.
            Assert.True(SEPlayer.Instance.IsPlaying(SEPlayer.PlayId.PLAY_ID_0));
            Driver.Wait(1.2f);
            Assert.False(SEPlayer.Instance.IsPlaying(SEPlayer.PlayId.PLAY_ID_0));
        }

        [Fact]
        public void PauseSchedulesReadyAndReminderNoticesAndResumeCancelsThem()
        {
            BootHome();
            // Enough production to make both the clothes and the companion.
            Game.CurrentHoldProduction = 1000000000;
            Game.MakeClothes(1);
            Game.MakeFriend(0);
            // The delivery has run for 20 of its 30 minutes and the companion for 10 when the app leaves.
            Game.ClothesDataArray[1].LevelUpStartTime -= 1200;
            Game.FriendDataArray[0].LevelUpStartTime -= 600;

            // Pausing schedules the notices.
            Driver.Run("pause");

            var notices = UniLocalNotification.Scheduled;
            Assert.All(notices, notice => Assert.Equal(Localized("notification_title"), notice.Title));
            // The clothes notice comes first, then the companion notice. The name keys are
            // 1-based, so clothes index 1 uses clothes_data_name_2 and friend index 0 uses
            // friend_data_name_1.
            Assert.Equal(string.Format(Localized("notification_open_clothes"), Localized("clothes_data_name_2")), notices[0].Message);
            Assert.Equal(string.Format(Localized("notification_open_friend"), Localized("friend_data_name_1")), notices[1].Message);
            // The remaining notices are reminders at 3 hours, 1 day and 3 days.
            Assert.Equal(new[] { 3 * 3600, 86400, 3 * 86400 }, notices.Skip(2).Select(notice => notice.DelaySeconds));
            // Each ready notice comes when its wait ends: in the 10 and 20 minutes left.
            Assert.InRange(notices[0].DelaySeconds, 590, 600);
            // Each range's lower bound allows about 10 s to have passed during the test.
            Assert.InRange(notices[1].DelaySeconds, 1190, 1200);

            Driver.Run("resume");
            // Resuming cancels every scheduled notice.
            Assert.Empty(UniLocalNotification.Scheduled);
        }

        [Fact]
        public void AnalyticsQueuedBeforeFirebaseIsReadyAreSentOnceReadyAndOnPause()
        {
            // A fresh app: Firebase not yet ready and nothing queued (the tracker keeps both in statics).
            const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
            // Reflection resets the tracker's private static ready flag.
            typeof(FirebaseAnalyticsTracker).GetField("isInitialized", Static).SetValue(null, false);
            var queue = typeof(FirebaseAnalyticsTracker).GetField("arguments", Static).GetValue(null);
            // The queue's type is not named here, so Clear is called through reflection.
            queue.GetType().GetMethod("Clear").Invoke(queue, null);

            BootHome();
            // Firebase answers its dependency check on a worker thread, so the wait is on the wall clock.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Each pass sleeps 10 ms on the real clock and runs one frame; the test fails if the
            // queued events are still unsent after 5 s.
            while (!Sent("TotalLoginCount", "001"))
            {
                Assert.True(clock.Elapsed.TotalSeconds < 5, "queued events not sent");
                System.Threading.Thread.Sleep(10);
                Driver.Step();
            }
            Assert.True(Sent("ContinuityLoginCount", "001"));
            Assert.True(Sent("LoginCount", "LoginCount"));

            // No frame runs in the background: the pause itself sends the play time it queues.
            Driver.Run("pause");
            // The play-time bucket is matched as its exact text.
            Assert.True(Sent("PlayTime", "1 minutes or less"));
        }

        private static bool Sent(string contentType, string itemId)
        {
            // Matches select_content events by both their content type and their item id.
            return FirebaseAnalytics.LoggedEvents.Any(sent => sent.Name == FirebaseAnalytics.EventSelectContent
                && sent[FirebaseAnalytics.ParameterContentType] == contentType && sent[FirebaseAnalytics.ParameterItemId] == itemId);
        }

        [Fact]
        public void LoadingSceneChangeShowsTextBarAndBannerAndClosesWhenLoaded()
        {
            BootHome();
            var home = Object.FindObjectOfType<HomeControl>();

            // Changes to the title list through the loading screen, which opens as the top pop-up.
            SceneSequencer.Instance.StartChangeSceneToLoading(Scenes.TitleList);

            var loading = Assert.IsType<LoadingControl>(Player.Driver.TopPopUp());
            var bar = loading.transform.Find("lodadingBar").GetComponent<Image>();
            var bars = new List<float>();
            // Records the bar's fill amount every frame until loading ends.
            WaitUntil(() =>
            {
                bars.Add(bar.fillAmount);
                return !SceneSequencer.Instance.IsLoading;
            });
            Assert.Equal(Localized("loading_text_1"), loading.transform.Find("loadingText").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("loadingComplete", loading.transform.Find("charaImage").GetComponent<Image>().sprite.name);
            // During the load, the only ad line is the rectangle banner being shown once.
            Assert.Equal(new[] { "[ad] banner 300x250 Center shown" }, Printed("[ad]"));
            // The bar fills with the load's progress.
            Assert.Contains(bars, fill => fill > 0f && fill < 1f);
            Assert.Equal(1f, bar.fillAmount);

            Driver.Wait(0.5f);
            Assert.Null(Player.Driver.TopPopUp());
            // Unity's == reports a destroyed object as null, so this checks that the loading
            // screen was destroyed.
            Assert.True(loading == null);
            Assert.Equal("[ad] banner 300x250 Center hidden", Printed("[ad]").Last());
            // The old HomeControl was destroyed, and the reloaded list brought up a new one.
            Assert.True(home == null);
            Assert.NotNull(Object.FindObjectOfType<HomeControl>());
        }

        /// <summary>A debug build's Home with the tutorial seen.</summary>
        private void BootDebugHome()
        {
            Debug.SetDebugBuild(true);
            SceneManager.LoadScene(Scenes.Boot);
            Driver.Run("gui ゲーム開始");
            // The wait ends when the score text appears, which marks Home as up.
            WaitUntil(() => Player.Driver.Find("scoreText") != null);
            SkipTutorial();
        }

        /// <summary>Taps the debug list button labelled text.</summary>
        private void TapCheat(string text)
        {
            // Collects every reachable, tappable debug button in order, not just the utility list,
            // which is how ClothesIdx02 is found.
            var buttons = Player.Driver.Reachable().Where(gameObject => gameObject.name == "debugButton" && Player.Driver.Tappable(gameObject)).ToList();
            int index = buttons.FindIndex(button => button.transform.parent.GetComponent<DebugNode>().DebugText.text == text);
            Assert.True(index >= 0, "no debug button " + text);
            // Taps by the 1-based bracket index that the driver expects.
            Driver.Run("tap debugButton[" + (index + 1) + "]");
        }

        [Fact]
        public void DebugPanelShowsStatsAndPlayTimeAndItsCheatsChangeTheGame()
        {
            BootDebugHome();
            var panel = Object.FindObjectOfType<DebugControl>().transform;
            Driver.Run("tap debugTextButton");
            Driver.Run("tap debugPlayTimeTextButton");
            Assert.Contains("clothesInfo: Idx=00, No=cat00, Lv: 001", panel.Find("debugTextObject/debugText").GetComponent<TextMeshProUGUI>().text);
            // Play time just after boot starts with "00:00:0".
            Assert.StartsWith("elapsedTime = 00:00:0", panel.Find("debugPlayTimeTextObject/debugPlayTimeText").GetComponent<TextMeshProUGUI>().text);
            Driver.Run("tap debugTextButton");
            // A second tap on debugTextButton hides the info text again.
            Assert.DoesNotContain("clothesInfo", Player.Driver.Look());

            // The plus button only appears once the scroll panel is opened.
            Assert.Null(Player.Driver.Find("plusButton"));
            Driver.Run("tap debugScrollButton");
            var cheats = panel.Find("debugScrollObject/utilityDebugContent").GetComponentsInChildren<DebugNode>().Select(node => node.DebugText.text);
            // The utility cheats appear in exactly this order.
            Assert.Equal(new[] { "自動プレイ", "自動タップ", "Boost", "生産量+", "Reset", "Max1", "Max2", "広告", "服配達時間を1にする", "ともだち作成時間を1にする", "妄想開始", "ShowArea", "Addon1", "Addon2" }, cheats);

            var outlines = Object.FindObjectsOfType<LineRenderer>();
            // Two area outlines exist, and both stay off until ShowArea is tapped.
            Assert.Equal(2, outlines.Length);
            Assert.All(outlines, outline => Assert.False(outline.enabled));
            TapCheat("ShowArea");
            Assert.All(outlines, outline => Assert.True(outline.enabled));
            TapCheat("Boost");
            Assert.True(GameRulesData.Instance.IsActiveBoost.Value);
            TapCheat("ClothesIdx02");
            Assert.True(Game.ClothesDataArray[1].Have.Value);

            // Level plus and minus change the worn clothes, wrapping below level 1 to the top level.
            Driver.Run("tap plusButton");
            // Level 1 plus one gives 2; two minus taps then go 2 → 1 → clothesLevelMax.
            Assert.Equal(2, Game.ClothesDataArray[0].Level.Value);
            Driver.Run("tap minusButton");
            Driver.Run("tap minusButton");
            Assert.Equal(Game.Storage.clothesLevelMax, Game.ClothesDataArray[0].Level.Value);
        }

        [Fact]
        public void DebugWindowShowsTheTimeScaleAndTheFrameRateIsMeasured()
        {
            BootDebugHome();
            // GUITexts lists the labels drawn this frame; only the Debug toggle shows at first.
            Assert.Equal(new[] { "Debug" }, EngineHost.GUITexts);

            // Pressing Debug opens the window, and pressing it again at the end closes it.
            Driver.Run("gui Debug");
            Assert.Equal(new[] { "Debug", "GameTimeScale", "TimeScale: 1.0" }, EngineHost.GUITexts);
            PauseManager.Instance.Pause();
            Driver.Step();
            // Two frames run so the window redraws with the paused time scale.
            Driver.Step();
            Assert.Equal("TimeScale: 0.0", EngineHost.GUITexts.Last());
            // The measured frame rate reads exactly 30.
            Assert.Equal(30, Object.FindObjectOfType<CalculateFPS>().Current);

            Driver.Run("gui Debug");
            Assert.Equal(new[] { "Debug" }, EngineHost.GUITexts);
        }

        [Fact]
        public void AdAndRecordingScreensDriveAdsMusicRecordingAndSharing()
        {
            BootDebug("TestAdmob");
            foreach (var button in new[] { "showBannerButton", "hideBannerButton", "interstitialButton", "videoRewardButton", "showRectangleButton", "hideRectangleButton" })
            {
                Driver.Run("tap " + button);
            }
            // Each button's lines appear in tap order; the reward video prints open, reward and
            // close lines.
            Assert.Equal(new[]
            {
                "[ad] banner 320x50 Bottom shown", "[ad] banner 320x50 Bottom hidden", "[ad] interstitial opened", "[ad] interstitial closed",
                "[ad] reward video opened", "[ad] reward video rewarded 1 Reward", "[ad] reward video closed",
                "[ad] banner 300x250 Center shown", "[ad] banner 300x250 Center hidden",
            }, Printed("[ad]"));
            Assert.False(GoogleAdsUtility.Instance.IsShowingRewardVideo);

            // List 1 is the music and recording screen.
            ChangeToTestScreen(1);
            Driver.Run("tap playBGMButton");
            Assert.Equal("normal", BGMPlayer.Instance.CurrentClipName);
            Assert.True(BGMPlayer.Instance.IsPlaying());
            foreach (var button in new[] { "recordButton", "stopRecordButton", "shareButton" })
            {
                Driver.Run("tap " + button);
            }
            Assert.Equal(new[] { "[recording] started", "[recording] stopped", "[recording] sharing screen shown" }, Printed("[recording]"));

            // RunSocialWorker: a screenshot in the app's folder, handed to the share chooser.
            Driver.Run("tap socialWorkerButton");
            var share = Assert.Single(Printed("[share]"));
            Assert.StartsWith("[share] chooser: #ポプテピピック http://www.studio-games.example/game image=" + Application.persistentDataPath, share);
            // The path after "image=" (six characters) must exist as a file.
            Assert.True(File.Exists(share.Substring(share.IndexOf("image=") + 6)));

            Driver.Run("tap stopBGMButton");
            // Played again and stopped while it waits out its fade-in delay: it never starts.
            Driver.Run("tap playBGMButton");
            Driver.Run("tap stopBGMButton");
            // The wait lasts well past the fade-in delay, so a late start would have shown.
            Driver.Wait(2f);
            Assert.False(BGMPlayer.Instance.IsPlaying());
        }

        [Fact]
        public void SaveScreenLoadsTheSampleListCountsLoginsSavesAndPlaysALoopSound()
        {
            BootDebug("TestEvleraScene");
            var screen = Object.FindObjectOfType<TestEvleraScene>();
            // Save data the screen's save manager loaded; the test later changes its login date
            // directly.
            var save = screen.GetSaveLoadManager().GetSaveData;
            Assert.Equal("Sample 1\nSample 2\nSample 3\n", screen.transform.Find("text").GetComponent<Text>().text);
            // The first login gives 1 total and 1 in a row.
            Assert.Equal((1, 1), (save.totalLocalLoginCount, save.continuityLocalLoginCount));
            Assert.EndsWith("TotalLogin 1\nContinuityLogin 1", screen.transform.Find("elapsedTimeText").GetComponent<Text>().text);
            // The save is written to PlayerPrefs as a non-empty string.
            Assert.NotEmpty(PlayerPrefs.GetString("PASDE"));

            // LocalLoginCheck: the next day continues the run of logins, a gap of days starts it again.
            save.prevLoginDateTime = DateTime.Now.AddDays(-1).Ticks;
            ChangeToTestScreen(2);
            // Setting the last login to yesterday gives 2 total and 2 in a row.
            Assert.Equal((2, 2), (save.totalLocalLoginCount, save.continuityLocalLoginCount));
            save.prevLoginDateTime = DateTime.Now.AddDays(-3).Ticks;
            ChangeToTestScreen(2);
            // A gap of three days raises the total to 3 but resets the run to 1.
            Assert.Equal((3, 1), (save.totalLocalLoginCount, save.continuityLocalLoginCount));

            // The test watches this SE channel, which carries the loop sound.
            var loop = SEPlayer.Instance.GetComponentsInChildren<AudioSource>()[10];
            Driver.Run("tap playLoopSEButton");
            // After 2.5 s the loop has faded in to full volume.
            Driver.Wait(2.5f);
            Assert.True(SEPlayer.Instance.IsLoopPlaying(0));
            Assert.Equal(("flashing", 1f), (loop.clip.name, loop.volume));
            Driver.Run("tap stopLoopSEButton");
            Driver.Wait(0.5f);
            // Stopping fades the loop out: half a second later it is mid-fade, and within 2 s it
            // has stopped.
            Assert.InRange(loop.volume, 0.1f, 0.9f);
            Driver.Wait(1.5f);
            Assert.False(SEPlayer.Instance.IsLoopPlaying(0));

            Driver.Run("tap reviewButton");
            Assert.Equal(new[] { "[review] store review requested" }, Printed("[review]"));
        }

        [Fact]
        public void PauseHoldsTimeScaleAtZeroUntilTheLastUnpauseAndSpeedsTakeTheSlowest()
        {
            BootDebug("TestEvleraScene");
            Driver.Run("tap highSpeedButton");
            // highSpeedButton sets the time scale to 1.5.
            Assert.Equal(1.5f, Time.timeScale);
            Driver.Run("tap pauseButton");
            Driver.Run("tap pauseButton");
            Assert.Equal(0f, Time.timeScale);
            float pausedAt = Time.time;
            Driver.Wait(1f);
            // At time scale 0, Time.time does not advance during the wait.
            Assert.Equal(pausedAt, Time.time);

            Driver.Run("tap unPauseButton");
            // Two pauses need two unpauses; after one, the scale is still 0.
            Assert.Equal(0f, Time.timeScale);
            Driver.Run("tap unPauseButton");
            // The last unpause restores the requested speed of 1.5.
            Assert.Equal(1.5f, Time.timeScale);
            Driver.Run("tap lowSpeedButton");
            // With both speeds requested, the slower, 0.7, wins.
            Assert.Equal(0.7f, Time.timeScale);
            Driver.Run("tap lowSpeedButton");
            Driver.Run("tap highSpeedButton");
            // A second low tap and a high tap leave the scale at 1.0.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void HelpersFitATallScreenSetTheFrameRateAndOpenThePrivacyPage()
        {
            // A 1080×2340 screen is taller than 16:9.
            Screen.SetResolution(1080, 2340, true);
            BootHome();

            // CameraScaleControl keeps the 720x1280 design width in view on a screen taller than 16:9.
            Assert.Equal(5f * (2340f / 1080f) / (1280f / 720f), Camera.main.orthographicSize, 3);
            Assert.Equal(60, Application.targetFrameRate);
            // Once the frame rate is set to 60, no SetTargetFrameRate component is left in the
            // scene.
            Assert.Null(Object.FindObjectOfType<SetTargetFrameRate>());

            Driver.Run("tap memoButton");
            Driver.Run("tap privacyPolicyButton");
            // The privacy button prints exactly one URL line.
            Assert.Equal(new[] { "[url] http://www.maker.example/privacy" }, Printed("[url]"));
        }
    }
}
