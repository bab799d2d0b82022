/*
 * Holds the game's rule state for tap-ball recovery, the normal and ad-rewarded boosts, the dream
 * timers and the production totals, and drives that state with GameTimer objects. Production
 * values are summed from owned clothes, passed through GameData's effect calculation and written
 * into RecordData. Gathered production is added to the held and record totals, with a cap. Timers
 * are set up in Start, ticked from Update or UniRx update streams, and react through their
 * IsFinished properties to refill tap balls or end boosts. GameRulesDataLoad and GameRulesDataSave
 * copy the serialized fields to and from SaveData, and ApplicationPause first snapshots the
 * running timers into those fields.
 */
using System;
using System.Numerics;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class GameRulesData : SingletonMonoBehaviour<GameRulesData>
    {
        #region SjsonData
        /// <summary>
        /// Fields in this region are the ones copied to and from SaveData. The elapsed-time and
        /// start-time fields are only refreshed from the live timers by ApplicationPause, so they
        /// lag behind the timers while the game runs.
        /// </summary>
        [SerializeField]
        private int tapWordBallRemainNum;
        [SerializeField]
        private double tapWordBallRecoveryStartTime;
        [SerializeField]
        private bool isActiveDreamAppear;
        [SerializeField]
        private bool isActiveDreamWaitTap;
        [SerializeField]
        private double dreamWaitTapStartTime;
        [SerializeField]
        private double dreamAppearElapsedTime;
        [SerializeField]
        private double dreamAppearTime;
        [SerializeField]
        private double boostElapsedTime;
        [SerializeField]
        private double adBoostElapsedTime;
        /// <summary>
        /// Starts at 1 and is incremented by each AdBoostStart that gets past its guards. It is
        /// saved and restored as is.
        /// </summary>
        [SerializeField]
        private int adRewardBoostCount = 1;
        [SerializeField]
        private double clothesTapLastTime;
        [SerializeField]
        private int tapWordBallCountForDream;
        [SerializeField]
        private bool isActiveDreamTapAppear;
        #endregion SjsonData

        #region Field
        private int fantasyWordBallNum;
        private int fantasyRank;
        private int fantasyCategory;
        private GameDataStorage.FantasyTextImage fantasyImageIndex;
        /// <summary>
        /// The two start methods never turn on both flags together, because each returns when
        /// either flag is already true. The flags also gate the per-frame ticking of their timers.
        /// </summary>
        private ReactiveProperty<bool> isActiveBoost = new ReactiveProperty<bool>();
        private ReactiveProperty<bool> isActiveAdBoost = new ReactiveProperty<bool>();

        /// <summary>
        /// This class only ever sets it to true, in GatherProduction.
        /// </summary>
        private bool isPlayGatherSE;
        private BigInteger totalAutoProduction = 0;
        private BigInteger totalTapProduction = 0;
        private BigInteger dreamProduction = 0;

        /// <summary>
        /// tapRecoveryTimer resumes from a saved start time and is ticked every frame from Update,
        /// so real time counts, including time away. The boost timers resume from a saved elapsed
        /// time instead.
        /// </summary>
        private GameTimer tapRecoveryTimer = new GameTimer();
        private GameTimer boostTimer = new GameTimer();
        private GameTimer adBoostTimer = new GameTimer();
        private GameTimer dreamAppearTimer = new GameTimer();
        private GameTimer dreamOmenTimer = new GameTimer();
        private GameTimer dreamWaitTapTimer = new GameTimer();
        #endregion Field

        #region Property
        public double ClothesTapLastTime { get { return clothesTapLastTime; } set { clothesTapLastTime = value; } }
        public int TapWordBallRemainNum { get { return tapWordBallRemainNum; } set { tapWordBallRemainNum = value; } }
        public int FantasyDreamWordBallNum { get { return fantasyWordBallNum; } set { fantasyWordBallNum = value; } }
        public int FantasyRank { get { return fantasyRank; } set { fantasyRank = value; } }
        public int FantasyCategory { get { return fantasyCategory; } set { fantasyCategory = value; } }
        public GameDataStorage.FantasyTextImage FantasyImageIndex { get { return fantasyImageIndex; } set { fantasyImageIndex = value; } }
        public ReactiveProperty<bool> IsActiveBoost { get { return isActiveBoost; } set { isActiveBoost = value; } }
        public ReactiveProperty<bool> IsActiveAdBoost { get { return isActiveAdBoost; } set { isActiveAdBoost = value; } }
        public bool IsPlayGatherSE { get { return isPlayGatherSE; } set { isPlayGatherSE = value; } }
        public int TapWordBallCountForDream { get { return tapWordBallCountForDream; } set { tapWordBallCountForDream = value; } }
        public bool IsActiveDreamAppear { get { return isActiveDreamAppear; } set { isActiveDreamAppear = value; } }
        public bool IsActiveDreamTapAppear { get { return isActiveDreamTapAppear; } set { isActiveDreamTapAppear = value; } }
        public bool IsActiveDreamWaitTap { get { return isActiveDreamWaitTap; } set { isActiveDreamWaitTap = value; } }
        public double DreamAppearElapsedTime { get { return dreamAppearElapsedTime; } set { dreamAppearElapsedTime = value; } }
        public double DreamAppearTime { get { return dreamAppearTime; } set { dreamAppearTime = value; } }
        public int AdRewardBoostCount { get { return adRewardBoostCount; } set { adRewardBoostCount = value; } }

        public BigInteger GetTotalAutoProduction { get { return totalAutoProduction; } }
        public BigInteger GetTotalTapProduction { get { return totalTapProduction; } }
        public BigInteger GetDreamProduction { get { return dreamProduction; } }
        public GameTimer TapRecoveryTimer { get { return tapRecoveryTimer; } }
        public GameTimer BoostTimer { get { return boostTimer; } }
        public GameTimer AdBoostTimer { get { return adBoostTimer; } }
        public GameTimer DreamAppearTimer { get { return dreamAppearTimer; } }
        public GameTimer DreamOmenTimer { get { return dreamOmenTimer; } }
        public GameTimer DreamWaitTapTimer { get { return dreamWaitTapTimer; } }
        #endregion Property

        #region Method
        /// <summary>
        /// Stores the current Utility.GetTime value; it is saved and reloaded through
        /// TimeConsistency.
        /// </summary>
        public void NotifyClothesTapped()
        {
            clothesTapLastTime = Utility.GetTime();
        }

        /// <summary>
        /// Sums the tap production of owned clothes. It then applies the TapProduction effect with
        /// the current normal-boost flag and GameData's ad boost type, and mirrors the result into
        /// RecordData.TapPointPerOne.
        /// </summary>
        public void CalcTotalTapProduction()
        {
            BigInteger classProduction = CalcTotalProduction(false);
            FriendData.Effect effect = FriendData.Effect.TapProduction;
            totalTapProduction = SingletonMonoBehaviour<GameData>.Instance.CalcEffectedValue(classProduction, effect, isActiveBoost.Value, SingletonMonoBehaviour<GameData>.Instance.AdBoostType);
            SingletonMonoBehaviour<GameData>.Instance.RecordData.TapPointPerOne = totalTapProduction;
        }

        /// <summary>
        /// Recomputes auto production first, so the dream value follows the latest clothes and
        /// boost state. The dream effect is then applied with no boost and AdBoostType.None, though
        /// its input already carries any boost applied in CalcTotalAutoProduction.
        /// </summary>
        public void CalcDreamProduction()
        {
            CalcTotalAutoProduction();
            BigInteger nowProduction = GetTotalAutoProduction;
            FriendData.Effect effect = FriendData.Effect.DreamProduction;
            dreamProduction = SingletonMonoBehaviour<GameData>.Instance.CalcEffectedValue(nowProduction, effect, false, GameDataStorage.AdBoostType.None);
        }

        /// <summary>
        /// Same pattern as the tap total, but with auto production values and the AutoProduction
        /// effect, written to RecordData.AutoPointPerOne.
        /// </summary>
        public void CalcTotalAutoProduction()
        {
            BigInteger classProduction = CalcTotalProduction(true);
            FriendData.Effect effect = FriendData.Effect.AutoProduction;
            totalAutoProduction = SingletonMonoBehaviour<GameData>.Instance.CalcEffectedValue(classProduction, effect, isActiveBoost.Value, SingletonMonoBehaviour<GameData>.Instance.AdBoostType);
            SingletonMonoBehaviour<GameData>.Instance.RecordData.AutoPointPerOne = totalAutoProduction;
        }

        /// <summary>
        /// Adds production to the held amount and to the lifetime total, capping each at
        /// GameData.ProductionCountMax after the add. For example, with a cap of 1000, a hold of
        /// 950 and production of 100, the hold becomes 1000.
        /// </summary>
        public void GatherProduction(BigInteger production, GameDataStorage.ProductionType type)
        {
            RecordData recordData = SingletonMonoBehaviour<GameData>.Instance.RecordData;
            SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction += production;
            SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction = CheckProductionCountMax(SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction);

            recordData.TotalProduction += production;
            recordData.TotalProduction = CheckProductionCountMax(recordData.TotalProduction);

            // The best hold only ever rises. It is compared against the already capped hold, so it
            // cannot exceed the cap either.
            if (recordData.BestHoldProduction < SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction)
            {
                recordData.BestHoldProduction = SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction;
                recordData.BestHoldProduction = CheckProductionCountMax(recordData.BestHoldProduction);
            }

            // Only tap gathers add to the tap-specific record; other types affect just the shared
            // totals.
            if (type == GameDataStorage.ProductionType.ProductionTypeTap)
            {
                recordData.TapProduction += production;
                recordData.TapProduction = CheckProductionCountMax(recordData.TapProduction);
            }

            isPlayGatherSE = true;
        }

        /// <summary>
        /// Returns without effect when either boost is running, so a normal boost cannot stack on
        /// an ad boost. A new boost always starts from zero elapsed time, tells GameData the boost
        /// inducement has ended, and switches the BGM.
        /// </summary>
        public void BoostStart()
        {
            if (isActiveBoost.Value) { return; }
            if (isActiveAdBoost.Value) { return; }
            isActiveBoost.Value = true;
            boostElapsedTime = 0;
            boostTimer.StartNow(boostElapsedTime);
            SingletonMonoBehaviour<GameData>.Instance.CheckBoostInducementEnd(true);
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play("boost", 1, 1, 1, false);
        }
        /// <summary>
        /// Same guard as BoostStart. It is called from the AdBoostType observer after the timer's
        /// TargetTime has been chosen, so the duration depends on the ad type.
        /// </summary>
        public void AdBoostStart()
        {
            if (isActiveBoost.Value) { return; }
            if (isActiveAdBoost.Value) { return; }
            isActiveAdBoost.Value = true;
            adRewardBoostCount++;
            adBoostElapsedTime = 0;
            adBoostTimer.StartNow(adBoostElapsedTime);
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play("rewards", 1, 1, 1, true);
        }

        /// <summary>
        /// Copies the serialized fields as they stand. Call ApplicationPause first if the timers'
        /// current progress must be included, since the elapsed and start-time fields are only
        /// refreshed there.
        /// </summary>
        public void GameRulesDataSave(SaveData saveData)
        {
            saveData.tapWordBallRemainNum = tapWordBallRemainNum;
            saveData.tapWordBallRecoveryStartTime = tapWordBallRecoveryStartTime;
            saveData.isActiveDreamAppear = isActiveDreamAppear;
            saveData.isActiveDreamWaitTap = isActiveDreamWaitTap;
            saveData.dreamWaitTapStartTime = dreamWaitTapStartTime;
            saveData.dreamAppearElapsedTime = dreamAppearElapsedTime;
            saveData.dreamAppearTime = dreamAppearTime;
            saveData.boostElapsedTime = boostElapsedTime;
            saveData.adBoostElapsedTime = adBoostElapsedTime;
            saveData.isActiveBoost = isActiveBoost.Value;
            saveData.isActiveAdBoost = isActiveAdBoost.Value;
            saveData.clothesTapLastTime = clothesTapLastTime;
            saveData.tapWordBallCountForDream = tapWordBallCountForDream;
            saveData.isActiveDreamTapAppear = isActiveDreamTapAppear;
            saveData.adRewardBoostCount = adRewardBoostCount;
        }

        /// <summary>
        /// Restores state from SaveData and treats sentinel values as unset: a tap ball count of -1
        /// means full, and a start time of 0 means now.
        /// </summary>
        public void GameRulesDataLoad(SaveData saveData)
        {
            double currentTime = Utility.GetTime();
            float dreamFirstTime = UnityEngine.Random.Range(
                SingletonMonoBehaviour<GameData>.Instance.Storage.dreamFirstAppearTimeMin,
                SingletonMonoBehaviour<GameData>.Instance.Storage.dreamFirstAppearTimeMax
            );

            // For example, with tapWordBallMax 10 a saved -1 loads as 10, while a saved 0 stays 0.
            tapWordBallRemainNum = saveData.tapWordBallRemainNum == -1 ?
                SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallMax : saveData.tapWordBallRemainNum;

            // Saved times other than 0 pass through Utility.TimeConsistency before use.
            tapWordBallRecoveryStartTime = saveData.tapWordBallRecoveryStartTime == 0 ?
                currentTime : Utility.TimeConsistency(saveData.tapWordBallRecoveryStartTime);

            isActiveDreamAppear = saveData.isActiveDreamAppear;
            isActiveDreamWaitTap = saveData.isActiveDreamWaitTap;

            dreamWaitTapStartTime = saveData.dreamWaitTapStartTime == 0 ?
                currentTime : Utility.TimeConsistency(saveData.dreamWaitTapStartTime);

            dreamAppearElapsedTime = saveData.dreamAppearElapsedTime;
            // A saved 0 is replaced by a random time between the storage's first-appear minimum
            // and maximum.
            dreamAppearTime = saveData.dreamAppearTime == 0 ? dreamFirstTime : saveData.dreamAppearTime;

            boostElapsedTime = saveData.boostElapsedTime;
            adBoostElapsedTime = saveData.adBoostElapsedTime;
            // RestartBoostTimer reads these flags together with the elapsed times loaded just
            // above to resume a boost.
            isActiveBoost.Value = saveData.isActiveBoost;
            isActiveAdBoost.Value = saveData.isActiveAdBoost;

            // Unlike the other times, this one has no 0 check and always goes through
            // TimeConsistency.
            clothesTapLastTime = Utility.TimeConsistency(saveData.clothesTapLastTime);

            tapWordBallCountForDream = saveData.tapWordBallCountForDream;
            isActiveDreamTapAppear = saveData.isActiveDreamTapAppear;
            adRewardBoostCount = saveData.adRewardBoostCount;
        }

        /// <summary>
        /// Sums auto or tap production over the first clothesValidMax entries of ClothesDataArray,
        /// skipping clothes that are not owned. The array must hold at least that many entries.
        /// With none owned, the result is 0.
        /// </summary>
        public BigInteger CalcTotalProduction(bool isAuto)
        {
            BigInteger total = 0;
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax; ++i)
            {
                ClothesData data = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[i];
                if (!data.Have.Value) { continue; }
                total += isAuto ? data.AutoProduction : data.TapProduction;
            }

            return total;
        }

        /// <summary>
        /// Copies live timer progress into the serialized fields so that a following save captures
        /// it. It then restarts the active boost timers from now, with that elapsed time folded in.
        /// </summary>
        public void ApplicationPause()
        {
            boostElapsedTime = boostTimer.ElapsedTime;
            adBoostElapsedTime = adBoostTimer.ElapsedTime;
            // Recovery and dream wait-tap keep their start time, so time away still counts toward
            // them. Boost and dream appear keep only their elapsed time.
            tapWordBallRecoveryStartTime = tapRecoveryTimer.StartTime;
            dreamAppearElapsedTime = dreamAppearTimer.ElapsedTime;
            dreamWaitTapStartTime = dreamWaitTapTimer.StartTime;

            RestartBoostTimer();
        }

        /// <summary>
        /// Restarts active boost timers from now with the elapsed time captured at pause, so the
        /// paused interval does not count against a boost. For example, a 600 s boost paused at 200
        /// s resumes with 400 s left.
        /// </summary>
        public void ApplicationUnPause()
        {
            RestartBoostTimer();
        }
        #endregion

        #region PrivateMethod
        /// <summary>
        /// BoostSetting and AdBoostSetting each call RestartBoostTimer. The second call runs after
        /// adBoostTimer's TargetTime is set, so that timer's finished state is recomputed before
        /// its IsFinished subscription.
        /// </summary>
        private void Start()
        {
            BoostSetting();
            AdBoostSetting();
            RecoverySetting();
        }

        /// <summary>
        /// Caps only from above; values below the cap, including negatives, pass unchanged.
        /// </summary>
        private BigInteger CheckProductionCountMax(BigInteger target)
        {
            if (target > SingletonMonoBehaviour<GameData>.Instance.ProductionCountMax)
            {
                return SingletonMonoBehaviour<GameData>.Instance.ProductionCountMax;
            }

            return target;
        }

        /// <summary>
        /// Sets the duration, resumes a boost restored as active, ticks the timer each frame only
        /// while the boost is active, and ends the boost when the timer reports finished.
        /// </summary>
        private void BoostSetting()
        {
            boostTimer.TargetTime = SingletonMonoBehaviour<GameData>.Instance.Storage.boostTime;
            RestartBoostTimer();

            this.UpdateAsObservable()
                .Where(_ => isActiveBoost.Value)
                .Subscribe(_ =>
                {
                    boostTimer.Update();
                })
                .AddTo(this);

            // A ReactiveProperty pushes its current value on subscription, so a restored boost
            // whose time has already run out ends as soon as this subscribes.
            boostTimer.IsFinished
                .Where(value => value == true)
                .Subscribe(_ =>
                {
                    isActiveBoost.Value = false;
                    SingletonMonoBehaviour<BGMPlayer>.Instance.Play("normal", 1, 1, 1, true);
                })
                .AddTo(this);
        }

        private void AdBoostSetting()
        {
            adBoostTimer.TargetTime = SingletonMonoBehaviour<GameData>.Instance.Storage.adRewardBoostTime;
            RestartBoostTimer();

            // ObserveEveryValueChanged checks GameData.AdBoostType every frame and emits when it
            // changes. None is filtered out, so only a switch to an ad type starts an ad boost.
            // Every type other than Normal gets the rare duration.
            this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<GameData>.Instance.AdBoostType)
                .Where(adType => adType != GameDataStorage.AdBoostType.None)
                .Subscribe(adType =>
                {
                    if (adType == GameDataStorage.AdBoostType.Normal)
                    {
                        adBoostTimer.TargetTime = SingletonMonoBehaviour<GameData>.Instance.Storage.adRewardBoostTime;
                    }
                    else
                    {
                        adBoostTimer.TargetTime = SingletonMonoBehaviour<GameData>.Instance.Storage.adRewardRareBoostTime;
                    }
                    AdBoostStart();
                })
                .AddTo(this);

            this.UpdateAsObservable()
                .Where(_ => isActiveAdBoost.Value)
                .Subscribe(_ =>
                {
                    adBoostTimer.Update();
                })
                .AddTo(this);

            // Schedules the next ad boost and resets AdBoostType to None before clearing the
            // active flag. The observer above ignores None, so this reset does not start another
            // boost.
            adBoostTimer.IsFinished
                .Where(value => value == true)
                .Subscribe(_ =>
                {
                    SingletonMonoBehaviour<GameData>.Instance.SetAdBoostNextTime();
                    SingletonMonoBehaviour<GameData>.Instance.AdBoostType = GameDataStorage.AdBoostType.None;
                    isActiveAdBoost.Value = false;
                    SingletonMonoBehaviour<BGMPlayer>.Instance.Play("normal", 1, 1, 1, true);
                })
                .AddTo(this);
        }

        /// <summary>
        /// Resumes recovery from the saved start time so time away is counted, then ticks once so
        /// IsFinished reflects that time before the subscription below sees it.
        /// </summary>
        private void RecoverySetting()
        {
            tapRecoveryTimer.TargetTime = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallRecoveryTime;
            tapRecoveryTimer.Start(tapWordBallRecoveryStartTime, 0);
            tapRecoveryTimer.Update();

            tapRecoveryTimer.IsFinished
                .Where(value => value == true)
                .Subscribe(_ =>
                {
                    // recoveryCount caps how many intervals are credited at once; for example,
                    // tapWordBallMax 10 and tapWordBallRecoveryNum 2 give 5. With 3.4 intervals
                    // elapsed, repeatCount is 3, which adds 6 balls, and the total is then capped
                    // at 10.
                    int recoveryCount = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallMax / SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallRecoveryNum;
                    int repeatCount = tapRecoveryTimer.GetRepeatCount();
                    repeatCount = Utility.Clamp(repeatCount, 0, recoveryCount);
                    tapWordBallRemainNum += SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallRecoveryNum * repeatCount;
                    if (tapWordBallRemainNum > SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallMax)
                    {
                        tapWordBallRemainNum = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallMax;
                    }

                    // Restarting from now with zero saved time sets IsFinished back to false, and
                    // the next interval counts from this moment.
                    tapRecoveryTimer.StartNow(0);
                })
                .AddTo(this);
        }

        /// <summary>
        /// Recovery ticks every frame whatever the state, unlike the boost timers, whose ticking is
        /// gated by their active flags.
        /// </summary>
        private void Update()
        {
            tapRecoveryTimer.Update();
            SingletonMonoBehaviour<GameData>.Instance.CheckNewIcon();
        }

        /// <summary>
        /// StartNow folds the given elapsed time into SaveElapsedTime and restarts the clock from
        /// now; inactive timers are left untouched.
        /// </summary>
        private void RestartBoostTimer()
        {
            if (isActiveBoost.Value)
            {
                boostTimer.StartNow(boostElapsedTime);
            }
            if (isActiveAdBoost.Value)
            {
                adBoostTimer.StartNow(adBoostElapsedTime);
            }
        }
        #endregion PrivateMethod
    }

    /// <summary>
    /// A stopwatch based on Utility.GetTime. Elapsed time is the previously saved time plus the
    /// time since StartTime, and IsFinished is recomputed only when Update or Start runs.
    /// </summary>
    public class GameTimer
    {
        public double StartTime { get; set; }
        public double TargetTime { get; set; }
        public double ElapsedTime { get; set; }
        public double SaveElapsedTime { get; set; }
        private ReactiveProperty<bool> isFinished = new ReactiveProperty<bool>();

        public GameTimer()
        {
            StartTime = 0;
            TargetTime = 0;
            ElapsedTime = 0;
            SaveElapsedTime = 0;
        }

        public ReactiveProperty<bool> IsFinished { get { return isFinished; } }
        public void StartNow(double savedElapsedTime = 0)
        {
            Start(Utility.GetTime(), savedElapsedTime);
        }

        /// <summary>
        /// A start time in the future is clamped to now, so the time counted since the start is
        /// never negative.
        /// </summary>
        public void Start(double startTime, double savedElapsedTime = 0)
        {
            double currentTime = Utility.GetTime();
            if (startTime > currentTime)
            {
                startTime = currentTime;
            }

            StartTime = startTime;
            ElapsedTime = 0;
            SaveElapsedTime = savedElapsedTime;
            Update();
        }

        public void Update()
        {
            // For example, with SaveElapsedTime 100 and a start 200 s ago, ElapsedTime is 300;
            // with TargetTime 600, IsFinished is false.
            ElapsedTime = SaveElapsedTime + Utility.GetTime() - StartTime;
            // 目標時間を超えているか？
            isFinished.Value = (ElapsedTime >= TargetTime);
        }

        // 目標時間を何分割されているか
        public int GetRepeatCount()
        {
            // Whole target periods elapsed, truncated: an elapsed 1250 with a target of 600 gives
            // 2.
            return (int)(ElapsedTime / TargetTime);
        }

        public double GetRemainTime()
        {
            // Clamped between 0 and TargetTime, so an overrun gives 0.
            return Utility.Clamp(TargetTime - ElapsedTime, 0, TargetTime);
        }
    }
}
