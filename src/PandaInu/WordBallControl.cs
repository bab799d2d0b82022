/*
 * Spawns and collects word balls for character taps, fantasy taps, a repeating automatic check,
 * resume-from-background and excitement bursts, and restores saved balls at start. Start begins
 * the automatic timer and the gather input watchers at once, then one frame later restores saved
 * balls, adds resume balls and starts the tap-sound and tap-rate timers. Tap paths call
 * CalcAddWordBallNum with autoGather true, which has the emitter gather balls by the current
 * tapRate and returns the full request; the excite and auto paths pass false and are capped by
 * free active slots. tapCount, tapRate and isCharaTapSound are shared between the tap handlers and
 * the interval timers.
 */
using DG.Tweening;
using Firebase.Analytics;
using System;
using BigInteger = System.Numerics.BigInteger;
using System.Linq;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using static TelvaBex.PandaInu.GameDataStorage;

namespace TelvaBex.PandaInu
{
    public class WordBallControl : MonoBehaviour
    {
        [SerializeField]
        private WordBallEmitter wordBallEmitter;

        [SerializeField]
        private FantasyStateControl fantasyStateControl;

        [SerializeField]
        private GameObject tapArea;

        [SerializeField]
        private HomeControl homeControl;
        [SerializeField]
        private AnimationManager animationManager;

        /// <summary>
        /// Holds only the current excite burst; cleared before each new burst, so a new call
        /// cancels the unspawned rest of the previous one.
        /// </summary>
        CompositeDisposable groomingDisposables = new CompositeDisposable();
        /// <summary>
        /// Same role for the automatic batch started by AutoWordBallCheck.
        /// </summary>
        CompositeDisposable autoWordBallDisposables = new CompositeDisposable();
        /// <summary>
        /// Last pointer position in screen pixels with z forced to 10, compared in
        /// OnClickGatherWordBall to detect swipe movement.
        /// </summary>
        private Vector3 touchPosition = Vector3.zero;
        /// <summary>
        /// Seconds between re-arming isCharaTapSound, so the tap SE plays at most once per tick
        /// however fast the taps come.
        /// </summary>
        private float tapSoundInterval = 0.1f;
        /// <summary>
        /// Length in seconds of the window over which tapCount is turned into tapRate.
        /// </summary>
        private float tapRateTime = 1f;
        /// <summary>
        /// Countdown of moving frames; the swipe SE plays when it drops below zero and it is then
        /// reset to 34, so a continuous swipe plays it once per 35 moving frames.
        /// </summary>
        int swipeCount = 0;


        /// <summary>
        /// Set from Utility.GetTime when the automatic timer starts and again at every automatic
        /// check, so it marks the start of the current automatic interval.
        /// </summary>
        public double AutoWordBallStartTime { get { return autoWordBallStartTime; } }

        private double autoWordBallStartTime = 0;
        /// <summary>
        /// Armed by the sound timer and consumed by OnClickChara; false until that timer's first
        /// tick.
        /// </summary>
        private bool isCharaTapSound = false;

        /// <summary>
        /// Taps per second over the last window, never below 1; passed to the emitter's auto
        /// gather.
        /// </summary>
        int tapRate = 1;
        /// <summary>
        /// Counted by OnClickChara and reset to zero at each rate window.
        /// </summary>
        int tapCount = 0;

        /// <summary>
        /// キャラをタップ
        /// </summary>
        public void OnClickChara()
        {
            SingletonMonoBehaviour<GameRulesData>.Instance.NotifyClothesTapped();

            //ワードボール追加
            AddTapWordBalls();

            // Feeds the rate timer; the spawn above used the tapRate of the previous window.
            tapCount++;

            // The session count is unbounded, while the recorded count is clamped to TapCountMax
            // just below.
            SingletonMonoBehaviour<GameData>.Instance.SessionTapCount++;
            SingletonMonoBehaviour<GameData>.Instance.RecordData.TapCount++;
            if (SingletonMonoBehaviour<GameData>.Instance.RecordData.TapCount
            > SingletonMonoBehaviour<GameData>.Instance.TapCountMax)
            {
                SingletonMonoBehaviour<GameData>.Instance.RecordData.TapCount =
                SingletonMonoBehaviour<GameData>.Instance.TapCountMax;
            }


            //タップSE
            if (isCharaTapSound) {
                SingletonMonoBehaviour<SEPlayer>.Instance.
                    PlayOneShot(
                    SEPlayer.PlayId.PLAY_ID_0,
                    "cat_tap");
                // Disarms the sound so further taps stay silent until the next tick of the sound
                // timer.
                isCharaTapSound = false;
            }
        }

        /// <summary>
        /// Dream production is recalculated first so the SetProduction calls below use the updated
        /// value.
        /// </summary>
        public void OnClickFantasy()
        {
            //夢生産量 更新
            SingletonMonoBehaviour<GameRulesData>.Instance.CalcDreamProduction();

            //タップ座標をワールド座標に変換
            Vector3 wpos = Input.mousePosition;
            // Depth 10 in front of the camera for ScreenToWorldPoint; the gather path uses the
            // same depth.
            wpos.z = 10;
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(wpos);

            //ワードボール追加
            Action<WordBall> action = UpdatePriorityWordBall;
            int activeMax = SingletonMonoBehaviour<GameRulesData>.Instance.FantasyDreamWordBallNum; //1回に幻想できる最大数
            // With autoGather true this returns activeMax unchanged after the emitter gathers by
            // tapRate, so free slots do not limit the count here.
            int addNum = CalcAddWordBallNum(activeMax, true);//アクティブなワードボール数から今回追加できる数を計算
            for (int i = 0; i < addNum; i++)
            {
                WordBall wordBall = wordBallEmitter.AddWordBallFromDream(targetPos, action);
                // A null ball means the emitter added nothing, so only production setup is skipped
                // and the loop continues.
                if (wordBall == null) { continue; }
                wordBall.SetProduction(SingletonMonoBehaviour<GameRulesData>.Instance.GetDreamProduction,
                    GameDataStorage.ProductionType.ProductionTypeDream);
            }

            //状態変更
            fantasyStateControl.ChangeState(FantasyStateControl.FantasyState.TapOut);

            //幻想SE
            SingletonMonoBehaviour<SEPlayer>.Instance.
            PlayOneShot(
            SEPlayer.PlayId.PLAY_ID_0,
            "delusion");
        }

        /// <summary>
        /// 盛り上げ用ワードボールを追加する
        /// </summary>
        /// <param name="point">湧き出す場所</param>
        /// <param name="interval">出現間隔</param>
        public void AddExciteWordBalls(Transform point, float interval)
        {
            int numMin = SingletonMonoBehaviour<GameData>.Instance.Storage.exciteWordBallNumMin;
            // Integer Random.Range excludes its upper bound, so the +1 makes the maximum
            // reachable: min 3 and max 5 give 3, 4 or 5.
            int numMax = SingletonMonoBehaviour<GameData>.Instance.Storage.exciteWordBallNumMax + 1;
            var requestNum = UnityEngine.Random.Range(numMin, numMax);//生成する数を決める
            // Capped by free active slots; with no free slot the burst is dropped before any
            // production recalculation.
            int addNum = CalcAddWordBallNum(requestNum, false);
            if(addNum <= 0) { return; }
            SingletonMonoBehaviour<GameRulesData>.Instance.CalcTotalTapProduction();//タップ生産量再計算
            // Disposing the previous subscription stops any balls of an earlier burst that have
            // not yet appeared.
            groomingDisposables.Clear();
            // The first ball appears after one interval and Take stops after addNum;
            // point.position is read at each tick, so balls follow the transform if it moves.
            Observable
                .Interval(TimeSpan.FromSeconds(interval))
                .Take(addNum)
                .Subscribe(_ => GroomingWordBallOne((Vector2)point.position))
                .AddTo(groomingDisposables); //追加

        }

        void Start()
        {
            // The first automatic check runs one autoWordBallInterval after this call.
            AutoWordBallChecker();//AutoWordBall稼働を開始する

            // The input watchers are registered immediately, so gathering works before the delayed
            // setup below has run.
            GatherWordBall();

            //1フレーム待ってからロードする
            Observable.TimerFrame(1).Subscribe(_ =>
            {
                LoadWordBall();
                AddResumeWordBall();

                // Until this timer first ticks, character taps play no tap SE.
                SetObservableTapSound();        // タップ毎のSEの流し方
                SetObervableCalcTapRate();      // 一定間隔で、タップレート計算

            }).AddTo(gameObject);
        }

        private void SetObervableCalcTapRate()
        {
            Observable.Interval(TimeSpan.FromSeconds(tapRateTime))
                .Subscribe(_ =>
                {
                    // Seven taps in a one-second window give tapRate 7; zero taps give 0, which is
                    // raised to 1.
                    tapRate = (int)(tapCount / tapRateTime);
                    tapRate = tapRate < 1 ? 1 : tapRate;
                    tapCount = 0;
                }).AddTo(gameObject);
        }

        //    <summary>
        //    タップ時の SE を鳴らさないよう、一定間隔をあけておくためのイベントをセット
        //    ※  タップする度に
        //        ・盛り上げワードボール　
        //        ・通常タップワードボール　
        //        を出して タップ SE鳴らして。。を行おうとすると重いので、
        //    </summary>
        private void SetObservableTapSound()
        {
            // The flag stays true until a tap consumes it; further ticks only set it true again.
            Observable.Interval(TimeSpan.FromSeconds(tapSoundInterval))
                .Subscribe(_ => { isCharaTapSound = true; })
                .AddTo(gameObject);
        }


        /// <summary>
        /// ワードボールの表示順を位置から設定する
        /// </summary>
        /// <param name="wordBall"></param>
        private void UpdatePriorityWordBall(WordBall wordBall)
        {
            // The sorting order comes from the ball's y position, so its draw order depends on its
            // height on screen.
            int sortingOrder = Utility.CalcSortingOrder(wordBall.Position.y);
            wordBall.SetOrderInLayer(sortingOrder);
        }

        /// <summary>
        /// 追加数を計算
        /// </summary>
        /// <param name="requestNum">追加要求されている数</param>
        /// <param name="autoGather">枠を超える場合は強制削除するか</param>
        /// <returns>追加できる数</returns>
        private int CalcAddWordBallNum(int requestNum, bool autoGather)
        {
            int result = 0;

            // The two modes differ: true gathers existing balls to make room and grants the whole
            // request, false grants only what fits.
            if(autoGather)
            {
                wordBallEmitter.AutoGatherWordBalls(tapRate);
                result = requestNum;
            }
            else
            {
                //アクティブワードボール数から追加できる数を計算
                int activeMax = SingletonMonoBehaviour<GameData>.Instance.Storage.activeWordBallMax;
                int activeWordBall = wordBallEmitter.GetActiveWordBallNum();
                // With activeWordBallMax 100 and 95 active, canAddNum is 5 and a request of 8
                // yields 5; more active balls than the maximum clamp to 0.
                int canAddNum = Mathf.Clamp(activeMax - activeWordBall, 0, activeMax);
                if (canAddNum > 0)
                {
                    result = Mathf.Min(requestNum, canAddNum);
                }
            }


            return result;
        }

        /// <summary>
        /// ブースト中なら最大数、そうでなければ残り数から今回のタップで出す数を決める
        /// </summary>
        private int GetTapWordBallNum()
        {
            int addWordBallNum = 0;
            // Either boost grants the full tapWordBallOnceMaxNum and does not draw down the
            // remaining count.
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Value ||
                SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value) {
                addWordBallNum = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallOnceMaxNum;
            }
            else {
                int remain = SingletonMonoBehaviour<GameRulesData>.Instance.TapWordBallRemainNum;
                // With nothing remaining the tap spawns zero balls, which later counts as an empty
                // tap.
                if (remain <= 0) {
                    return addWordBallNum;
                }

                int maxNum = SingletonMonoBehaviour<GameData>.Instance.Storage.tapWordBallOnceMaxNum; //アクティブ数が余っていた時の最大出現数
                // The upper bound is exclusive, so maxNum 6 gives 2 to 5.
                int randomNum = UnityEngine.Random.Range(2, maxNum);  //最低でもアニメーション動くくらいは出す

                // With remain 3 and a roll of 5, three balls are spawned and 0 is written back as
                // the new remaining count.
                addWordBallNum = Mathf.Min(remain, randomNum);
                remain -= addWordBallNum;
                if (remain < 0) { remain = 0; }
                SingletonMonoBehaviour<GameRulesData>.Instance.TapWordBallRemainNum = remain;
            }
            return addWordBallNum;
        }


        /// <summary>
        /// タップによるワードボール爆誕
        /// </summary>
        private void AddTapWordBalls()
        {
            SingletonMonoBehaviour<GameRulesData>.Instance.CalcTotalTapProduction();//タップ生産量再計算

            var wordBallPt = animationManager.GetAnimationWordBallPoint();
            // Returning here skips the empty-tap count and the dream counter as well.
            if (wordBallPt == null) { return; } //アニメーションしてない時はワードボール出しませんよ

            Action<WordBall> action = UpdatePriorityWordBall;
            int addWordBallNum = GetTapWordBallNum();
            int canAddWordBallNum = CalcAddWordBallNum(addWordBallNum, true); //今回追加できる数を計算
            for (int i = 0; i < canAddWordBallNum; i++)
            {
                var wordBall = wordBallEmitter.AddWordBallFromTarget(wordBallPt.position, action);
                if(wordBall == null) { continue; }

                // Each ball gets the total tap production recalculated at the top of this method.
                wordBall.SetProduction(SingletonMonoBehaviour<GameRulesData>.Instance.GetTotalTapProduction,
                    ProductionType.ProductionTypeTap);
            }

            // A tap counts as empty only when no ball could be spawned at all.
            if(canAddWordBallNum == 0)
            {
                //空振り
                SingletonMonoBehaviour<GameData>.Instance.WordBallEmptyCount++;
            }

            //夢のタップ出現
            SingletonMonoBehaviour<GameRulesData>.Instance.TapWordBallCountForDream += canAddWordBallNum;
            // The counter is capped at dreamTapAppearWordBallNum and held there; only an empty tap
            // after reaching the cap resets it to 0 and rolls for the dream appearance.
            if (SingletonMonoBehaviour<GameRulesData>.Instance.TapWordBallCountForDream
                >= SingletonMonoBehaviour<GameData>.Instance.Storage.dreamTapAppearWordBallNum)
            {
                //任意の回数以上の場合は任意の回数で止める（空振りした時のみ0にする）
                SingletonMonoBehaviour<GameRulesData>.Instance.TapWordBallCountForDream = 
                    SingletonMonoBehaviour<GameData>.Instance.Storage.dreamTapAppearWordBallNum;
                //ワードボールを出せなかった際に夢状態であるか確認する。
                if(canAddWordBallNum == 0)
                {
                    SingletonMonoBehaviour<GameRulesData>.Instance.TapWordBallCountForDream = 0;
                    // The rate is a percentage: 25 becomes 0.25, so a roll at or below 0.25
                    // succeeds.
                    float appearRate = SingletonMonoBehaviour<GameData>.Instance.GetFantasyTapAppearEffectRate() / 100.0f;
                    if (UnityEngine.Random.Range(0, 1.0f) <= appearRate)
                    {
                        // A successful roll sets the flag only when the fantasy state is
                        // WaitAppear; otherwise the roll is spent with no effect.
                        if (fantasyStateControl.GetDreamState() == FantasyStateControl.FantasyState.WaitAppear)
                        {
                            SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveDreamTapAppear = true;
                        }

                    }                   
                }

            }

        }

        /// <summary>
        /// ワードボールを１個生成して集める（盛り上げ用）
        /// </summary>
        private void GroomingWordBallOne(Vector2 point)
        {
            Action<WordBall> action = UpdatePriorityWordBall;
            // The sort callback goes to the emitter, which applies it to the ball it creates.
            var wordBall = wordBallEmitter.AddWordBallFromTarget(point, action);
            if (wordBall == null) { return; }

            wordBall.SetProduction(SingletonMonoBehaviour<GameRulesData>.Instance.GetTotalTapProduction,
                ProductionType.ProductionTypeGrooming);

        }

        /// <summary>
        /// 自動ワードボール監視を開始する
        /// </summary>
        private void AutoWordBallChecker()
        {
            autoWordBallStartTime = Utility.GetTime();
            Observable
                .Interval(TimeSpan.FromSeconds(SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallInterval))
                .Subscribe(_ =>
                {
                    AutoWordBallCheck();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 自動ワードボールを出すかチェックする
        /// </summary>
        private void AutoWordBallCheck()
        {
            // The start time is refreshed on every check, even when no ball is spawned.
            autoWordBallStartTime = Utility.GetTime();
            // Automatic spawns never gather balls; they only use free active slots.
            int addWordBallNum = CalcAddWordBallNum(SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallNum, false);
            if (addWordBallNum <= 0) { return; }
            SingletonMonoBehaviour<GameRulesData>.Instance.CalcTotalAutoProduction();//自動生産量再計算
            //チェックして問題なければ一定間隔で出現させる
            autoWordBallDisposables.Clear();
            Observable
                .Interval(TimeSpan.FromSeconds(SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallOneInterval))
                .Take(addWordBallNum)
                .Subscribe(_ => AddAutoWordBallOne()).AddTo(autoWordBallDisposables); //追加
        }

        /// <summary>
        /// 自動生成のワードボールを1個出す
        /// </summary>
        private void AddAutoWordBallOne()
        {
            // No callback is passed here, so the sorting order is set explicitly after production.
            var wordBall = wordBallEmitter.AddWordBallFromFloor();
            if (wordBall == null) { return; }

            wordBall.SetProduction(SingletonMonoBehaviour<GameRulesData>.Instance.GetTotalAutoProduction,
                ProductionType.ProductionTypeAuto);
            UpdatePriorityWordBall(wordBall);
        }

        /// <summary>
        /// 復帰分生成
        /// </summary>
        private void AddResumeWordBall()
        {
            // Time spent in the background, in Utility.GetTime units.
            double elapsedTime = Utility.GetTime() - SingletonMonoBehaviour<GameData>.Instance.EnterBackgroundTime;

            // Each full automatic interval missed counts once: 600 elapsed with an interval of 60
            // gives 10, capped at ResumeMaxAddCount.
            double addCount = elapsedTime / SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallInterval;
            if(addCount > SingletonMonoBehaviour<GameData>.Instance.ResumeMaxAddCount)
            {
                addCount = SingletonMonoBehaviour<GameData>.Instance.ResumeMaxAddCount;
            }
            // Truncated to an integer and clamped, so a negative elapsed time gives 0.
            int maxAddCount = Utility.Clamp((int)addCount, 0, (int)SingletonMonoBehaviour<GameData>.Instance.ResumeMaxAddCount);

            int activeRemain = SingletonMonoBehaviour<GameData>.Instance.Storage.activeWordBallMax - wordBallEmitter.GetActiveWordBallNum();
            // Counts are multiplied by ResumeAddNumPerCount and limited by free slots: 10 counts
            // at 3 each is 30, cut to 20 when only 20 slots are free.
            int resumeWordBallNum = (int)Utility.Clamp(SingletonMonoBehaviour<GameData>.Instance.ResumeAddNumPerCount * 
                maxAddCount, 0, activeRemain);

            if(resumeWordBallNum <= 0) { return; }

            SingletonMonoBehaviour<GameRulesData>.Instance.CalcTotalAutoProduction();//自動生産量再計算

            // resumeActionRate is in tenths: rate 3 with 20 balls gives 6 animated and 14 placed
            // directly, with the fraction truncated.
            int addActionNum = (int)(resumeWordBallNum * (SingletonMonoBehaviour<GameData>.Instance.Storage.resumeActionRate/10.0f));
            int addNormalNum = resumeWordBallNum - addActionNum;


            // This subscription is tied to the component rather than autoWordBallDisposables, so
            // an automatic check does not cancel it.
            if (addActionNum > 0)
            {
                //床から湧き出す演出付きで生成
                Observable
                .Interval(TimeSpan.FromSeconds(SingletonMonoBehaviour<GameData>.Instance.Storage.autoWordBallOneInterval))
                .Take(addActionNum)
                .Subscribe(_ => AddResumeHairballOne(true)).AddTo(this); //追加
            }
            
            //残りは床に直接生成
            for(int i = 0; i < addNormalNum; i++)
            {
                // These balls are all created within this one call.
                AddResumeHairballOne(false);
            }
        }

        /// <summary>
        /// 復帰分のワードボールを１つ生成
        /// </summary>
        private void AddResumeHairballOne(bool isAction)
        {
            WordBall wordBall = null;
            if (isAction) {
                wordBall = wordBallEmitter.AddWordBallFromFloor();
            }
            else {
                wordBall = wordBallEmitter.AddWordBallFloor();
            }

            if (wordBall == null) { return; }

            int didvision = 10;
            // The rate keeps one decimal place: 0.57 becomes 5, so production is multiplied by 5
            // and then divided by 10.
            var resumeCalcBase = (int)(SingletonMonoBehaviour<GameData>.Instance.Storage.resumeWordBallRate* didvision);
            var resumeProduction = SingletonMonoBehaviour<GameRulesData>.Instance.GetTotalAutoProduction * resumeCalcBase / didvision;
            wordBall.SetProduction(resumeProduction, ProductionType.ProductionTypeAuto);
            UpdatePriorityWordBall(wordBall);
        }

        /// <summary>
        /// ワードボールを集める
        /// </summary>
        private void GatherWordBall()
        {
            // Pressing starts a new gesture; both handlers need no open pop-up, the top menu, and
            // no active tap interval on homeControl.
            this.UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonDown(0))
                .Where(_ => !homeControl.IsTapInterval)   //タップできる
                .Where(_ => SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpDialogueCount() == 0)
                .Where(_ => SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop())
                .Subscribe(_ => {
                    // Resetting to 0 makes the first swipe movement of a new press play the swipe
                    // SE at once.
                    swipeCount = 0;
                    touchPosition = Input.mousePosition;
                    touchPosition.z = 10;
                    // Comparing against the position just stored gives zero movement, so the press
                    // frame never plays the swipe SE.
                    OnClickGatherWordBall();
                });

            // Runs every frame the button is held, including the press frame, so the press frame
            // calls OnClickGatherWordBall twice.
            this.UpdateAsObservable()
                .Where(_ => Input.GetMouseButton(0))
                .Where(_ => !homeControl.IsTapInterval)   //タップできる
                .Where(_ => SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpDialogueCount() == 0)
                .Where(_ => SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop())
                .Subscribe(_ => {
                    OnClickGatherWordBall();
                });
        }

        private void OnClickGatherWordBall()
        {
            //タップ座標をワールド座標に変換
            Vector3 wpos = Input.mousePosition;
            wpos.z = 10;
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(wpos);

            // Balls are gathered toward the pointer anywhere on screen; only the swipe sound logic
            // needs the tap area.
            wordBallEmitter.GatherWordBalls(targetPos);

            if (!ContainsPointCheck(targetPos)) { return; }

            //スワイプしてなかったら SE鳴らさない
            Vector3 deltaSwipe = wpos - touchPosition;
            // The reference position advances only while the pointer is inside the tap area.
            touchPosition = wpos;
            if(deltaSwipe.sqrMagnitude < 2) { return; }

            //タップ時のカウント
            swipeCount--;
            if (swipeCount < 0)
            {
                swipeCount = 34;
                //スワイプの場合のSE
                SingletonMonoBehaviour<SEPlayer>.Instance.
                     PlayOneShot(
                     SEPlayer.PlayId.PLAY_ID_0,
                     "swipe");
            }
        }


        /// <summary>
        /// 範囲内に納まっているか
        /// </summary>
        /// <param name="pos">Unity 座標</param>
        /// <returns>bool</returns>
        private bool ContainsPointCheck(Vector2 pos)
        {
            var scale = tapArea.transform.localScale;
            float topY = tapArea.transform.position.y;
            // The area is centred on x 0 and on tapArea's y and sized by localScale, with edges
            // excluded: scale (6,4) at y 1 accepts x in (-3,3) and y in (-1,3).
            if (pos.x < scale.x/ 2 && pos.x > -scale.x / 2 && pos.y < scale.y / 2 + topY && pos.y > -scale.y / 2+ topY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// セーブデータからワードボールを復元する
        /// </summary>
        private void LoadWordBall()
        {
            // Only the first WordBallDataNum entries of the array are restored.
            int dataNum = SingletonMonoBehaviour<GameData>.Instance.WordBallDataNum;
            for (int i = 0; i < dataNum; i++)
            {
                var wordBallData = SingletonMonoBehaviour<GameData>.Instance.WordBallDataArray[i];
                var wordBall = wordBallEmitter.AddWordBallFromSaveData(wordBallData.TextureIndex);
                // Unity's bool conversion is false for a null or destroyed object, so such entries
                // are skipped.
                if (wordBall)
                {

                    // The stored production type is cast back to the enum, and the saved
                    // production is used unchanged.
                    wordBall.SetProduction(wordBallData.Production, (GameDataStorage.ProductionType)wordBallData.ProductionType);
                    UpdatePriorityWordBall(wordBall);
                }
            }
        }
    }
}
