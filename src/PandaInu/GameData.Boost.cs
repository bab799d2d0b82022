using System;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// Timing rules of boosts and ads (boost inducement, ad-boost schedule, rare ad boost,
    /// interstitial count), add-on purchases and the dream parameters. Times are wall-clock
    /// seconds from Utility.GetTime.
    /// </summary>
    public partial class GameData
    {
        #region Field
        /// <summary>
        /// Dream balloon texts come in FantasyTextImage bands of four categories per rank.
        /// </summary>
        private static readonly int FantasyCategoryNum = (int)GameDataStorage.FantasyTextImage.Num / (int)GameDataStorage.SetFantasyParamRank.Num;

        /// <summary>
        /// Upper bounds (percent) of the dream roll for the low and middle ranks.
        /// </summary>
        private static readonly float FantasyLowRate = 30f;
        private static readonly float FantasyMiddleRate = 60f;

        private GameDataStorage.BoostInducementType boostInducement = GameDataStorage.BoostInducementType.None;
        private bool isRequestADBoostInducement;
        private bool isRequestSNSBoostInducement;
        /// <summary>
        /// The first boost inducement, shown before any boost was taken, lasts longer.
        /// </summary>
        private bool isFirstBoostInducement;
        private double boostInducementStartTime;

        private double nextAdShowTime;
        private int interstitialCount;
        #endregion Field

        #region Property
        public GameDataStorage.BoostInducementType BoostInducement { get { return boostInducement; } }
        public bool IsFirstBoostMode { get; set; }
        public GameDataStorage.AdBoostType AdBoostType { get; set; }
        public GameDataStorage.AddOnState[] AddOnStates { get { return addOnStates; } }
        public bool IsPurchaseProcessing { get; set; }
        #endregion Property

        #region Method
        /// <summary>
        /// Asks for the boost button (the first-boost offer); repeated asks while it is pending or
        /// shown change nothing.
        /// </summary>
        public void RequestADBoostInducement()
        {
            if (boostInducement == GameDataStorage.BoostInducementType.TypeAD) { return; }
            isRequestADBoostInducement = true;
        }

        /// <summary>
        /// Asks for the share button, whose share then starts a boost.
        /// </summary>
        public void RequestSNSBoostInducement()
        {
            if (boostInducement == GameDataStorage.BoostInducementType.SNS) { return; }
            isRequestSNSBoostInducement = true;
        }

        /// <summary>
        /// Starts a requested inducement when none is shown and no boost runs.
        /// </summary>
        public void CheckBoostInducementStart()
        {
            if (boostInducement != GameDataStorage.BoostInducementType.None) { return; }
            if (!isRequestADBoostInducement && !isRequestSNSBoostInducement) { return; }
            GameRulesData gameRulesData = SingletonMonoBehaviour<GameRulesData>.Instance;
            if (gameRulesData.IsActiveBoost.Value || gameRulesData.IsActiveAdBoost.Value) { return; }

            if (isRequestADBoostInducement)
            {
                isRequestADBoostInducement = false;
                boostInducement = GameDataStorage.BoostInducementType.TypeAD;
                isFirstBoostInducement = !IsFirstBoostMode;
            }
            else
            {
                isRequestSNSBoostInducement = false;
                boostInducement = GameDataStorage.BoostInducementType.SNS;
                isFirstBoostInducement = false;
            }
            boostInducementStartTime = Utility.GetTime();
        }

        /// <summary>
        /// Ends the inducement once its time is up, or at once when forced (a boost started).
        /// </summary>
        public void CheckBoostInducementEnd(bool forceEnd)
        {
            if (boostInducement == GameDataStorage.BoostInducementType.None) { return; }
            if (forceEnd || CalcShowBoostTime() <= 0)
            {
                boostInducement = GameDataStorage.BoostInducementType.None;
            }
        }

        public bool IsBoostInducementHurryUp()
        {
            if (boostInducement == GameDataStorage.BoostInducementType.None) { return false; }

            float hurryUpTime = isFirstBoostInducement ? storage.boostFirstInducementHurryUpTime : storage.boostInducementHurryUpTime;
            return Utility.GetTime() - boostInducementStartTime >= hurryUpTime;
        }

        /// <summary>
        /// Seconds left of the shown inducement, 0 when none is shown.
        /// </summary>
        public double CalcShowBoostTime()
        {
            if (boostInducement == GameDataStorage.BoostInducementType.None) { return 0; }

            float inducementTime = isFirstBoostInducement ? storage.boostFirstInducementTime : storage.boostInducementTime;
            return Math.Max(0, boostInducementStartTime + inducementTime - Utility.GetTime());
        }

        /// <summary>
        /// The ad boost is offered from nextAdShowTime on: adRewardBoostFirstTime after the first
        /// start, adRewardBoostShowTime after each ad boost, and at once when clothes reach a
        /// multiple of clothesADBoostCheckLevel or a companion one of friendADBoostCheckLevel.
        /// </summary>
        public bool CheckShowAdBoost()
        {
            return Utility.GetTime() >= nextAdShowTime;
        }

        public void SetAdBoostNextTime()
        {
            nextAdShowTime = Utility.GetTime() + storage.adRewardBoostShowTime;
        }

        public double CalcShowAdBoostTime()
        {
            return Math.Max(0, nextAdShowTime - Utility.GetTime());
        }

        /// <summary>
        /// The count starts at 1 and rises with each ad boost; a rare reward sets it back to 0, so
        /// every rareBoostCount-th offer is rare.
        /// </summary>
        public bool CheckRareBoost()
        {
            return SingletonMonoBehaviour<GameRulesData>.Instance.AdRewardBoostCount >= storage.rareBoostCount;
        }

        public void InterstitialCountReset()
        {
            interstitialCount = 0;
        }

        public bool CanShowInterstitial()
        {
            return interstitialCount >= storage.interstitialCountMax
                && addOnStates[(int)GameDataStorage.AddOn.RemoveAds] == GameDataStorage.AddOnState.NotPurchased;
        }

        /// <summary>
        /// The only way besides loading the save to own an add-on: the word-ball add-on becomes
        /// Enabled (the shop toggles it), the others Purchased; an animation pack unlocks its
        /// animations.
        /// </summary>
        public void PurchaseAddOn(GameDataStorage.AddOn addOn)
        {
            int index = (int)addOn;
            if (addOnStates[index] == GameDataStorage.AddOnState.NotPurchased)
            {
                addOnStates[index] = addOn == GameDataStorage.AddOn.WordBallAddition ?
                    GameDataStorage.AddOnState.Enabled : GameDataStorage.AddOnState.Purchased;
            }
            UnlockAnimationPack(addOn);
        }

        /// <summary>
        /// Rolls the next dream: the rank by bands of the roll (≤30, ≤60, above), a category of
        /// four, the balloon image of that pair, and more hearts for a higher rank.
        /// </summary>
        public void SetDreamParam()
        {
            float roll = UnityEngine.Random.Range(0f, 100f);
            var rank = roll <= FantasyLowRate ? GameDataStorage.SetFantasyParamRank.Low :
                roll <= FantasyMiddleRate ? GameDataStorage.SetFantasyParamRank.Middle : GameDataStorage.SetFantasyParamRank.High;
            int category = UnityEngine.Random.Range(0, FantasyCategoryNum);

            GameRulesData gameRulesData = SingletonMonoBehaviour<GameRulesData>.Instance;
            gameRulesData.FantasyRank = (int)rank;
            gameRulesData.FantasyCategory = category;
            gameRulesData.FantasyImageIndex = (GameDataStorage.FantasyTextImage)((int)rank * FantasyCategoryNum + category);
            gameRulesData.FantasyDreamWordBallNum = storage.autoWordBallNum * ((int)rank + 1);
        }
        #endregion Method

        #region PrivateMethod
        private void ClearBoostInducement()
        {
            boostInducement = GameDataStorage.BoostInducementType.None;
            isRequestADBoostInducement = false;
            isRequestSNSBoostInducement = false;
        }

        private void CheckAdBoostLevel(int level, int checkLevel)
        {
            if (checkLevel > 0 && level % checkLevel == 0)
            {
                nextAdShowTime = Math.Min(nextAdShowTime, Utility.GetTime());
            }
        }

        private void UnlockAnimationPack(GameDataStorage.AddOn addOn)
        {
            foreach (AnimationPackData packData in storage.animationPackDataList.animationPackData)
            {
                if (packData.addOnType != addOn) { continue; }

                foreach (string animationName in packData.packAnimationNames)
                {
                    foreach (CharaAnimationData data in charaAnimationDataArray)
                    {
                        data.UnlockAnimation(animationName);
                    }
                    foreach (CharaAnimationData data in friendAnimationDataArray)
                    {
                        data.UnlockAnimation(animationName);
                    }
                }
            }
        }
        #endregion PrivateMethod
    }
}
