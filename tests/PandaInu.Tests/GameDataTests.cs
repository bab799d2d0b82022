/*
 * Drives the Home scene through GameTest's Boot, Driver and Player helpers, and checks GameData
 * and GameRulesData against the shipped tables. Each test starts a game, and most shorten storage
 * timers so that waits of minutes become frames. Frames run through Driver.Step and Driver.Wait,
 * but delivery and boost timers follow real time. So some tests sleep on the wall clock, and the
 * waits are checked with small ranges rather than exact values. State crosses a restart only
 * through the save folder, through Relaunch or through EngineHost.Reset followed by Boot.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using AddOn = TelvaBex.PandaInu.GameDataStorage.AddOn;
using AddOnState = TelvaBex.PandaInu.GameDataStorage.AddOnState;
using BigInteger = System.Numerics.BigInteger;
using Inducement = TelvaBex.PandaInu.GameDataStorage.BoostInducementType;
using ProductionType = TelvaBex.PandaInu.GameDataStorage.ProductionType;

namespace PandaInu.Tests
{
    /// <summary>GameData's model and rules as the Home scene uses them, and the Home jobs that run on them.</summary>
    public class GameDataTests : GameTest
    {
        /// <summary>
        /// Read on each use, so after a Relaunch or Reset it gives the new instance.
        /// </summary>
        private static GameData Game => GameData.Instance;

        /// <summary>Boots with every tutorial step already seen, so no pop-up covers Home.</summary>
        private void BootHome()
        {
            Boot();
            // Set after Boot, then a short wait lets Home act on it before the test starts.
            Game.ShowedTutorialIndex = 5;
            Driver.Wait(0.2f);
        }

        /// <summary>Runs frames until the condition holds on the wall clock, which the game's timers follow.</summary>
        private void WaitOnWallClock(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // Ten seconds caps the wait, so a timer that never fires fails the test instead of
                // hanging it.
                Assert.True(clock.Elapsed.TotalSeconds < 10, "condition not met in 10 s");
                // Sleeping moves the wall clock that the timers read; stepping lets Home react to
                // it.
                Thread.Sleep(10);
                Driver.Step();
            }
        }

        /// <summary>The hearts of one kind (idle poses add their own hearts at random times).</summary>
        private static WordBall[] Hearts(ProductionType type)
        {
            return Game.WordBalls.Where(wordBall => wordBall.ProductionType == type).ToArray();
        }

        private static bool IsUnlocked(string animationName)
        {
            // Single throws if the name is missing or appears twice, so a renamed animation fails
            // here rather than reading as locked.
            return Game.CharaAnimationDataArray.SelectMany(data => data.AnimationData).Single(data => data.PrefabName == animationName).Unlock;
        }

        [Fact]
        public void RelaunchContinuesWhereTheLastRunStopped()
        {
            BootHome();
            Driver.Run("tap charaTapArea");
            var tapped = Hearts(ProductionType.ProductionTypeTap);
            // Tapped hearts are waited into CanGather, so the relaunch meets them in a settled
            // state.
            WaitUntil(() => tapped.All(wordBall => wordBall.WordBallStatus == WordBall.Status.CanGather));
            // The head of a 64 x 32 PNG: the picked photo of the background.
            string photo = Path.Combine(SaveFolder, "room.png");
            File.WriteAllBytes(photo, new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 32 });

            Game.CurrentHoldProduction = BigInteger.Parse("12345678901234567890");
            Game.SetClothesLevel(2, 7);
            Game.ClothesSelect(2);
            Game.MakeClothes(3);
            Game.LevelUpFriend(0);
            Game.OpenStory(4);
            Game.SaveCharaPlacementData(new CharaPlacementData { Position = new Vector3(1f, 2f, 0f), EulerAngle = new Vector3(0f, 0f, 30f), Scale = new Vector3(0.7f, 0.7f, 1f) });
            var friendPlacements = Game.FriendPlacementDataArray;
            friendPlacements[1].FriendNumber = 0;
            friendPlacements[1].IsUse = true;
            Game.SaveFriendPlacementData(friendPlacements);
            Game.SaveRoomPlacementData(new RoomPlacementData { RoomPlacementNumber = -1, Scale = Vector3.one });
            Game.RoomTextureFilePath = new Uri(photo).AbsoluteUri;
            Game.SettingData.EnableBGM = false;
            Game.PurchaseAddOn(AddOn.AnimationPack0002);
            Game.IsDisableReviewDialog = true;
            Game.RecordData.TapCount = 42;
            // The last login was late yesterday, less than a day ago: the relaunch is the second day in a row.
            Game.GetSaveData().prevLoginDateTime = DateTime.Today.AddMinutes(-1).Ticks;
            BigInteger hearts = Game.CurrentHoldProduction;
            // Read before the relaunch; the check after it allows up to 10 s to pass in between.
            double adWait = Game.CalcShowAdBoostTime();

            Relaunch();
            Driver.Wait(0.2f);

            Assert.Equal(hearts, Game.CurrentHoldProduction);
            Assert.Equal(tapped.Length, Hearts(ProductionType.ProductionTypeTap).Length);
            Assert.Equal(5, Game.ShowedTutorialIndex);
            Assert.Equal(7, Game.ClothesDataArray[2].Level.Value);
            Assert.Equal(2, Game.CurrentClothesArrayIndex.Value);
            Assert.True(Game.IsDeliveryClothes(3));
            // Delivery 3 started just before the relaunch; the range allows for the seconds that
            // have passed since.
            Assert.InRange(Game.GetDeliveryWaitTime(3), 1790, 1800);
            Assert.InRange(Game.CalcShowAdBoostTime(), adWait - 10, adWait);
            Assert.True(Game.FriendDataArray[0].Have.Value);
            Assert.True(Game.StoryDataArray[4].Have);
            Assert.Equal(new Vector3(1f, 2f, 0f), Game.CharaPlacementDataArray.Position);
            // Checks the loaded placement reaches the scene object, not only the data.
            Assert.Equal(new Vector3(1f, 2f, 0f), GameObject.Find("CharaParent").transform.position);
            Assert.True(Game.FriendPlacementDataArray[1].IsUse);
            Assert.Equal(-1, Game.RoomPlacementData.RoomPlacementNumber);
            // The width comes from the PNG header written above, so this proves the file at the
            // saved path was loaded.
            Assert.Equal(64, GameObject.Find("RoomSprite").GetComponent<SpriteRenderer>().sprite.texture.width);
            Assert.False(Game.SettingData.EnableBGM);
            Assert.Equal(AddOnState.Purchased, Game.AddOnStates[(int)AddOn.AnimationPack0002]);
            Assert.True(IsUnlocked("Chara02Toilet"));
            Assert.True(Game.IsDisableReviewDialog);
            Assert.Equal(42, Game.RecordData.TapCount);
            Assert.Equal(2, Game.GetSaveData().totalLocalLoginCount);
            Assert.Equal(2, Game.GetSaveData().continuityLocalLoginCount);
        }

        [Fact]
        public void ClothesBoughtInTheMenuArePaidOnceAndLevelUpWhenDelivered()
        {
            BootHome();
            // Shortens the delivery wait to 1, so the wall-clock wait below stays under its 5 s
            // limit.
            Game.Storage.clothesDeliveryWait = 1;
            Game.CurrentHoldProduction = 5000;
            // Taken before buying; button[2] buys the clothes at array index 1, and this is its
            // price.
            BigInteger price = Game.ClothesDataArray[1].LevelUpEffectedAmount;
            Driver.Run("tap clothesButton");

            // Buy clothes 2; a second tap during the delivery charges nothing.
            Driver.Run("tap button[2]");
            Driver.Run("tap button[2]");

            // Only one price was paid, so the second tap during delivery charged nothing.
            Assert.Equal(5000 - price, Game.CurrentHoldProduction);
            Assert.True(Game.IsDeliveryClothes(1));
            Assert.False(Game.IsDeliveryFinish(1));
            Assert.Equal(0, Game.ClothesDataArray[1].Level.Value);

            var clock = Stopwatch.StartNew();
            // It only sleeps here and steps no frames, so Home cannot collect the delivery before
            // the next assertion.
            while (!Game.IsDeliveryFinish(1))
            {
                Assert.True(clock.Elapsed.TotalSeconds < 5);
                Thread.Sleep(20);
            }
            // Finished, until Home's next frame collects the delivery.
            Assert.Equal(0, Game.ClothesDataArray[1].Level.Value);
            Driver.Step();

            Assert.Equal(1, Game.ClothesDataArray[1].Level.Value);
            Assert.True(Game.ClothesDataArray[1].Have.Value);
            Assert.False(Game.IsDeliveryFinish(1));
            Assert.False(Game.IsDeliveryClothes(1));
            // Half a second more shows the collection happened once: no second level and no second
            // charge.
            Driver.Wait(0.5f);
            Assert.Equal(1, Game.ClothesDataArray[1].Level.Value);
            Assert.Equal(5000 - price, Game.CurrentHoldProduction);
        }

        [Fact]
        public void ProductionAndPricesFollowTheTablesAndCompanionEffects()
        {
            BootHome();
            // Clothes 3 at level 10 from the shipped tables, value = A * (C/100)^(L-1) + B * (L-1):
            // auto 216, 44, 104; tap 216, 54, 105; the price of level 11 100000, 10000, 108.
            Game.SetClothesLevel(3, 10);
            // Tracing auto at level 10: 216 × 1.04^9 ≈ 307.4, plus 44 × 9 = 396, gives 703. Tap:
            // 216 × 1.05^9 ≈ 335.1, plus 54 × 9 = 486, gives 821.
            Assert.Equal(703, Game.ClothesDataArray[3].AutoProduction);
            Assert.Equal(821, Game.ClothesDataArray[3].TapProduction);
            // The price of level 11 uses L − 1 = 10: 100000 × 1.08^10 ≈ 215892, plus 10000 × 10 =
            // 100000, gives 315892.
            Assert.Equal(315892, Game.ClothesDataArray[3].LevelUpEffectedAmount);

            // Companions 0, 1 and 2 raise auto and tap production by 5 % and 6 % and lower clothes prices by 0.7 %.
            Game.CurrentHoldProduction = 1000000;
            Game.LevelUpFriend(0);
            Game.LevelUpFriend(1);
            Game.LevelUpFriend(2);
            // The three companions cost 5000, 50000 and 500000 hearts.
            Assert.Equal(1000000 - 5000 - 50000 - 500000, Game.CurrentHoldProduction);
            Assert.Equal(5f, Game.FriendDataArray[0].EffectRate);
            // 315892 × (1 − 0.007) ≈ 313680.8, and the price is truncated to 313680.
            Assert.Equal(313680, Game.ClothesDataArray[3].LevelUpEffectedAmount);

            // The owned clothes 0 (level 1) and 3 add up.
            GameRulesData.Instance.CalcTotalAutoProduction();
            GameRulesData.Instance.CalcTotalTapProduction();
            // Owned clothes 0 gives 1 and clothes 3 gives 703; 704 × 1.05 = 739.2, and the integer
            // result is 739.
            Assert.Equal((1 + 703) * 105 / 100, GameRulesData.Instance.GetTotalAutoProduction);
            Assert.Equal((1 + 821) * 106 / 100, GameRulesData.Instance.GetTotalTapProduction);

            // A boost adds 20 %; a normal ad boost 20 % and a rare one 140 %.
            GameRulesData.Instance.BoostStart();
            GameRulesData.Instance.CalcTotalTapProduction();
            // The boost multiplies rather than adds: 1.06 × 1.2 = 1.272, so 822 × 1.272 ≈ 1045.6,
            // which truncates to 1045.
            Assert.Equal((1 + 821) * 1272 / 1000, GameRulesData.Instance.GetTotalTapProduction);
            // 1000 × 1.06 (companion) × 1.2 (normal ad boost) = 1272, and with the rare ad boost ×
            // 2.4 it is 2544.
            Assert.Equal(1272, Game.CalcEffectedValue(1000, FriendData.Effect.TapProduction, false, GameDataStorage.AdBoostType.Normal));
            Assert.Equal(2544, Game.CalcEffectedValue(1000, FriendData.Effect.TapProduction, false, GameDataStorage.AdBoostType.Rare));

            // Levelling up clothes with hearts pays the discounted price.
            Game.CurrentHoldProduction = 313680;
            // With exactly the discounted price held, the level-up must spend all of it.
            Game.LevelUpClothes(3);
            Assert.Equal(11, Game.ClothesDataArray[3].Level.Value);
            Assert.Equal(0, Game.CurrentHoldProduction);
        }

        [Fact]
        public void FirstBoostInducementShowsHurriesAndEndsByTimeOrBoost()
        {
            BootHome();
            var storage = Game.Storage;
            // One beyond the threshold, so the offer is due at once.
            Game.WordBallEmptyCount = (int)storage.boostFirstInducementHeartEmptyCount + 1;
            WaitUntil(() => Game.BoostInducement == Inducement.TypeAD);
            // The offer is set first, and the button appears on a later frame.
            Driver.Step();

            Assert.True(Player.Driver.Find("boostButton").activeSelf);
            // The first offer lasts 300 s; the range allows for the second already passed.
            Assert.InRange(Game.CalcShowBoostTime(), 299, 300);
            Assert.False(Game.IsBoostInducementHurryUp());

            // Shortened first-offer times (290 s to hurry, 300 s to end) stand for the wait.
            storage.boostFirstInducementHurryUpTime = 0;
            // Hurrying is read from the time itself, with no frame needed.
            Assert.True(Game.IsBoostInducementHurryUp());
            storage.boostFirstInducementTime = 0;
            Driver.Step();
            Driver.Step();
            Assert.Equal(Inducement.None, Game.BoostInducement);
            Assert.Null(Player.Driver.Find("boostButton"));

            // The next empty tap asks again; taking the boost ends the offer at once, and no first offer follows.
            storage.boostFirstInducementTime = 300;
            Game.WordBallEmptyCount++;
            WaitUntil(() => Game.BoostInducement == Inducement.TypeAD);
            Driver.Step();
            Driver.Run("tap boostButton");
            Assert.True(GameRulesData.Instance.IsActiveBoost.Value);
            Assert.Equal(Inducement.None, Game.BoostInducement);
            // Taking the boost puts the game in first-boost mode. The further empty tap then
            // brings no new offer, even after half a second of frames.
            Assert.True(Game.IsFirstBoostMode);
            Game.WordBallEmptyCount++;
            Driver.Wait(0.5f);
            Assert.Equal(Inducement.None, Game.BoostInducement);
        }

        [Fact]
        public void AdBoostIsOfferedOnScheduleAndEveryFourthIsRare()
        {
            BootHome();
            var storage = Game.Storage;
            // No offer at start; the first one is scheduled 290 to 300 s away.
            Assert.False(Game.CheckShowAdBoost());
            Assert.InRange(Game.CalcShowAdBoostTime(), 290, 300);
            Assert.Null(Player.Driver.Find("adRewardButton"));

            // Clothes reaching level 30 bring the offer forward.
            Game.SetClothesLevel(0, 29);
            Game.CurrentHoldProduction = Game.ClothesDataArray[0].LevelUpEffectedAmount;
            Game.LevelUpClothes(0);
            Assert.True(Game.CheckShowAdBoost());

            // Ad boosts last 0.05 s instead of 180 s and 300 s.
            storage.adRewardBoostTime = 0.05f;
            storage.adRewardRareBoostTime = 0.05f;
            void WatchAdBoost(string button)
            {
                Driver.Step();
                Driver.Run("tap " + button);
                Driver.Run("tap watchVideoButton");
                // The reward sets the type at once; the boost's end sets it back.
                WaitOnWallClock(() => Game.AdBoostType == GameDataStorage.AdBoostType.None && !GameRulesData.Instance.IsActiveAdBoost.Value);
            }
            WatchAdBoost("adRewardButton");
            Assert.False(Game.CheckShowAdBoost());
            // After a watched ad boost, the next offer is scheduled about an hour away.
            Assert.InRange(Game.CalcShowAdBoostTime(), 3590, 3600);

            // Offers now follow each boost at once. The count starts at 1 and each ad boost adds one,
            // so the fourth offer is rare, and a rare one starts the count again.
            storage.adRewardBoostShowTime = 0;
            // Level 59 plus one paid level-up makes the offer due again, and with show time 0,
            // offers follow each boost at once.
            Game.SetClothesLevel(0, 59);
            Game.CurrentHoldProduction = Game.ClothesDataArray[0].LevelUpEffectedAmount;
            Game.LevelUpClothes(0);
            WatchAdBoost("adRewardButton");
            WatchAdBoost("adRewardButton");
            // The count started at 1, and the ad boosts at 669, 679 and 680 make it 4, the rare
            // count.
            Assert.Equal(storage.rareBoostCount, GameRulesData.Instance.AdRewardBoostCount);
            Assert.True(Game.CheckRareBoost());
            Driver.Step();
            // While the rare offer is due, the normal button stays hidden.
            Assert.Null(Player.Driver.Find("adRewardButton"));
            WatchAdBoost("adRewardRareButton");
            Assert.False(Game.CheckRareBoost());
            Driver.Step();
            // The rare boost restarts the count, so the normal button returns.
            Assert.NotNull(Player.Driver.Find("adRewardButton"));
        }

        [Fact]
        public void AddOnsComeOnlyFromCompletedPurchases()
        {
            BootHome();
            // A new game owns no add-on, and the pack's animations start locked.
            Assert.All(Game.AddOnStates, state => Assert.Equal(AddOnState.NotPurchased, state));
            Assert.False(IsUnlocked("Chara02Eat"));
            Driver.Run("tap shopButton");

            // A pack unlocks its own animations only.
            CodelessIAPStoreListener.CompleteNextPurchaseForTest("animation_pack_0001");
            Driver.Run("tap button[3]");
            WaitUntil(() => Game.AddOnStates[(int)AddOn.AnimationPack0001] == AddOnState.Purchased);
            Assert.True(IsUnlocked("Chara02Eat"));
            Assert.True(IsUnlocked("Chara02Drink"));
            Assert.False(IsUnlocked("Chara02Toilet"));

            // The debug reset to a new game keeps what was bought.
            Game.DebugGameDataReset();
            // Purchases survive the reset, together with the animations they unlock.
            Assert.Equal(AddOnState.Purchased, Game.AddOnStates[(int)AddOn.AnimationPack0001]);
            Assert.True(IsUnlocked("Chara02Eat"));
        }

        [Fact]
        public void TimeAwayIsCreditedAsHeartsOnTheNextStart()
        {
            // A new game has no time away to credit.
            Boot();
            Driver.Wait(1f);
            // A fresh save has no time away, so no auto hearts after a second.
            Assert.Empty(Hearts(ProductionType.ProductionTypeAuto));

            Game.SetClothesLevel(0, 20);
            // Pausing records the background time, which the next line moves back 615 s.
            EngineHost.Pause(true);
            Game.EnterBackgroundTime -= 615;
            // The changed time must be saved before Reset, or the new boot would not see it.
            Game.GetSaveLoadManager().Save();
            EngineHost.Reset(SaveFolder);
            Boot();
            Driver.Wait(1f);

            // 20 auto intervals of 30 s, at activeWordBallMax / 360 intervals (200 / 360) hearts each,
            // each worth resumeWordBallRate (0.8) of the auto production.
            Assert.Equal(11, Hearts(ProductionType.ProductionTypeAuto).Length);
            // Each heart is worth 8/10 of the total auto production after the new boot; it must be
            // above 0, or the equality would prove nothing.
            var expected = GameRulesData.Instance.GetTotalAutoProduction * 8 / 10;
            Assert.True(expected > 0);
            Assert.All(Hearts(ProductionType.ProductionTypeAuto), wordBall => Assert.Equal(expected, wordBall.Production));
        }

        [Fact]
        public void TappingTheCharacterSpawnsHeartsFromTheTapStock()
        {
            BootHome();
            int stock = GameRulesData.Instance.TapWordBallRemainNum;

            Driver.Run("tap charaTapArea");

            int spawned = stock - GameRulesData.Instance.TapWordBallRemainNum;
            // One tap takes 2 or 3 hearts from the stock, and each one taken is a tap heart in the
            // scene.
            Assert.InRange(spawned, 2, 3);
            Assert.Equal(spawned, Hearts(ProductionType.ProductionTypeTap).Length);
            Assert.Equal(1, Game.RecordData.TapCount);

            // An empty stock: the tap counts as an empty one.
            GameRulesData.Instance.TapWordBallRemainNum = 0;
            Driver.Run("tap charaTapArea");
            // With no stock, the tap adds no heart but still counts one empty tap.
            Assert.Equal(spawned, Hearts(ProductionType.ProductionTypeTap).Length);
            Assert.Equal(1, Game.WordBallEmptyCount);
        }

        [Fact]
        public void SwipingOverHeartsGathersThemIntoTheScore()
        {
            BootHome();
            Driver.Run("tap charaTapArea");
            var tapped = Hearts(ProductionType.ProductionTypeTap);
            WaitUntil(() => tapped.All(wordBall => wordBall.WordBallStatus == WordBall.Status.CanGather));

            // Each heart's screen point is read while it sits still in CanGather.
            var points = tapped.Select(wordBall => Player.Driver.ScreenPosition(wordBall.gameObject)).ToArray();
            Driver.Run(FormattableString.Invariant($"press {points[0].x} {points[0].y}"));
            foreach (var point in points)
            {
                // The 5-pixel offset still passes over each heart, so the swipe gathers them
                // without touching their exact centres.
                Driver.Run(FormattableString.Invariant($"move {point.x + 5} {point.y}"));
            }
            Driver.Run("release");
            Driver.Wait(2f);

            Assert.All(tapped, wordBall => Assert.Equal(WordBall.Status.IsGathered, wordBall.WordBallStatus));
            // Counts every gathered heart, idle-pose hearts included, since any of them adds to
            // the score.
            BigInteger worth = Game.WordBalls.Where(wordBall => wordBall.WordBallStatus == WordBall.Status.IsGathered)
                .Aggregate(BigInteger.Zero, (sum, wordBall) => sum + wordBall.Production);
            // Every heart is worth at least 1, so the sum is at least the number of tapped hearts.
            Assert.True(worth >= tapped.Length);
            // The held amount must equal exactly what was gathered, and the score text must show
            // the same number.
            Assert.Equal(worth, Game.CurrentHoldProduction);
            Assert.Equal(worth.ToString(), Player.Driver.Find("scoreText").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void HeartsRollInEveryThirtySeconds()
        {
            BootHome();
            // At 29 s the first 30 s interval has not ended.
            Driver.Wait(29f);
            Assert.Empty(Hearts(ProductionType.ProductionTypeAuto));

            Driver.Wait(2.5f);
            // By 31.5 s one interval has passed and exactly one batch of autoWordBallNum hearts
            // has come.
            Assert.Equal(Game.Storage.autoWordBallNum, Hearts(ProductionType.ProductionTypeAuto).Length);
        }
    }
}
