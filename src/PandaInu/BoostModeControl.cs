/*
 * Drives the main screen's boost prompts and effect by reading state from the GameData and
 * GameRulesData singletons. Start waits one frame, builds two paused, endlessly looping blink
 * sequences, and then installs four observers. One asks for an early ad-boost prompt. A per-frame
 * one shows and blinks the AD or SNS prompt button and runs the inducement end check. One shows a
 * shared effect while either boost flag is set. A last per-frame one picks the normal or rare
 * rewarded-ad button. UpdateBoostInducementNode is the one place that starts and stops the blink
 * sequences.
 */
using System.Numerics;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public partial class BoostModeControl : MonoBehaviour
    {
        [SerializeField]
        private GameObject adRewardBoostButton; // リワード広告のボタン
        [SerializeField]
        private GameObject adRewardRareBoostButton;
        [SerializeField]
        private CanvasGroup adRewardCanvasGroup;  // AD報酬の点滅用のキャンパスグループ
        [SerializeField]
        private CanvasGroup adRewardRareCanvasGroup;
        [SerializeField]
        private GameObject boostButton;      // ブーストのボタン
        [SerializeField]
        private GameObject boostSNSButton;   // SNSブーストのボタン
        [SerializeField]
        private CanvasGroup boostCanvasGroup; // ブーストの点滅用のキャンパスグループ
        [SerializeField]
        private CanvasGroup boostSNSCanvasGroup;// SNSブーストの点滅用のキャンパスグループ
        [SerializeField]
        private GameObject boostEffectPrefab; // BoostエフェクトのPrefab
        [SerializeField]
        private Transform targetTransform; // Boostエフェクトの生成位置

        /// <summary>
        /// Blinks boostCanvasGroup, which holds the AD prompt, not adRewardCanvasGroup, and
        /// snsBoostSequence blinks boostSNSCanvasGroup. Both are created paused in Start.
        /// </summary>
        private Sequence adBoostSequence;
        private Sequence snsBoostSequence;
        /// <summary>
        /// Created on the first value from either boost flag, then reused and only toggled active.
        /// </summary>
        private GameObject boostEffect;

        private void Start()
        {
            // The setup runs one frame after Start, so the Start methods of other objects in the
            // scene have already run.
            Observable.NextFrame().Subscribe(_ =>
            {
                adBoostSequence = DOTween.Sequence();
                adBoostSequence.SetEase(Ease.InOutQuad);
                // With -1 loops the sequence repeats forever. One cycle fades to alpha 0 in 0.25 s
                // and back to 1 in 0.5 s, so it lasts 0.75 s.
                adBoostSequence.SetLoops(-1);
                adBoostSequence.Append(boostCanvasGroup.DOFade(0.0f, 0.25f));
                adBoostSequence.Append(boostCanvasGroup.DOFade(1.0f, 0.5f));
                adBoostSequence.Pause();

                snsBoostSequence = DOTween.Sequence();
                snsBoostSequence.SetEase(Ease.InOutQuad);
                snsBoostSequence.SetLoops(-1);
                snsBoostSequence.Append(boostSNSCanvasGroup.DOFade(0.0f, 0.25f));
                snsBoostSequence.Append(boostSNSCanvasGroup.DOFade(1.0f, 0.5f));
                snsBoostSequence.Pause();

                SetObservableBoostMode();
                SetObservableBoostEffect();
                SetObservableAdReward();
                SetObservableFirstBoostMode();
            }).AddTo(this);
        }

        // 最初にブーストを誘導する
        private void SetObservableFirstBoostMode()
        {
            // ObserveEveryValueChanged polls every frame but emits only when the count changes.
            // While IsFirstBoostMode stays false, every rise above the threshold repeats the
            // request. With a threshold of 3, for example, changes to 4 and then to 5 both request
            // it.
            this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<GameData>.Instance.WordBallEmptyCount)
                .Where(_ => !SingletonMonoBehaviour<GameData>.Instance.IsFirstBoostMode)
                .Where(count => count > SingletonMonoBehaviour<GameData>.Instance.Storage.boostFirstInducementHeartEmptyCount)
                .Where(_ => SingletonMonoBehaviour<GameData>.Instance.ShowedTutorialIndex >= SingletonMonoBehaviour<GameData>.Instance.Storage.boostFirstInducementTutorialCount)
                .Subscribe(_ =>
                {
                    SingletonMonoBehaviour<GameData>.Instance.RequestADBoostInducement();
                }).AddTo(this);
        }

        /// <summary>
        /// ブーストを監視する
        /// </summary>
        private void SetObservableBoostMode()
        {
            this.UpdateAsObservable().Subscribe(_ =>
            {
                // Hurry-up only decides whether a visible prompt blinks. Visibility itself comes
                // from the checks below.
                var isHurryUp = SingletonMonoBehaviour<GameData>.Instance.IsBoostInducementHurryUp();

                // ブースト誘導中のAD
                var toADVisible =
                    SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop() &&
                    SingletonMonoBehaviour<GameData>.Instance.BoostInducement == GameDataStorage.BoostInducementType.TypeAD &&
                    !SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value;

                // The AD prompt shows only on the top menu, while the inducement type is AD and no
                // ad boost is active.
                UpdateBoostInducementNode(adBoostSequence, boostButton, boostCanvasGroup, toADVisible, isHurryUp);

                // ブースト誘導中のSNS
                var toSNSVisible =
                    SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop() &&
                    SingletonMonoBehaviour<GameData>.Instance.BoostInducement == GameDataStorage.BoostInducementType.SNS &&
                    !SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value;

                // The same rule applies to the SNS prompt, except that the inducement type must be
                // SNS.
                UpdateBoostInducementNode(snsBoostSequence, boostSNSButton, boostSNSCanvasGroup, toSNSVisible, isHurryUp);

                // ブースト誘導の終了判定
                SingletonMonoBehaviour<GameData>.Instance.CheckBoostInducementEnd(false);

            }).AddTo(this);
        }

        /// <summary>
        ///  ブーストエフェクト
        /// </summary>
        private void SetObservableBoostEffect()
        {
            SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Subscribe(isActiveBoost =>
            {
                // Whichever flag emits first creates the effect. Each handler also reads the other
                // flag, so turning one boost off leaves the effect on if the other is still
                // active.
                if (boostEffect == default)
                {
                    boostEffect = Instantiate(boostEffectPrefab, targetTransform);
                }
                boostEffect.SetActive(isActiveBoost || SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value);
            }).AddTo(this);

            // Either boost keeps the shared effect shown.
            SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Subscribe(isActiveAdBoost =>
            {
                if (boostEffect == default)
                {
                    boostEffect = Instantiate(boostEffectPrefab, targetTransform);
                }
                boostEffect.SetActive(isActiveAdBoost || SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Value);
            }).AddTo(this);
        }

        // 動画広告報酬を表示・非表示決定
        private void SetObservableAdReward()
        {
            // Boostモード終了時に１回処理する
            this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<GameData>.Instance.CheckShowAdBoost())
                .Where(isShowAdBoost => isShowAdBoost)
                .Subscribe(OnShowAdBoostChanged).AddTo(this);

            // Each frame both buttons are hidden first, and every early return leaves them hidden.
            // One button is turned on again only when all the checks below pass.
            this.UpdateAsObservable().Subscribe(_ =>
            {
                adRewardBoostButton.SetActive(false);
                adRewardRareBoostButton.SetActive(false);

                // 動画報酬の条件をクリアしているか判定
                if (!SingletonMonoBehaviour<GameData>.Instance.CheckShowAdBoost()) return;

                // 既にブースト中なら処理しない
                if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Value) return;
                // Either kind of boost already running keeps both ad buttons hidden.
                if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value) return;

                // リワード広告表示条件
                var isToADVisible =
                    SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop() &&
                    SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsValidPlatform() &&
                    GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded();

                // Besides the top menu, this needs a supported platform and a rewarded video that
                // has already loaded.
                if (!isToADVisible) return;

                // レア動画かどうか判定
                if (SingletonMonoBehaviour<GameData>.Instance.CheckRareBoost())
                {
                    adRewardBoostButton.SetActive(false);
                    // The rare variant shows in place of the normal button, never alongside it.
                    adRewardRareBoostButton.SetActive(true);
                }
                else
                {
                    adRewardBoostButton.SetActive(true);
                    adRewardRareBoostButton.SetActive(false);
                }

            }).AddTo(this);
        }

        // ブーストの誘導を更新・停止
        private void UpdateBoostInducementNode(Sequence sequence, GameObject boostButton, CanvasGroup fadeCanvas, bool visible, bool isHurryUp)
        {
            // The button follows visible directly, while blinking needs both visible and hurry-up.
            // Because this is called every frame, Restart runs only when the sequence is stopped,
            // so the blink is not reset on each frame.
            boostButton.SetActive(visible);
            if (visible && isHurryUp)
            {
                if (!sequence.IsPlaying())
                {
                    sequence.Restart();
                }
            }
            else
            {
                if (sequence.IsPlaying())
                {
                    // Pausing can leave the group part-faded, so alpha is set back to 1. This
                    // happens only when the sequence was playing.
                    sequence.Pause();
                    // フェードしているキャンパスグループだけ戻す
                    fadeCanvas.alpha = 1.0f;
                }
            }
        }
    }
}
