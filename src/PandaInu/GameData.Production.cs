using System;
using System.Globalization;
using BigInteger = System.Numerics.BigInteger;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// Production and prices from the tables of Storage, and the rates that companions, boosts
    /// and add-ons apply to them.
    /// </summary>
    /// <remarks>
    /// Each kind of table (auto production, tap production, clothes level-up price, companion
    /// level-up price, companion effect rate) comes as three columns A, B and C, one row per
    /// clothes or companion index. The value at level L (L ≥ 1; level 0 gives 0) follows the
    /// growth curve A × (C / growthCurveDigit)^(L − 1) + B × (L − 1): A is the value at level 1,
    /// B a fixed step per level and C the growth per level in units of 1 / growthCurveDigit
    /// (with 100, a C of 108 grows by 8 % a level). Hearts are whole numbers; effect rates are
    /// percents rounded to friendEffectRateRoundDigit.
    /// </remarks>
    public partial class GameData
    {
        #region Field
        /// <summary>
        /// A rare ad boost doubles the normal ad boost rate.
        /// </summary>
        private static readonly double RareAdBoostRate = 2.0;

        /// <summary>
        /// Hundredths of a percent kept when a rate multiplies hearts.
        /// </summary>
        private static readonly int PercentScale = 100;
        #endregion Field

        #region Property
        public BigInteger ProductionCountMax { get { return BigInteger.Parse(storage.productionCountMaxText, CultureInfo.InvariantCulture); } }
        public BigInteger TapCountMax { get { return BigInteger.Parse(storage.tapCountMaxText, CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Auto-heart intervals credited at most after time away: the whole recovery time
        /// (10800 s / 30 s = 360).
        /// </summary>
        public float ResumeMaxAddCount { get { return storage.resumeWordBallRecovery / storage.autoWordBallInterval; } }

        /// <summary>
        /// Hearts per missed interval, so that the full recovery time refills activeWordBallMax.
        /// </summary>
        public float ResumeAddNumPerCount { get { return storage.activeWordBallMax / ResumeMaxAddCount; } }
        #endregion Property

        #region Method
        /// <summary>
        /// Applies the companion rate of the effect (DreamProduction uses the dream rate), the
        /// boost and ad-boost rates when given, and the word-ball add-on.
        /// </summary>
        public BigInteger CalcEffectedValue(BigInteger value, FriendData.Effect effect, bool isBoost, GameDataStorage.AdBoostType adBoost)
        {
            double percent = effect == FriendData.Effect.DreamProduction ? GetFantasyProductionEffectRate() : 100.0 + GetFriendEffectRate(effect);
            if (isBoost)
            {
                percent *= GetBoostEffectRate() / 100.0;
            }
            if (adBoost != GameDataStorage.AdBoostType.None)
            {
                percent *= GetBoostEffectRate() / 100.0 * (adBoost == GameDataStorage.AdBoostType.Rare ? RareAdBoostRate : 1.0);
            }
            percent *= GetWordBallAdditionRate();

            return MultiplyPercent(value, percent);
        }

        /// <summary>
        /// Sum of the effect rates (percent) of the companions with this effect; a companion at
        /// level 0 has a rate of 0.
        /// </summary>
        public float GetFriendEffectRate(FriendData.Effect effect)
        {
            float rate = 0;
            foreach (FriendData data in friendDataArray)
            {
                if (data.FriendEffect == effect)
                {
                    rate += data.EffectRate;
                }
            }

            return rate;
        }

        public float GetBoostEffectRate()
        {
            return storage.boostEffectRate + GetFriendEffectRate(FriendData.Effect.Boost);
        }

        public float GetWordBallAdditionRate()
        {
            return addOnStates[(int)GameDataStorage.AddOn.WordBallAddition] == GameDataStorage.AddOnState.Enabled ? storage.addOnWordBallAdditionRate : 1f;
        }

        public float GetFantasyProductionEffectRate()
        {
            return storage.fantasyEffectRate + GetFriendEffectRate(FriendData.Effect.DreamProduction);
        }

        public float GetFantasyTapAppearEffectRate()
        {
            return storage.fantasyTapAppearEffectRate + GetFriendEffectRate(FriendData.Effect.DreamTapAppearRateUp);
        }
        #endregion Method

        #region PrivateMethod
        /// <summary>
        /// Production at the level and the price of the next level.
        /// </summary>
        private void UpdateClothesValues(int index, int level)
        {
            ClothesData data = clothesDataArray[index];
            data.AutoProduction = CalcTableValue(storage.autoProductionTableDataA, storage.autoProductionTableDataB, storage.autoProductionTableDataC, index, level);
            data.TapProduction = CalcTableValue(storage.tapProductionTableDataA, storage.tapProductionTableDataB, storage.tapProductionTableDataC, index, level);
            data.LevelUpAmount = CalcTableValue(storage.clothesLevelUpWordBallTableDataA, storage.clothesLevelUpWordBallTableDataB, storage.clothesLevelUpWordBallTableDataC, index, Math.Min(level + 1, storage.clothesLevelMax));
            data.LevelUpEffectedAmount = CalcDiscountedValue(data.LevelUpAmount, FriendData.Effect.ClothesLevelUp);
        }

        /// <summary>
        /// Effect rate at the level and the price of the next level; a new rate changes the
        /// discounted prices of all items.
        /// </summary>
        private void UpdateFriendValues(int index, int level)
        {
            FriendData data = friendDataArray[index];
            data.EffectRate = level > 0 ? Utility.Round((float)CalcTableRate(storage.friendEffectRateTableDataA, storage.friendEffectRateTableDataB, storage.friendEffectRateTableDataC, index, level), storage.friendEffectRateRoundDigit) : 0f;
            data.LevelUpAmount = CalcTableValue(storage.friendLevelUpWordBallTableDataA, storage.friendLevelUpWordBallTableDataB, storage.friendLevelUpWordBallTableDataC, index, Math.Min(level + 1, storage.friendLevelMax));
            UpdateEffectedAmounts();
        }

        private void UpdateEffectedAmounts()
        {
            foreach (ClothesData data in clothesDataArray)
            {
                data.LevelUpEffectedAmount = CalcDiscountedValue(data.LevelUpAmount, FriendData.Effect.ClothesLevelUp);
            }
            foreach (FriendData data in friendDataArray)
            {
                data.LevelUpEffectedAmount = CalcDiscountedValue(data.LevelUpAmount, FriendData.Effect.FriendLevelUp);
            }
        }

        /// <summary>
        /// Companions with a level-up effect lower prices by their rate in percent.
        /// </summary>
        private BigInteger CalcDiscountedValue(BigInteger value, FriendData.Effect effect)
        {
            return MultiplyPercent(value, 100.0 - GetFriendEffectRate(effect));
        }

        private static BigInteger MultiplyPercent(BigInteger value, double percent)
        {
            return value * new BigInteger(Math.Round(percent * PercentScale)) / (100 * PercentScale);
        }

        private BigInteger CalcTableValue(GameDataTableExcelData tableA, GameDataTableExcelData tableB, GameDataTableExcelData tableC, int row, int level)
        {
            if (level <= 0) { return BigInteger.Zero; }

            int exponent = level - 1;
            BigInteger baseValue = BigInteger.Parse(tableA.tableData[row], CultureInfo.InvariantCulture);
            BigInteger step = BigInteger.Parse(tableB.tableData[row], CultureInfo.InvariantCulture);
            BigInteger growth = BigInteger.Parse(tableC.tableData[row], CultureInfo.InvariantCulture);

            return baseValue * BigInteger.Pow(growth, exponent) / BigInteger.Pow(storage.growthCurveDigit, exponent) + step * exponent;
        }

        private double CalcTableRate(GameDataTableExcelData tableA, GameDataTableExcelData tableB, GameDataTableExcelData tableC, int row, int level)
        {
            int exponent = level - 1;
            double baseValue = double.Parse(tableA.tableData[row], CultureInfo.InvariantCulture);
            double step = double.Parse(tableB.tableData[row], CultureInfo.InvariantCulture);
            double growth = double.Parse(tableC.tableData[row], CultureInfo.InvariantCulture);

            return baseValue * Math.Pow(growth / storage.growthCurveDigit, exponent) + step * exponent;
        }
        #endregion PrivateMethod
    }
}
