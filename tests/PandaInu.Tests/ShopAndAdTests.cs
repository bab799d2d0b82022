/*
 * Drives a booted game through the Home screen's buttons with the test driver. It checks the
 * results in game data, the pop-up queue, the logged analytics events and the host's output lines.
 * Each test starts from BootToEmptyHome, which leaves Home with no pop-up and no scene loading, so
 * every later pop-up count starts at zero. Purchases fail unless CodelessIAPStoreListener is first
 * told to complete the next one for a product. The ad test edits the loaded GameDataStorage asset
 * before booting so that its timings apply from the start.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using TelvaBex;
using TelvaBex.PandaInu;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using AddOnState = TelvaBex.PandaInu.GameDataStorage.AddOnState;

namespace PandaInu.Tests
{
    /// <summary>
    /// The shop's purchases and add-on toggles, the rewarded-ad boost and the rectangle ad after a
    /// resume, through the Home screen's own buttons.
    /// </summary>
    public class ShopAndAdTests : GameTest
    {
        /// <summary>
        /// Shorthand for the singleton whose pop-up queue every test polls.
        /// </summary>
        private static DialogueManager Manager => DialogueManager.Instance;

        /// <summary>Boots and closes the first tutorial that the Home pop-up queue opens.</summary>
        private void BootToEmptyHome()
        {
            Boot();
            // The tutorial is the first pop-up Home queues after boot, and closing it is the
            // precondition for every later count of zero.
            WaitUntil(() => Player.Driver.TopPopUp() is TutorialDialogueControl);
            Driver.Run("tap closeButton");
            // Waits on both conditions, because an empty queue alone could let a test start while
            // a scene is still loading.
            WaitUntil(() => Manager.GetPopUpDialogueCount() == 0 && !SceneSequencer.Instance.IsLoading);
        }

        private static bool Sent(string contentType, string itemId)
        {
            // True when any logged analytics event carries both the given content_type and
            // item_id, however many events match and in whatever order.
            return FirebaseAnalytics.LoggedEvents.Any(sent => sent["content_type"] == contentType && sent["item_id"] == itemId);
        }

        private static string ItemButtonText(int item)
        {
            // Reads the label of a shop item button by index; for example, index 2 shows the
            // localized on or off text of the word ball add-on.
            return Player.Driver.Find("buttonText[" + item + "]").GetComponent<TMP_Text>().text;
        }

        private static string Localized(string key)
        {
            return LocalizeRepository.Instance.GetLocalizeText(key);
        }

        [Fact]
        public void ShopPurchaseFailsUnpaidCompletesOnlyForTheTestAndTogglesOwnedAddOns()
        {
            BootToEmptyHome();
            Driver.Run("tap shopButton");
            Driver.Wait(0.3f);
            // Read again after each tap below to check the state that each purchase or toggle
            // left.
            var states = GameData.Instance.AddOnStates;

            // No purchase is primed here, so buying remove-ads fails. The failure logs the product
            // id with the reason's number, opens the failure dialog, leaves the add-on unbought
            // and ends processing.
            Driver.Run("tap button[1]");
            Assert.IsType<PurchaseFailedDialogControl>(Player.Driver.TopPopUp());
            Assert.True(Sent("PurchaseFailed", "remove_ads : " + (int)PurchaseFailureReason.PaymentDeclined));
            Assert.Equal(AddOnState.NotPurchased, states[(int)GameDataStorage.AddOn.RemoveAds]);
            Assert.False(GameData.Instance.IsPurchaseProcessing);
            Driver.Run("tap closeButton");
            WaitUntil(() => Manager.GetPopUpDialogueCount() == 0);

            // Primes only the next purchase of this product, so the following tap completes
            // without a dialog and turns the add-on on at once.
            CodelessIAPStoreListener.CompleteNextPurchaseForTest("word_ball_addition");
            Driver.Run("tap button[2]");
            Assert.Equal(0, Manager.GetPopUpDialogueCount());
            Assert.Equal(AddOnState.Enabled, states[(int)GameDataStorage.AddOn.WordBallAddition]);
            Assert.True(Sent("PurchaseAndroid", "word_ball_addition"));
            Assert.Equal(Localized("shop_button_on"), ItemButtonText(2));
            // The heart add-on doubles hearts while it is on, not while the shop button has it off.
            Assert.Equal(2000, GameData.Instance.CalcEffectedValue(1000, FriendData.Effect.None, false, GameDataStorage.AdBoostType.None));
            // Tapping an owned add-on toggles it off instead of buying it again, and the third tap
            // turns it back on.
            Driver.Run("tap button[2]");
            Assert.Equal(AddOnState.Disabled, states[(int)GameDataStorage.AddOn.WordBallAddition]);
            Assert.Equal(Localized("shop_button_off"), ItemButtonText(2));
            Assert.Equal(1000, GameData.Instance.CalcEffectedValue(1000, FriendData.Effect.None, false, GameDataStorage.AdBoostType.None));
            Driver.Run("tap button[2]");
            Assert.Equal(AddOnState.Enabled, states[(int)GameDataStorage.AddOn.WordBallAddition]);

            // The tokusyouButton opens its page through the host, which records the link in the
            // output instead.
            Driver.Run("tap tokusyouButton");
            Assert.Contains("[url] http://www.maker.example/tokusyou", Output.ToString());
        }

        [Fact]
        public void AdBoostVideoRewardsANormalThenARareBoostWithRewardsMusic()
        {
            var storage = Resources.Load<GameDataStorage>("GameData/GameDataStorage");
            // These lengths from the asset are checked later as the timer's TargetTime.
            Assert.Equal(180f, storage.adRewardBoostTime);
            Assert.Equal(300f, storage.adRewardRareBoostTime);
            // Offered at once on a new game and again after each ad boost; the second offer is rare.
            storage.adRewardBoostFirstTime = 0f;
            storage.adRewardBoostShowTime = 0f;
            storage.rareBoostCount = 2;
            // Booting after the asset edits lets the game start with the zero wait and the rare
            // count already set.
            BootToEmptyHome();
            var rules = GameRulesData.Instance;

            Driver.Run("tap adRewardButton");
            Assert.IsType<AdRewardControl>(Player.Driver.TopPopUp());
            // Declining closes the dialog without starting a boost, and the offer stays available
            // for the next tap.
            Driver.Run("tap notWatchVideoButton");
            WaitUntil(() => Manager.GetPopUpDialogueCount() == 0);
            Assert.False(rules.IsActiveAdBoost.Value);

            Driver.Run("tap adRewardButton");
            Driver.Run("tap watchVideoButton");
            Assert.Equal(0, Manager.GetPopUpDialogueCount());
            // Watching the video starts the boost at once, and the offer button leaves Home while
            // the boost runs.
            Assert.True(rules.IsActiveAdBoost.Value);
            Assert.Equal(180.0, rules.AdBoostTimer.TargetTime);
            Assert.Equal("rewards", BGMPlayer.Instance.CurrentClipName);
            Assert.True(Sent("WatchingAdMovie", "Boost"));
            Assert.Null(Player.Driver.Find("adRewardButton"));
            // Past the 1 s music crossfade (BGMPlayer drops a change asked during it); then the boost,
            // timed on the wall clock, has its start moved back 180 s as if they had passed.
            Driver.Wait(1.5f);
            rules.AdBoostTimer.StartTime -= 180.0;
            // One frame is enough for the timer to see the boost has expired, end it and switch
            // the music back to normal.
            Driver.Step();
            Assert.False(rules.IsActiveAdBoost.Value);
            Assert.Equal("normal", BGMPlayer.Instance.CurrentClipName);

            // After the crossfade, the next offer is the rare one, so only adRewardRareButton is
            // shown.
            Driver.Wait(1.5f);
            Assert.Null(Player.Driver.Find("adRewardButton"));
            Driver.Run("tap adRewardRareButton");
            Assert.Equal("AdRewardRareDialogue(Clone)", Player.Driver.TopPopUp().name);
            Driver.Run("tap watchVideoButton");
            Assert.Equal(0, Manager.GetPopUpDialogueCount());
            Assert.True(rules.IsActiveAdBoost.Value);
            Assert.Equal(300.0, rules.AdBoostTimer.TargetTime);
            Assert.Equal("rewards", BGMPlayer.Instance.CurrentClipName);
        }

        [Fact]
        public void RectangleAdOpensOnResumeOnceAndClosesOnItsButton()
        {
            BootToEmptyHome();
            // Pausing and resuming from an empty Home opens the rectangle ad dialog and shows the
            // 300x250 centered banner.
            Driver.Run("pause");
            Driver.Run("resume");
            Assert.IsType<RectangleDialogueControl>(Player.Driver.TopPopUp());
            Assert.Contains("[ad] banner 300x250 Center shown", Output.ToString());
            // A second resume while the dialog is up adds nothing, so the queue stays at one.
            Driver.Run("pause");
            Driver.Run("resume");
            Assert.Equal(1, Manager.GetPopUpDialogueCount());

            // Closing hides the banner, and after that the next resume opens the dialog again.
            Driver.Run("tap closeButton");
            WaitUntil(() => Manager.GetPopUpDialogueCount() == 0);
            Assert.Contains("[ad] banner 300x250 Center hidden", Output.ToString());
            Driver.Run("pause");
            Driver.Run("resume");
            Assert.IsType<RectangleDialogueControl>(Player.Driver.TopPopUp());
        }
    }
}
