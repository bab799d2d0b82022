/*
 * Builds and drives an in-game debug menu that exists only in debug builds. Three toggle buttons
 * show or hide a scrolling panel of action buttons, a live status text and a play-time text. Each
 * panel's content is built or subscribed on its first open, tracked by the newCreate flags, and
 * later clicks only flip visibility. The two status texts are rebuilt every frame into reused
 * StringBuilders from the GameData and GameRulesData singletons. Two exclusive flags, set by panel
 * buttons, gate timer streams that simulate taps, gather word balls and order clothes, and every
 * subscription is bound to this component with AddTo.
 */
using System;
using System.Numerics;
using System.Text;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu {
    public class DebugControl : MonoBehaviour {

        private enum DebugType {
            Utility,
            Clothes
        }

        [SerializeField] private AnimationPrefabData animationPrefabData;
        [SerializeField] private GameObject debugTextObject;
        [SerializeField] private GameObject debugScrollObject;
        [SerializeField] private GameObject debugPlayTimeTextObject;
        [SerializeField] private ExpansionButton debugTextButton;
        [SerializeField] private ExpansionButton debugScrollButton;
        [SerializeField] private ExpansionButton debugPlayTimeTextButton;
        [SerializeField] private TextMeshProUGUI debugText;
        [SerializeField] private TextMeshProUGUI debugPlayTimeText;
        [SerializeField] private WordBallEmitter wordBallEmitter;
        [SerializeField] private WordBallControl wordBallControl;
        [SerializeField] private AnimationManager animationManager;
        /// <summary>
        /// Prefab instantiated for every generated button; it must carry a DebugNode component,
        /// because the GetComponent&lt;DebugNode&gt;() result is used directly.
        /// </summary>
        [SerializeField] private GameObject debugButton;
        /// <summary>
        /// Parents for the generated buttons: utility actions, clothes unlocks and animation picks.
        /// </summary>
        [SerializeField] private Transform utilityDebugContent;
        [SerializeField] private Transform clothesDebugContent;
        [SerializeField] private Transform animationDebugContent;
        /// <summary>
        /// Level step buttons for the current clothes; their listeners are only added when the
        /// scroll panel is first built.
        /// </summary>
        [SerializeField] private ExpansionButton plusButton;
        [SerializeField] private ExpansionButton minusButton;

        /// <summary>
        /// Current visibility of each panel, flipped on every click of its toggle button and
        /// applied with SetActive.
        /// </summary>
        private bool isDebugScrollActive = false;
        private bool isDebugTextActive = false;
        private bool isDebugPlayTimeTextActive = false;
        /// <summary>
        /// Set on the first click of each toggle, so that panel's one-time setup (button creation
        /// or per-frame refresh subscription) runs only once.
        /// </summary>
        private bool newCreateDebugScroll = false;
        private bool newCreateDebugText = false;
        private bool newCreateDebugPlayTimeText = false;

        /// <summary>
        /// Turning one of these on from the scroll panel clears the other, and both may be off; the
        /// interval streams also check both flags.
        /// </summary>
        private bool autoTapSystem = false;
        private bool autoPlaySystem = false;
        
        /// <summary>
        /// Reused for every per-frame rebuild and cleared at the start of each one, so each rebuild
        /// starts empty.
        /// </summary>
        private StringBuilder utilityText = new StringBuilder();
        private StringBuilder playTimeText = new StringBuilder();

        void Start() {
            // In non-debug builds the whole GameObject is destroyed, and the return skips all
            // wiring, so no subscription is ever made.
            if (!Debug.isDebugBuild) {
                Destroy(gameObject);
                return;
            }
            
            // Wiring waits one frame, after the referenced buttons and singletons have run their
            // own Start.
            Observable
                .NextFrame()
                .Subscribe(_=>{
                    debugScrollButton.AddListener(OnClickDebugScrollButton);
                    debugTextButton.AddListener(OnClickDebugTextButton);
                    debugPlayTimeTextButton.AddListener(OnClickDebuTextPlay);
                    // Panels start hidden, because the three visibility flags start false.
                    debugScrollObject.SetActive(isDebugScrollActive);
                    debugTextObject.SetActive(isDebugTextActive);
                    debugPlayTimeTextObject.SetActive(isDebugPlayTimeTextActive);
                    // Turning off raycast target keeps the status text from blocking taps on the
                    // UI behind it.
                    debugText.raycastTarget = false;
                    // Both auto-input streams start here and live as long as this component; they
                    // only act while their flag is set.
                    SetObservableAutoTapSystem();
                    SetObservableAutoPlaySystem();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Rebuilds the multi-line status text from live game state; it runs every frame once the
        /// text panel has been opened, and each AddText call adds one line.
        /// </summary>
        private void UpdateUtilityText() {
            utilityText.Clear();

            var canGetWordBalls = wordBallEmitter.GetCanGatherWordBallNum();
            var activeWordBalls = wordBallEmitter.GetActiveWordBallNum();
            var maxWordBalls = SingletonMonoBehaviour<GameData>.Instance.WordBallDataArray.Length;
            
            // Format d3 zero-pads to three digits, so 7 prints as 007; larger values print in
            // full.
            AddText(utilityText, $"wordballs: {canGetWordBalls:d3} / {activeWordBalls:d3} / {maxWordBalls:d3}");

            // Time since the auto word ball cycle started, on the same Utility.GetTime clock as
            // AutoWordBallStartTime.
            var currentTime = Utility.GetTime() - wordBallControl.AutoWordBallStartTime;
            // The remaining time is held between 0 and the interval. With an interval of 30 and 12
            // elapsed it shows 18.00, and with 40 elapsed it shows 0.00 rather than a negative
            // value.
            var reminTime = Utility.Clamp(SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallInterval - currentTime, 0d, SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallInterval);
            var nextGetNum = SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallNum;
            AddText(utilityText, $"autoWordBall: {nextGetNum:d2}, {reminTime:f2}");

            AddText(utilityText, "chara animation text");
        
            var currentClothesIndex = SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value;
            // The current clothes index is used without a check, so it must be valid for
            // ClothesDataArray.
            var currentClothesData = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[currentClothesIndex];
            var currentLevel = currentClothesData.Level.Value;
            var currentAutoProduction = Utility.ToCommaValueStr(currentClothesData.AutoProduction);
            var currentTapProduction = Utility.ToCommaValueStr(currentClothesData.TapProduction);
            var currentLevelUpAmount = Utility.ToCommaValueStr(currentClothesData.LevelUpAmount);
            var currentLevelUpEffectedAmount = Utility.ToCommaValueStr(currentClothesData.LevelUpEffectedAmount);
            var currentFriendEffect = SingletonMonoBehaviour<GameData>.Instance.GetFriendEffectRate(FriendData.Effect.ClothesLevelUp);

            // The index is printed twice, once plain and once after the cat prefix.
            AddText(utilityText, $"clothesInfo: Idx={currentClothesIndex:d2}, No=cat{currentClothesIndex:d2}, Lv: {currentLevel:d3}");
            AddText(utilityText, $"clothesAutoProd: {currentAutoProduction}");
            AddText(utilityText, $"clothesTapProd: {currentTapProduction}");
            AddText(utilityText, $"clothesLevelUp: {currentLevelUpAmount}, {currentLevelUpEffectedAmount}, ({currentFriendEffect:f2}%)");
            
            var gameRules = SingletonMonoBehaviour<GameRulesData>.Instance;
            // These two calls run before the GetTotalAutoProduction and GetTotalTapProduction
            // reads below; keep that order when moving lines.
            gameRules.CalcTotalAutoProduction();
            gameRules.CalcTotalTapProduction();
            
            // The argument picks which total is shown: true for the auto line and false for the
            // tap line, each printed next to its stored value.
            var total = Utility.ToCommaValueStr(gameRules.CalcTotalProduction(true));
            var totalAuto = Utility.ToCommaValueStr(gameRules.GetTotalAutoProduction);
            var rateAuto = SingletonMonoBehaviour<GameData>.Instance.GetFriendEffectRate(FriendData.Effect.AutoProduction);
            var totalTap = Utility.ToCommaValueStr(gameRules.CalcTotalProduction(false));
            var totalTapValue = Utility.ToCommaValueStr(gameRules.GetTotalTapProduction);
            var rateTap = SingletonMonoBehaviour<GameData>.Instance.GetFriendEffectRate(FriendData.Effect.TapProduction);
            // The boost rate reads as 0 whenever no boost is active, so both production lines then
            // show 0.0% for it.
            var rateBoost = gameRules.IsActiveBoost.Value ? SingletonMonoBehaviour<GameData>.Instance.GetBoostEffectRate() : 0;
            var rateWordBall = SingletonMonoBehaviour<GameData>.Instance.GetWordBallAdditionRate();
            
            AddText(utilityText, $"totalAutoProd: {total}, {totalAuto} ({rateAuto:f1}% x {rateBoost:f1}% x {rateWordBall:f0})");
            AddText(utilityText, $"totalTapProd: {totalTap}, {totalTapValue} ({rateTap:f1}% x {rateBoost:f1}% x {rateWordBall:f0})");

            var elapsedTime = Utility.GetTime() - gameRules.ClothesTapLastTime;
            var remainTime = gameRules.TapRecoveryTimer.GetRemainTime();
            var currentNum = gameRules.TapWordBallRemainNum;
            var maxNum = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallMax;
            var recoveryNum = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallRecoveryNum;
            
            AddText(utilityText, $"charaLastTapElapesedTime: {elapsedTime:f2}");
            // Shows the remaining tap word balls against the stored maximum, then the recovery
            // amount and the seconds left on the recovery timer.
            AddText(utilityText, $"tapWordBall: {currentNum:d3}/{maxNum:d3} (recovery: {recoveryNum:d2}, {remainTime:f2} s)");

            var boostRemainTime = gameRules.BoostTimer.GetRemainTime();
            var isActiveBoost = gameRules.IsActiveBoost;
            var showBoostTime = SingletonMonoBehaviour<GameData>.Instance.CalcShowBoostTime();
            
            AddText(utilityText, $"boost: {isActiveBoost}, {boostRemainTime:f2} s, showTime ={showBoostTime:f2}");

            var adBoostRemainTime = gameRules.AdBoostTimer.GetRemainTime();
            var isActiveAdBoost = gameRules.IsActiveAdBoost;
            var showAdBoostTime = SingletonMonoBehaviour<GameData>.Instance.CalcShowAdBoostTime();
            var adBoostType = SingletonMonoBehaviour<GameData>.Instance.AdBoostType;
            
            AddText(utilityText, $"adBoost: {isActiveAdBoost}, {adBoostRemainTime:f2} s, showTime {showAdBoostTime:f2}s, type = {adBoostType}");
            
            // The dream line reuses the already formatted auto total string.
            var dreamProduction = totalAuto;
            var dreamValue = Utility.ToCommaValueStr(gameRules.GetDreamProduction);
            var dreamEffectRate = SingletonMonoBehaviour<GameData>.Instance.GetFantasyProductionEffectRate();
            
            var isActiveDreamAppear = gameRules.IsActiveDreamAppear;
            var isActiveDreamTapAppear = gameRules.IsActiveDreamTapAppear;
            var isActiveDreamWait = gameRules.IsActiveDreamWaitTap;
            var dreamTapAppearEffectRate = SingletonMonoBehaviour<GameData>.Instance.GetFantasyTapAppearEffectRate();

            var dreamWordBall = gameRules.TapWordBallCountForDream;
            var dreamWordBallMax = SingletonMonoBehaviour<GameData>.Instance.Storage.dreamTapAppearWordBallNum;
            
            var activeDreamRemainTime = gameRules.DreamAppearTimer.GetRemainTime();
            var activeDreamOmenRemainTime = gameRules.DreamOmenTimer.GetRemainTime();
            var activeDreamWaitRemainTime = gameRules.DreamWaitTapTimer.GetRemainTime();
            
            AddText(utilityText, $"dreamProd: {dreamProduction}, {dreamValue} ({dreamEffectRate:f1}%)");
            AddText(utilityText, $"dreamApper: {isActiveDreamAppear}, {activeDreamRemainTime:f2} s ({activeDreamOmenRemainTime:f2} s)");
            AddText(utilityText, $"dreamtapApper: {isActiveDreamTapAppear}, {dreamTapAppearEffectRate:f1}%, {dreamWordBall:d3}/{dreamWordBallMax:d3}");
            AddText(utilityText, $"dreamWaitTap: {isActiveDreamWait}, {activeDreamWaitRemainTime:f2} s");

            // AddOnStates is indexed by the enum value cast to int, so the enum order must match
            // the array layout.
            var addState = SingletonMonoBehaviour<GameData>.Instance.AddOnStates[(int)GameDataStorage.AddOn.WordBallAddition];
            AddText(utilityText, $"addOnWordBallAdd: {addState}");

            // The finished string is assigned once per rebuild.
            debugText.text = utilityText.ToString();
        }

        /// <summary>
        /// Rebuilds the play-time panel. It shows the total time since the recorded start, then one
        /// line per clothes and one per friend, each with the time it opened and the gap since the
        /// previous entry.
        /// </summary>
        private void UpdatePlayTimeText() {
            playTimeText.Clear();

            var debugData = SingletonMonoBehaviour<GameData>.Instance.GetDebugOnlyData;
            
            // debugData.ElapsedTime serves as the starting timestamp here; the difference is
            // truncated to whole seconds before formatting.
            var elapsedTime = (long)(Utility.GetTime() - debugData.ElapsedTime);
            var timerData = GetTimerTime(elapsedTime);
            AddText(playTimeText, $"elapsedTime = {timerData.hour:d2}:{timerData.minutes:d2}:{timerData.second:d2}");

            for (var i = 0; i < debugData.OpenTimeClothes.Length; ++i) {
                // Times before the start, or out of order, are clamped to zero. Example: with a
                // start of 100 and open times of 160 and 3760, elapsed shows 00:01:00 and
                // 01:01:00, and diff shows 00:00:00 for the first entry and 01:00:00 for the
                // second.
                var elapsed = debugData.OpenTimeClothes[i] - debugData.ElapsedTime;
                var diff = i == 0 ? 0 : debugData.OpenTimeClothes[i] - debugData.OpenTimeClothes[i - 1];
                elapsed = elapsed < 0 ? 0 : elapsed;
                diff = diff < 0 ? 0 : diff;
                var elapsedData = GetTimerTime(elapsed);
                var diffData = GetTimerTime(diff);
                AddText(playTimeText, $"clothes{i + 1:d2} :: elapsedTime = {elapsedData.hour:d2}:{elapsedData.minutes:d2}:{elapsedData.second:d2} :: diff = {diffData.hour:d2}:{diffData.minutes:d2}:{diffData.second:d2}");
            }

            // Same layout as the clothes loop, over the friend open times.
            for (var i = 0; i < debugData.OpenTimeFriend.Length; ++i) {
                var elapsed = debugData.OpenTimeFriend[i] - debugData.ElapsedTime;
                var diff = i == 0 ? 0 : debugData.OpenTimeFriend[i] - debugData.OpenTimeFriend[i - 1];
                elapsed = elapsed < 0 ? 0 : elapsed;
                diff = diff < 0 ? 0 : diff;
                var elapsedData = GetTimerTime(elapsed);
                var diffData = GetTimerTime(diff);
                AddText(playTimeText, $"friend{i + 1:d2} :: elapsedTime = {elapsedData.hour:d2}:{elapsedData.minutes:d2}:{elapsedData.second:d2} :: diff = {diffData.hour:d2}:{diffData.minutes:d2}:{diffData.second:d2}");
            }

            debugPlayTimeText.text = playTimeText.ToString();
        }

        /// <summary>
        /// Hours, minutes and seconds split from a count of seconds, for display.
        /// </summary>
        private struct TimeData {
            public int hour;
            public int minutes;
            public int second;
        }

        /// <summary>
        /// Splits seconds into whole hours, minutes and seconds by repeated division and
        /// subtraction, dropping fractions. Example: 3725.4 gives hour 1 leaving 125.4, then
        /// minutes 2 leaving 5.4, then second 5. Hours are not capped at 24.
        /// </summary>
        private TimeData GetTimerTime(double elapsedTime) {
            TimeData result = new TimeData();
            
            var hour = (long)(elapsedTime / 3600.0f);
            elapsedTime -= hour * 60 * 60;

            var minutes = (long)(elapsedTime / 60.0f);
            elapsedTime -= minutes * 60;

            var second = (long)elapsedTime;

            result.hour = (int)hour;
            result.minutes = (int)minutes;
            result.second = (int)second;
            
            return result;
        }

        /// <summary>
        /// Every entry ends with a line break, so each call is one display line.
        /// </summary>
        private void AddText(StringBuilder builder, string text) {
            builder.AppendLine(text);
        }

        /// <summary>
        /// Builds every button of the scroll panel. It is called once, from the first click of the
        /// scroll toggle, so none of these buttons or their per-frame colour updates exist before
        /// that.
        /// </summary>
        private void CreateDebugScroll() {
            // Steps the current clothes level by +1 or -1, wrapping at the limits as
            // OnClickClothesLevelChange does.
            plusButton.AddListener(() => { OnClickClothesLevelChange(1); });
            minusButton.AddListener(() => { OnClickClothesLevelChange(-1); });
            
            { // 自動プレイ
                CreateButton("自動プレイ", utilityDebugContent, () => {
                    // Turning auto-play on switches auto-tap off; turning it off leaves both off.
                    autoPlaySystem = !autoPlaySystem;
                    if (autoPlaySystem) {
                        autoTapSystem = false;
                    }
                });
            }
            
            { // 自動タップ
                CreateButton("自動タップ", utilityDebugContent, () => {
                    autoTapSystem = !autoTapSystem;
                    if (autoTapSystem) {
                        autoPlaySystem = false;
                    }
                });
            }

            // This button is only created if WordBall.IsEnableDebugText is true when the panel is
            // built.
            if (WordBall.IsEnableDebugText) {
                CreateButton("言玉量表示", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.IsShowWordBallAmount.Value = !SingletonMonoBehaviour<GameData>.Instance.IsShowWordBallAmount.Value;
                });
            }

            { // ブースト
                CreateButton("Boost", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameRulesData>.Instance.BoostStart();
                });
            }

            { // 生産量
                CreateButton("生産量+", utilityDebugContent, () => {
                    // Each click adds 10^15 to the held production.
                    SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction += 1000000000000000;
                });
            }

            { // リセット
                CreateButton("Reset", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.DebugGameDataReset();
                    // DebugRemake on the animation manager follows each of the three data rewrites
                    // here and below.
                    animationManager.DebugRemake();
                });
            }

            { // 共通データ最大値(1)
                CreateButton("Max1", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.SetMaxData(1);
                    animationManager.DebugRemake();
                });
            }

            { // ローカル最大値(2)
                CreateButton("Max2", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.SetMaxData(2);
                    animationManager.DebugRemake();                    
                });
            }

            {// 広告
                CreateButton("広告", utilityDebugContent, () => {
                    Debug.Log("実装待ち");
                });
            }

            {// 配達時間操作
                CreateButton("服配達時間を1にする", utilityDebugContent, () => {
                    // Skips the delivery time for every clothes index below clothesValidMax, then
                    // toggles the instant-delivery flag, so a second click turns that flag back
                    // off.
                    for (var i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax; ++i) {
                        SingletonMonoBehaviour<GameData>.Instance.DeliveryTimeSkip(i);
                    }
                    SingletonMonoBehaviour<GameData>.Instance.DebugDeliverClothesInstantly = !SingletonMonoBehaviour<GameData>.Instance.DebugDeliverClothesInstantly;
                });
            }

            {//ともだち作成時間操作
                CreateButton("ともだち作成時間を1にする", utilityDebugContent, () => {
                    for (var i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.friendValidMax; ++i) {
                        SingletonMonoBehaviour<GameData>.Instance.FriendMakeTimeSkip(i);
                    }
                    // Same pattern as the clothes delivery button, for friend creation times and
                    // the instant friend flag.
                    SingletonMonoBehaviour<GameData>.Instance.DebugInstantlyFriendMake = !SingletonMonoBehaviour<GameData>.Instance.DebugInstantlyFriendMake;
                });
            }

            { // 妄想
                CreateButton("妄想開始", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameRulesData>.Instance.DreamAppearTimer.TargetTime = 0.01f;
                });
            }

            {// 領域表示
                CreateButton("ShowArea", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.IsShowArea.Value = !SingletonMonoBehaviour<GameData>.Instance.IsShowArea.Value;
                });
            }

            {// 課金
                CreateButton("Addon1", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.PurchaseAddOn(GameDataStorage.AddOn.RemoveAds);
                });
                CreateButton("Addon2", utilityDebugContent, () => {
                    SingletonMonoBehaviour<GameData>.Instance.PurchaseAddOn(GameDataStorage.AddOn.WordBallAddition);
                });
            }
            
            for (var i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax; ++i) {
                // 服をアンロック
                var index = i;
                var buttonName = $"ClothesIdx{(index + 1):D2}";
                // The instantiated prefab must have a DebugNode on its root.
                var debugNode = Instantiate(debugButton, clothesDebugContent).GetComponent<DebugNode>();
                debugNode.DebugText.text = buttonName;
                debugNode.DebugButton.onClick.AddListener(() => {
                    SingletonMonoBehaviour<GameData>.Instance.DebugOpenClothes(index);
                });
                // アンロック済か判定
                this
                .UpdateAsObservable()
                .Subscribe(_ =>{
                    // Runs every frame for each button: owned clothes show opaque blue, the rest
                    // half-transparent black, and a null entry leaves the colour unchanged.
                    var clothesData = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index];
                    if (clothesData == null) {
                        return;
                    }
                    
                    var color = clothesData.Have.Value ? Color.blue : Color.black;
                    color.a = clothesData.Have.Value ? 1 : 0.5f;
                    
                    debugNode.DebugText.color = color;
                })
                .AddTo(this);
            }
            
            // Only the second character's animation set is listed, and the buttons are built once,
            // so later changes to that array are not reflected.
            var animationData = SingletonMonoBehaviour<GameData>.Instance.CharaAnimationDataArray[AnimationManager.UmekitiIndex].AnimationData;
            
            // One button per animation entry; clicking plays that entry by its index.
            for (var i = 0; i < animationData.Length; ++i) {
                var index = i;
                // Drops the first 7 characters of the prefab name; shorter names throw here.
                var buttonName = animationData[i].PrefabName.Substring(7);
                var debugNode = Instantiate(debugButton, animationDebugContent).GetComponent<DebugNode>();
                debugNode.DebugText.text = buttonName;
                debugNode.DebugButton.onClick.AddListener(() => {
                    animationManager.DebugStarSelectAnimation(index);
                });
                // アンロック済か判定
                this
                .UpdateAsObservable()
                .Subscribe(_ =>{
                    // Re-reads the array every frame. A null array leaves the colour as it is;
                    // otherwise an unlocked entry is opaque black and a locked one
                    // half-transparent red.
                    var charaAnimationData = SingletonMonoBehaviour<GameData>.Instance.CharaAnimationDataArray[AnimationManager.UmekitiIndex];
                    var array = charaAnimationData.AnimationData;
                    if (array == null) {
                        return;
                    }
                    var color = array[index].Unlock ? Color.black : Color.red;
                    color.a = array[index].Unlock ? 1 : 0.5f;
                    
                    debugNode.DebugText.color = color;
                })
                .AddTo(this);
            }
        }

        /// <summary>
        /// Instantiates one prefab button under the given parent, sets its label and forwards its
        /// clicks to the action.
        /// </summary>
        private void CreateButton(string text, Transform createParent, Action action) {
            var debugNode = Instantiate(debugButton, createParent).GetComponent<DebugNode>();
            debugNode.DebugText.text = text;
            debugNode.DebugButton.onClick.AddListener(() => { action.Invoke(); });
        }

        /// <summary>
        /// Steps the current clothes level by addLevel and wraps it: above clothesLevelMax becomes
        /// 1, and at or below clothesLevelMin becomes clothesLevelMax. Example with min 0 and max
        /// 100: 100 + 1 gives 1, while 1 - 1 gives 0, which becomes 100.
        /// </summary>
        private void OnClickClothesLevelChange(int addLevel) {
            var nextLv = (SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value].Level.Value + addLevel);
            if (nextLv > SingletonMonoBehaviour<GameData>.Instance.Storage.clothesLevelMax) { // 上限値を越えたら、最低値に設定
                nextLv = 1;
            }
            if (nextLv <= SingletonMonoBehaviour<GameData>.Instance.Storage.clothesLevelMin) { // 下限値を下回ったら、最大値に設定
                nextLv = SingletonMonoBehaviour<GameData>.Instance.Storage.clothesLevelMax;
            }

            // Writes back through SetClothesLevel for the same current index that was read above.
            int index = SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value;
            SingletonMonoBehaviour<GameData>.Instance.SetClothesLevel(index, nextLv);
        }


        /// <summary>
        /// The first click builds the panel's buttons before showing it; every click, the first
        /// included, toggles visibility.
        /// </summary>
        private void OnClickDebugScrollButton() {
            if (!newCreateDebugScroll) {
                newCreateDebugScroll = true;
                CreateDebugScroll();
            }
            isDebugScrollActive = !isDebugScrollActive;
            debugScrollObject.SetActive(isDebugScrollActive);
        }

        /// <summary>
        /// The first click draws the text at once, then subscribes a per-frame refresh. That
        /// refresh keeps running while the panel is hidden, since later clicks only change
        /// SetActive.
        /// </summary>
        private void OnClickDebugTextButton() {
            if (!newCreateDebugText) {
                newCreateDebugText = true;
                UpdateUtilityText();
                this
                    .UpdateAsObservable()
                    .Subscribe(_=> {UpdateUtilityText();})
                    .AddTo(this);
            }
            isDebugTextActive = !isDebugTextActive;
            debugTextObject.SetActive(isDebugTextActive);
        }
        
        
        /// <summary>
        /// Same pattern as the status text toggle, for the play-time text.
        /// </summary>
        private void OnClickDebuTextPlay() {
            if (!newCreateDebugPlayTimeText) {
                newCreateDebugPlayTimeText = true;
                UpdatePlayTimeText();
                this
                    .UpdateAsObservable()
                    .Subscribe(_=> {UpdatePlayTimeText();})
                    .AddTo(this);
            }
            isDebugPlayTimeTextActive = !isDebugPlayTimeTextActive;
            debugPlayTimeTextObject.SetActive(isDebugPlayTimeTextActive);
        }

        /// <summary>
        /// Every 10 ms, while auto-tap is on and auto-play is off, sends one character click to
        /// both the animation manager and the word ball control.
        /// </summary>
        private void SetObservableAutoTapSystem() {
            Observable
                .Interval(System.TimeSpan.FromMilliseconds(10))
                .Where(_=>autoTapSystem)
                .Where(_ => autoPlaySystem is false)
                .Subscribe(_ => {
                    animationManager.OnClickCharacter();
                    wordBallControl.OnClickChara();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Auto-play runs two streams, both gated on auto-play being on and auto-tap off: a 100 ms
        /// interval that clicks the character and gathers word balls, and a per-frame pass over the
        /// clothes.
        /// </summary>
        private void SetObservableAutoPlaySystem() {
            Observable
                .Interval(System.TimeSpan.FromMilliseconds(100))
                .Where(_=>autoTapSystem is false)
                .Where(_=>autoPlaySystem)
                .Subscribe(_ => {
                    animationManager.OnClickCharacter();
                    wordBallControl.OnClickChara();
                    wordBallEmitter.DebugAutoGatherWordBalls();
                })
                .AddTo(this);
            this
            .UpdateAsObservable()
            .Where(_=>autoTapSystem is false)
            .Where(_=>autoPlaySystem)
            .Subscribe(_=> {
                // On each frame, the first clothes is leveled while it is still at level 1. Any
                // clothes not yet owned is ordered when IsCanLevelUpClothes allows it and no
                // delivery is under way for it.
                var clothesDataArray = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray;
                for (int i = 0; i < clothesDataArray.Length; i++) {
                    var clothesDatum = clothesDataArray[i];
                    if (i == 0 && clothesDatum.Level.Value == 1 && SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpClothes(i)) {
                        SingletonMonoBehaviour<GameData>.Instance.LevelUpClothes(i);
                    }
                    // 服注文
                    if (clothesDatum.Have.Value == false && SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpClothes(i) 
                        && SingletonMonoBehaviour<GameData>.Instance.IsDeliveryClothes(i) is false) {
                        SingletonMonoBehaviour<GameData>.Instance.MakeClothes(i);
                    }
                }
            })
            .AddTo(this);
        }
    }
}
