/*
 * Runs the dream cycle as a state machine: WaitAppear, then Omen, In and WaitTap, then Out or
 * TapOut, then End, and back to WaitAppear. Timers, flags and dream timing live in the shared
 * `GameRulesData` singleton, so the flags set here decide how the next WaitAppear entry treats its
 * timer. In, Out and TapOut move on at once from their enter handlers through
 * `OnDreamBalloonActionLastFrame`. This class never enters TapOut itself; that state comes only
 * from a `ChangeState` call made elsewhere.
 */
using System;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    // 夢の状態遷移を管理するクラス
    public class FantasyStateControl : MonoBehaviour
    {
        [SerializeField] private GameObject fantasyOmenPrefab;
        [SerializeField] private GameObject fantasyBalloonPrefab;
        [SerializeField] private Transform omenPoint;
        [SerializeField] private Transform balloonPoint;
        [SerializeField] private WordBallControl wordBallControl;
        [SerializeField] private AnimationManager animationManager;

        private SimpleStateMachine<FantasyState> fantasyState = new SimpleStateMachine<FantasyState>();

        private GameObject omen;
        private FantasyBalloon fantasyBalloon;

        public enum FantasyState
        {
            WaitAppear,
            Omen,
            In,
            WaitTap,
            Out,
            TapOut,
            End
        }

        // パターンを変更する
        public void ChangeState(FantasyState state)
        {
            fantasyState.ChangeState(state);
        }

        // 現在のパターンを取得する
        public FantasyState GetDreamState()
        {
            return fantasyState.Current;
        }

        /// <summary>
        /// The handlers must all be registered before the first `ChangeState(WaitAppear)`, or that
        /// first entry would run none of them.
        /// </summary>
        private void Start()
        {
            // 1フレーム後に実行する（他の処理が終わるのを待つ）
            Observable.NextFrame()
                .Subscribe(_ =>
                {
                    fantasyState.Initialize();
                    SetWaitAppear();
                    SetOmen();
                    SetStateIn();
                    SetStateWaitTap();
                    SetStateOut();
                    SetStateTapOut();
                    SetStateStateEnd();
                    fantasyState.ChangeState(FantasyState.WaitAppear);
                }).AddTo(this);
        }

        private void SetWaitAppear()
        {
            // 入った時の処理
            fantasyState.OnEnterObservable(FantasyState.WaitAppear)
                .Subscribe(__ =>
                {
                    // Entry has three cases. On a timed appearance after WaitTap was active, the
                    // appear time is drawn again. On a first entry, the elapsed time is reset to
                    // 0. On a tap appearance, the tap flag is cleared, and if no elapsed time was
                    // stored yet, the timer's current elapsed time is used.
                    var timer = GameRulesData.Instance.DreamAppearTimer;

                    if (!GameRulesData.Instance.IsActiveDreamTapAppear)
                    {
                        // タップ以外で出現します
                        if (GameRulesData.Instance.IsActiveDreamWaitTap)
                        {
                            // [WaitTap]から移動してきて、夢をキャンセルした場合
                            GameRulesData.Instance.IsActiveDreamWaitTap = false;
                            var appearTime = UnityEngine.Random.Range(GameData.Instance.Storage.dreamAppearTimeMin, GameData.Instance.Storage.dreamAppearTimeMax);
                            GameRulesData.Instance.DreamAppearTime = appearTime;
                            Debug.LogFormat($"initDreamState(): [WaitAppear] reset dreamAppearTime = {appearTime:f2}");
                        }

                        // `IsActiveDreamAppear` is set at the end of this handler and cleared only
                        // when Omen exits, so re-entering before an omen has finished counts as a
                        // restart and keeps the stored elapsed time.
                        var isAppearStart = !GameRulesData.Instance.IsActiveDreamAppear;

                        if (isAppearStart)
                        {
                            // [WaitAppear]に初めて入った場合　--> 経過時間をリセット（この時間を含めて0秒から数える）
                            GameRulesData.Instance.DreamAppearElapsedTime = 0;
                        }

                        Debug.LogFormat($"initDreamState(): [WaitAppear] {(isAppearStart ? "start" : "restart")}");
                    }
                    else
                    {
                        GameRulesData.Instance.IsActiveDreamTapAppear = false;

                        if (GameRulesData.Instance.DreamAppearElapsedTime == 0)
                        {
                            // キャラクタータップによる出現で、タイマー処理を開始してない場合
                            GameRulesData.Instance.DreamAppearElapsedTime = timer.ElapsedTime;
                        }

                        Debug.LogFormat($"initDreamState(): [WaitAppear] start (previous tap)");
                    }

                    // Timer設定
                    // タップで夢を出す場合は、前の夢のはじけ経過時間からスタート
                    timer.TargetTime = Math.Max(GameRulesData.Instance.DreamAppearTime - GameData.Instance.Storage.dreamOmenPreviousTime, 0);
                    timer.StartNow(GameRulesData.Instance.DreamAppearElapsedTime);
                    Debug.LogFormat($"initDreamState(): [WaitAppear] timerElapsed = {timer.ElapsedTime:f2}, timerTarget = {timer.TargetTime:f2}");

                    GameRulesData.Instance.IsActiveDreamAppear = true;
                }).AddTo(this);

            // 更新処理
            fantasyState.OnUpdateObservable(FantasyState.WaitAppear)
                .Subscribe(_ =>
                {
                    var timer = GameRulesData.Instance.DreamAppearTimer;
                    // The timer keeps advancing even while the code below waits for animations, so
                    // a deferred appearance fires as soon as they end.
                    timer.Update();

                    // タップ中や特別なアニメーション中は待機
                    if (this.animationManager.IsTapTimeCount || this.animationManager.IsSpecialAnimations)
                    {
                        return;
                    }

                    // A tap appearance flag skips the timer and starts the omen straight away.
                    if (timer.IsFinished.Value || GameRulesData.Instance.IsActiveDreamTapAppear)
                    {
                        // 夢のステータスを設定
                        GameData.Instance.SetDreamParam();
                        this.animationManager.StartOmenAnimation(GameRulesData.Instance.FantasyRank);
                        fantasyState.ChangeState(FantasyState.Omen);
                    }
                }).AddTo(this);
        }

        private void SetOmen()
        {
            var timer = GameRulesData.Instance.DreamOmenTimer;

            // 入った時の処理
            fantasyState.OnEnterObservable(FantasyState.Omen)
                .Subscribe(__ =>
                {
                    // The omen lasts exactly the lead time that WaitAppear subtracted, so from the
                    // start of the wait to the balloon it takes about `DreamAppearTime` in total:
                    // 27 + 3 = 30 in the example above.
                    timer.TargetTime = GameData.Instance.Storage.dreamOmenPreviousTime;
                    timer.StartNow();
                    omen = Instantiate(this.fantasyOmenPrefab, this.omenPoint);
                    
                    // 出現音
                    SEPlayer.Instance.PlayOneShot(0, "flashing");
                }).AddTo(this);

            fantasyState.OnUpdateObservable(FantasyState.Omen)
                .Subscribe(_ =>
                {
                    timer.Update();

                    if (timer.IsFinished.Value)
                    {
                        fantasyState.ChangeState(FantasyState.In);
                    }
                }).AddTo(this);

            // 出た時の処理
            fantasyState.OnExitObservable(FantasyState.Omen)
                .Subscribe(__ =>
                {
                    // Clearing this flag marks the appearance as complete, so the next WaitAppear
                    // entry is treated as a fresh start and resets its elapsed time.
                    GameRulesData.Instance.IsActiveDreamAppear = false;
                    Destroy(omen);
                }).AddTo(this);
        }

        private void SetStateIn()
        {
            fantasyState.OnEnterObservable(FantasyState.In)
                .Subscribe(__ =>
                {
                    // The new balloon's tap is forwarded to `wordBallControl.OnClickFantasy`;
                    // right after, the state moves on to WaitTap from within this enter handler.
                    this.fantasyBalloon = Instantiate(this.fantasyBalloonPrefab, this.balloonPoint).GetComponent<FantasyBalloon>();
                    this.fantasyBalloon.SetFantasyBalloonText();
                    this.fantasyBalloon.SetSubscribeEventTrigger(this.wordBallControl.OnClickFantasy);
                    OnDreamBalloonActionLastFrame();
                }).AddTo(this);
        }

        private void SetStateWaitTap()
        {
            var timer = GameRulesData.Instance.DreamWaitTapTimer;

            // 入った時の処理
            fantasyState.OnEnterObservable(FantasyState.WaitTap)
                .Subscribe(__ =>
                {
                    // DreamWaitTap に入ったときにフラグを [ON]
                    GameRulesData.Instance.IsActiveDreamWaitTap = true;
                    // The balloon waits `dreamWaitTime` for a tap before it times out into Out.
                    timer.TargetTime = GameData.Instance.Storage.dreamWaitTime;
                    timer.StartNow();
                }).AddTo(this);

            fantasyState.OnUpdateObservable(FantasyState.WaitTap)
                .Subscribe(_ =>
                {
                    timer.Update();

                    if (timer.IsFinished.Value)
                    {
                        fantasyState.ChangeState(FantasyState.Out);
                    }
                }).AddTo(this);

            fantasyState.OnExitObservable(FantasyState.WaitTap)
                .Subscribe(__ =>
                {
                    // DreamWaitTap から出るときにフラグを [OFF]
                    GameRulesData.Instance.IsActiveDreamWaitTap = false;
                }).AddTo(this);
        }

        private void SetStateOut()
        {
            fantasyState.OnEnterObservable(FantasyState.Out)
                .Subscribe(__ =>
                {
                    // Destroys the balloon created on entering In, then moves straight to End.
                    Destroy(fantasyBalloon.gameObject);
                    OnDreamBalloonActionLastFrame();
                }).AddTo(this);
        }

        private void SetStateTapOut()
        {
            fantasyState.OnEnterObservable(FantasyState.TapOut)
                .Subscribe(__ =>
                {
                    // Same teardown as Out, but reached from a tap; it also ends in End.
                    Destroy(fantasyBalloon.gameObject);
                    OnDreamBalloonActionLastFrame();
                }).AddTo(this);
        }

        private void SetStateStateEnd()
        {
            fantasyState.OnEnterObservable(FantasyState.End)
                .Subscribe(__ =>
                {
                    // On a timed cycle a new appear time is drawn here, so WaitAppear starts with
                    // it; a tap-triggered appearance keeps the current one.
                    if (!GameRulesData.Instance.IsActiveDreamTapAppear)
                    {
                        // "restart" と同じ処理：(タップじゃない場合は)再開するためにTimer再設定（ここで再設定しないと、途中（WaitAppearでの更新処理）で設定することになるのでゴチャゴチャ）
                        var appearTime = UnityEngine.Random.Range(GameData.Instance.Storage.dreamAppearTimeMin, GameData.Instance.Storage.dreamAppearTimeMax);
                        GameRulesData.Instance.DreamAppearTime = appearTime;
                        Debug.LogFormat($"initDreamState(): [End] reset dreamAppearTime = {appearTime:f2}");
                    }
                }).AddTo(this);

            fantasyState.OnUpdateObservable(FantasyState.End)
                .Subscribe(_ =>
                {
                    // End lasts a single update before returning to WaitAppear.
                    fantasyState.ChangeState(FantasyState.WaitAppear);
                }).AddTo(this);
        }

        // 吹き出しの処理後に次の状態へ移行する
        private void OnDreamBalloonActionLastFrame()
        {
            // Called from the enter handlers of In, Out and TapOut; it advances only if `Current`
            // already reports the state being entered, and it does nothing in any other state.
            if (fantasyState.Current == FantasyState.In)
                fantasyState.ChangeState(FantasyState.WaitTap);
            else if (fantasyState.Current == FantasyState.Out || fantasyState.Current == FantasyState.TapOut)
                fantasyState.ChangeState(FantasyState.End);
        }
    }
}
