/*
 * Drives the Home scene through the test player's commands (tap, press, move, pinch, twist) and
 * polls frames until game state, the shown animations, found objects or the printed service output
 * match. Each test boots the game and then marks every tutorial step as seen, except the pop-up
 * queue test, which needs the tutorial to appear. Timers that run on the wall clock are ended by
 * setting their TargetTime to zero instead of waiting them out. The tests share the GameData and
 * GameRulesData singletons and read the Output text, where services print tagged lines such as
 * "[sound]", "[share]" and "[url]".
 */
using System;
using System.IO;
using System.Linq;
using Anima2D;
using Firebase.Analytics;
using TelvaBex;
using TelvaBex.PandaInu;
using UnityEngine;
using Xunit;
using FantasyState = TelvaBex.PandaInu.FantasyStateControl.FantasyState;
using ProductionType = TelvaBex.PandaInu.GameDataStorage.ProductionType;

namespace PandaInu.Tests
{
    /// <summary>The Home scene's own jobs: animation, dream, boost, layout editor, pop-up queue and share.</summary>
    public class HomeTests : GameTest
    {
        /// <summary>
        /// Each access reads GameData.Instance again, so it always follows the instance made by the
        /// current boot.
        /// </summary>
        private static GameData Game => GameData.Instance;

        /// <summary>Boots with every tutorial step already seen, so no pop-up covers Home.</summary>
        private void BootHome()
        {
            Boot();
            // Set after Boot so it applies to the game data that boot created; the 0.2 s wait then
            // gives Home frames to run with it before the test acts.
            Game.ShowedTutorialIndex = 5;
            Driver.Wait(0.2f);
        }

        /// <summary>The character animations now shown (active), by prefab name.</summary>
        private static string[] Shown()
        {
            // FindObjectsOfType returns only active objects, so a hidden pose drops out of the
            // list; Plain reduces each object name to the compared form, such as "Chara01Idle01".
            return UnityEngine.Object.FindObjectsOfType<AnimationControl>().Select(control => Player.Driver.Plain(control.name)).ToArray();
        }

        /// <summary>
        /// Tests treat a null result as "not on screen", for example FantasyOmen once the omen has
        /// ended.
        /// </summary>
        private static GameObject Find(string name)
        {
            return Player.Driver.Find(name);
        }

        [Fact]
        public void PosesSwitchOnTimersReactToTapsAndWearTheChosenClothes()
        {
            BootHome();
            Assert.Contains("Chara01Idle01", Shown());
            // A pose shown again while it still fades out stays shown.
            var idle = UnityEngine.Object.FindObjectsOfType<AnimationControl>().Single(control => Player.Driver.Plain(control.name) == "Chara01Idle01");
            // The hide starts and the show comes 0.1 s later, so the pose is still mid-fade when
            // it is shown again.
            idle.Hide(AnimationManager.CharaAnimationSpeed);
            Driver.Wait(0.1f);
            idle.Show(AnimationManager.CharaAnimationSpeed);
            Driver.Wait(0.5f);
            Assert.Contains("Chara01Idle01", Shown());
            // A false IsFadeAnimation shows that the interrupted hide did not leave a fade
            // running.
            Assert.False(idle.IsFadeAnimation);
            // SwitchingRation is an entry's weight in the random pose draw; setting it to zero
            // takes that pose out of the draw.
            var panda = Game.CharaAnimationDataArray[AnimationManager.PandaIndex].AnimationData;
            var dog = Game.CharaAnimationDataArray[AnimationManager.UmekitiIndex].AnimationData;
            // Idle01 out of the draw: the next switch (6 to 12 s) shows another pose. The dog keeps to Idle01 for now.
            panda[0].SwitchingRation = 0;
            // The special animation is the dog array's last entry; its weight is saved here so it
            // can be restored after the tap check.
            var special = dog[dog.Length - 1];
            int specialRatio = special.SwitchingRation;
            special.SwitchingRation = 0;
            // With dog[1] and the special at zero, dog[0] is the only drawable dog entry.
            dog[1].SwitchingRation = 0;
            WaitUntil(() => !Shown().Contains("Chara01Idle01"));
            // Single also checks that exactly one shown animation starts with "Chara01".
            string pose = Shown().Single(name => name.StartsWith("Chara01"));

            // A tap hides both idle poses behind the stroke reaction for a second.
            Driver.Run("tap charaTapArea");
            Driver.Wait(0.3f);
            // Comparing against a one-element array proves that every other animation is hidden
            // while the stroke plays.
            Assert.Equal(new[] { "Chara01TapStroke" }, Shown());
            // The wait only ends when the pose from before the tap returns, so the tap reaction
            // brings back the earlier pose instead of drawing a new one.
            WaitUntil(() => Shown().Contains(pose) && !Shown().Contains("Chara01TapStroke"));

            // With its idle poses out of the draw, the dog's next switch starts the special animation, which ends after 5 s.
            dog[0].SwitchingRation = 0;
            // Both idle weights are now zero, so the restored special is the only dog entry left
            // in the draw.
            special.SwitchingRation = specialRatio;
            WaitUntil(() => Shown().Contains("Chara01Special01"));
            Driver.Wait(0.3f);
            Assert.Equal(new[] { "Chara01Special01" }, Shown());
            WaitUntil(() => !Shown().Contains("Chara01Special01"));

            // Equipping the second clothes re-skins every panda animation made so far.
            Game.SetClothesLevel(1, 1);
            Driver.Run("tap clothesButton");
            Driver.Run("tap tapArea[2]");
            Assert.Equal(1, Game.CurrentClothesArrayIndex.Value);
            // Passing true includes inactive children, so hidden poses are checked along with the
            // shown one; at least four bodies means several animations already exist.
            var bodies = Find("CharaParent").GetComponentsInChildren<SpriteMeshInstance>(true).Where(mesh => mesh.name == "Chara01Body").ToArray();
            Assert.True(bodies.Length >= 4);
            Assert.All(bodies, body => Assert.EndsWith("PandaBody02", body.spriteMesh.name));
        }

        [Fact]
        public void DreamBalloonGivesDreamHeartsWhenTappedAndEndsUntappedWhenItsTimeRunsOut()
        {
            BootHome();
            var fantasy = UnityEngine.Object.FindObjectOfType<FantasyStateControl>();
            var rules = GameRulesData.Instance;
            // The test first waits for WaitAppear so that the timer target it sets next belongs to
            // a dream that is still waiting.
            WaitUntil(() => fantasy.GetDreamState() == FantasyState.WaitAppear);

            // The dream's wall-clock timers are run out through their targets.
            rules.DreamAppearTimer.TargetTime = 0;
            WaitUntil(() => fantasy.GetDreamState() == FantasyState.Omen);
            Assert.NotNull(Find("FantasyOmen"));
            Assert.Contains("[sound] flashing", Output.ToString());
            // The speech animation number is FantasyRank + 1; for example, rank 0 expects
            // "Chara01Speech01".
            WaitUntil(() => Shown().Contains("Chara01Speech0" + (rules.FantasyRank + 1)));

            rules.DreamOmenTimer.TargetTime = 0;
            WaitUntil(() => fantasy.GetDreamState() == FantasyState.WaitTap);
            Assert.Null(Find("FantasyOmen"));
            // The tap comes during WaitTap, the only state in which this test sees dream hearts
            // appear.
            Driver.Run("tap balloonTapArea");

            // Dream hearts are picked out of all word balls by their production type.
            var dreamHearts = Game.WordBalls.Where(wordBall => wordBall.ProductionType == ProductionType.ProductionTypeDream).ToArray();
            Assert.Equal(rules.FantasyDreamWordBallNum, dreamHearts.Length);
            Assert.All(dreamHearts, wordBall => Assert.Equal(rules.GetDreamProduction, wordBall.Production));
            Assert.Contains("[sound] delusion", Output.ToString());
            // After the tap, the state returns straight to WaitAppear and the balloon is gone.
            Assert.Equal(FantasyState.WaitAppear, fantasy.GetDreamState());
            Assert.Null(Find("FantasyBalloon"));

            // The next dream is left alone until its wait for a tap runs out.
            rules.DreamAppearTimer.TargetTime = 0;
            WaitUntil(() => fantasy.GetDreamState() == FantasyState.Omen);
            rules.DreamOmenTimer.TargetTime = 0;
            WaitUntil(() => fantasy.GetDreamState() == FantasyState.WaitTap);
            Assert.NotNull(Find("FantasyBalloon"));
            // Ending the tap wait closes the dream without a tap.
            rules.DreamWaitTapTimer.TargetTime = 0;
            WaitUntil(() => fantasy.GetDreamState() == FantasyState.WaitAppear);
            Assert.Null(Find("FantasyBalloon"));
            // The dream-heart count still equals the count after the first tap, so an untapped
            // dream adds none.
            Assert.Equal(dreamHearts.Length, Game.WordBalls.Count(wordBall => wordBall.ProductionType == ProductionType.ProductionTypeDream));
        }

        [Fact]
        public void BoostRunsForBoostTimeWithItsMusicAndEffect()
        {
            BootHome();
            var rules = GameRulesData.Instance;
            // The empty count is set one above boostFirstInducementHeartEmptyCount so that the
            // boost button appears.
            Game.WordBallEmptyCount = (int)Game.Storage.boostFirstInducementHeartEmptyCount + 1;
            WaitUntil(() => Find("boostButton") != null);
            Assert.Equal("normal", BGMPlayer.Instance.CurrentClipName);

            Driver.Run("tap boostButton");
            Assert.True(rules.IsActiveBoost.Value);
            Assert.Equal("boost", BGMPlayer.Instance.CurrentClipName);
            Assert.NotNull(Find("BoostEffect"));
            // The lower bound allows up to 2 s to have passed; for example, a boostTime of 30
            // gives a range of 28 to 30.
            Assert.InRange(rules.BoostTimer.GetRemainTime(), Game.Storage.boostTime - 2, Game.Storage.boostTime);

            // boostTime (30 s on the wall clock) runs out through the timer's target, once the music's crossfade is over.
            Driver.Wait(2f);
            rules.BoostTimer.TargetTime = 0;
            // Within the 0.1 s wait the ended timer stops the boost, switches the music back to
            // normal and removes the effect.
            Driver.Wait(0.1f);
            Assert.False(rules.IsActiveBoost.Value);
            Assert.Equal("normal", BGMPlayer.Instance.CurrentClipName);
            Assert.Null(Find("BoostEffect"));
        }

        [Fact]
        public void LayoutEditorSavesMovedScaledTurnedCharacterOnOkAndDiscardsOnCancel()
        {
            BootHome();
            // Kept so the values saved after OK can be compared against it.
            var before = Game.CharaPlacementDataArray;
            Driver.Run("tap memoButton");
            Driver.Run("tap layoutButton");
            // The editor opens on the characters tab: its board in front and only its tab lit.
            var dialogue = Find("charactersBord").transform.parent;
            // In a UI parent the last child is drawn in front, so the characters board must be the
            // last child.
            Assert.Equal("charactersBord", dialogue.GetChild(dialogue.childCount - 1).name);
            // A black colour marks the background tab as unlit.
            Assert.Equal(Color.black, Find("backGroundTabButton").GetComponent<UnityEngine.UI.Image>().color);
            Driver.Run("tap charaSelectButton");
            // Turns snap to every autoSetAngle degrees.
            Game.Storage.autoSetAngle = 45;
            var point = Player.Driver.ScreenPosition(Find("CharaPoint"));
            // The press lands on CharaPoint's screen position and starts a drag that moves 200 px
            // right and 100 px up.
            Driver.Run(FormattableString.Invariant($"press {point.x} {point.y} CharaPoint"));
            Driver.Run(FormattableString.Invariant($"move {point.x + 200} {point.y + 100}"));
            Driver.Run("release");
            Driver.Run("pinch 1.5");
            Driver.Run("twist 43");
            Driver.Run("tap backGroundTabButton");
            // roomSelectButton[2] is the second preset, so the saved RoomPlacementNumber is 1 and
            // the sprite is "room_02".
            Driver.Run("tap roomSelectButton[2]");
            Driver.Run("tap okButton");

            // OK closes the editor, leaving no pop-up on top.
            Assert.Null(Player.Driver.TopPopUp());
            var saved = Game.CharaPlacementDataArray;
            Assert.True(saved.Position.x > before.Position.x + 1f);
            Assert.True(saved.Scale.x > before.Scale.x);
            Assert.Equal(45f, saved.EulerAngle.z, 2);
            // The room is rebuilt from the saved placement and the chosen preset.
            var parent = Find("CharaParent").transform;
            // The character parent takes the saved position and scale exactly.
            Assert.Equal(saved.Position, parent.position);
            Assert.Equal(saved.Scale, parent.localScale);
            Assert.Equal(1, Game.RoomPlacementData.RoomPlacementNumber);
            Assert.Equal("room_02", Find("RoomSprite").GetComponent<SpriteRenderer>().sprite.name);

            Driver.Run("tap memoButton");
            Driver.Run("tap layoutButton");
            Driver.Run("tap charaSelectButton");
            point = Player.Driver.ScreenPosition(Find("CharaPoint"));
            Driver.Run(FormattableString.Invariant($"press {point.x} {point.y} CharaPoint"));
            Driver.Run(FormattableString.Invariant($"move {point.x - 300} {point.y}"));
            Driver.Run("release");
            // The 300 px drag must move CharaPoint away from the saved x by more than the
            // one-decimal tolerance.
            Assert.NotEqual(saved.Position.x, Find("CharaPoint").transform.position.x, 1);
            Driver.Run("tap cancelButton");
            Assert.Null(Player.Driver.TopPopUp());
            // Cancel leaves both the saved placement and the room's character parent at their
            // values from before the edit.
            Assert.Equal(saved.Position, Game.CharaPlacementDataArray.Position);
            Assert.Equal(saved.Position, parent.position);
        }

        [Fact]
        public void PopUpQueueShowsNewCompanionStoryReviewAndTutorialOneAtATime()
        {
            // A plain Boot is used here so that the first tutorial pop-up does show.
            Boot();
            WaitUntil(() => Player.Driver.TopPopUp() is TutorialDialogueControl);
            Driver.Run("tap closeButton");
            Driver.Wait(0.5f);

            // The third companion is made at once, and the clothes tutorial step is due.
            Game.ShowedTutorialIndex = 2;
            // Enough production to pay for making the companion.
            Game.CurrentHoldProduction = 1000000;
            Game.MakeFriend(2);
            Game.FriendMakeTimeSkip(2);
            var manager = DialogueManager.Instance;
            // Waits until the expected dialogue type is on top, checks the pop-up count, then taps
            // the button that moves the queue on.
            void Next(Type expected, string button)
            {
                WaitUntil(() => Player.Driver.TopPopUp()?.GetType() == expected);
                // The content pop-up sits alone on the queue's shared backdrop.
                Assert.Equal(2, manager.GetPopUpDialogueCount());
                Driver.Run("tap " + button);
            }
            // The queue shows the companion finish, then the story unlock, then the review, then
            // the tutorial, one after another.
            Next(typeof(NewFriendMakeFinishDialogueControl), "closeButton");
            Next(typeof(StoryUnlockDialogueControl), "closeButton");
            Assert.True(Game.StoryDataArray[2].Have);
            // Answering yes prints the store page URL and turns off further review dialogs.
            Next(typeof(ReviewDialogueControl), "yesButton");
            Assert.Contains("[url] https://play.google.com/store/apps/details?id=", Output.ToString());
            Assert.True(Game.IsDisableReviewDialog);
            Next(typeof(TutorialDialogueControl), "closeButton");
            // Closing the tutorial advances the seen index from 2 to 3.
            Assert.Equal(3, Game.ShowedTutorialIndex);
            Driver.Wait(0.5f);
            // Once the queue is empty the backdrop closes too, so the count drops to 0.
            Assert.Equal(0, manager.GetPopUpDialogueCount());
        }

        [Fact]
        public void HomeShareCapturesTheScreenPostsItAndBoostsOnlyWhenInduced()
        {
            BootHome();
            Driver.Run("tap twitterButton");
            // The share completes over later frames, so the test waits for its printed line.
            WaitUntil(() => Output.ToString().Contains("[share] Twitter"));
            string shot = ScreenShotManager.Instance.ScreenShotPath;
            Assert.True(File.Exists(shot));
            // The expected post text is snsTextHome formatted with the current production.
            string text = string.Format(LocalizeRepository.Instance.GetLocalizeText("snsTextHome"), Game.CurrentHoldProduction);
            Assert.Contains("[share] Twitter: " + text + " image=" + shot, Output.ToString());
            Assert.True(Find("snsObject").activeSelf);
            // A plain share leaves the boost off.
            Assert.False(GameRulesData.Instance.IsActiveBoost.Value);

            // While the share inducement shows, a share starts the boost.
            Game.RequestSNSBoostInducement();
            WaitUntil(() => Find("boostSNSButton") != null);
            // The share happens while boostSNSButton is shown, and that is what starts the boost.
            Driver.Run("tap instagramButton");
            WaitUntil(() => GameRulesData.Instance.IsActiveBoost.Value);
            Assert.Contains("[share] Instagram: image=" + ScreenShotManager.Instance.ScreenShotPath, Output.ToString());
            // After both shares, exactly one ss-*.png file remains in the save folder.
            Assert.Single(Directory.GetFiles(SaveFolder, "ss-*.png"));
            WaitUntil(() => FirebaseAnalytics.LoggedEvents.Any(logged => logged["item_id"] == "Instagram Bonus"));
            // The item id is matched exactly, including its trailing space.
            Assert.Contains(FirebaseAnalytics.LoggedEvents, logged => logged["content_type"] == "ClickSNSButton" && logged["item_id"] == "Twitter ");
        }
    }
}
