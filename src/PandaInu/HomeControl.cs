/*
 * Runs the home screen. Start wires the boost, ad-boost and SNS buttons, then one frame later sets
 * up reactive subscriptions that show the held production score, handle character taps, play the
 * gather sound, collect finished clothes and friend jobs, drive the popup state, toggle the SNS
 * buttons and scale the heart counter whenever the top menu changes. That frame also picks the BGM
 * from whether an ad boost is active. Subscriptions end with this component through AddTo(this),
 * except the tap timer, which has its own container cleared in OnDestroy. OnApplicationPause
 * records a background switch so the rectangle ad popup can be shown on return.
 */
using System;
using System.Numerics;
using DG.Tweening;
using Firebase.Analytics;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace TelvaBex.PandaInu
{
    public class HomeControl : MonoBehaviour
    {
        [SerializeField]
        private Transform charaTapArea;
        [SerializeField]
        private TextMeshProUGUI scoreText;
        [SerializeField]
        private ExpansionButton boostButton;
        [SerializeField]
        private GameObject snsObject;
        [SerializeField]
        private ExpansionButton twitterButton;
        [SerializeField]
        private ExpansionButton instagramButton;
        [SerializeField]
        private ExpansionButton adRewardButton;
        [SerializeField]
        private ExpansionButton adRewardRareButton;
        [SerializeField]
        private GameObject adRewardDialoguePrefab;
        [SerializeField]
        private GameObject adRewardRareDialoguePrefab;
        [SerializeField]
        private WordBallControl wordBallControl;
        [SerializeField]
        private PopUpStateControl popUpStateControl;
        [SerializeField]
        private Image newIconClothes;
        [SerializeField]
        private Image newIconFriend;
        [SerializeField]
        private AnimationManager animationManager;
        [SerializeField]
        private GameObject rectangleDialoguePrefab;
        [SerializeField]
        private Transform countHeartScalePoint;

        /// <summary>
        /// A press opens this 0.25 s window; a click counts only if it comes before the window
        /// closes.
        /// </summary>
        private TimeSpan tapIntervalTime = TimeSpan.FromSeconds(0.25f);
        private bool isTapInterval = false;
        public bool IsTapInterval => isTapInterval;

        /// <summary>
        /// Kept apart from AddTo(this) so each new press can cancel only the pending tap timer and
        /// leave every other subscription alone.
        /// </summary>
        private CompositeDisposable tapTimerDisposable = new CompositeDisposable();

        /// <summary>
        /// The heart counter overshoots, then settles, with each step lasting this many seconds.
        /// Entering the menu top it goes to 1 + 0.1 = 1.1, then 1.0. Leaving it goes to 0.6 - 0.1 =
        /// 0.5, then 0.6.
        /// </summary>
        private float countHeartScaleSpeed = 0.1f;
        private float countHeartScaleMax = 1f;
        private float countHeartScaleMin = 0.6f;
        private float countHeartScaleBuffer = 0.1f;
        private void Start()
        {
            SingletonMonoBehaviour<ScreenOverPoint>.Instance.Initialize();
            boostButton.AddListener(OnClickBoostButton);
            twitterButton.AddListener(OnClickTwitterButton);
            instagramButton.AddListener(OnClickInstagramButton);
            adRewardButton.AddListener(OnClickAdBoostButton);
            adRewardRareButton.AddListener(OnClickAdRareBoostButton);
            // Setup waits one frame, so the subscriptions and the BGM choice first read the
            // singletons after every Start call of this frame has run.
            Observable.NextFrame()
                .Subscribe(_ =>
                {
                    SetObservableHariBallScore();
                    SetObservableCharaTapEventTrigger();
                    SetObservableGatherSE();
                    SetObservableMain();
                    SetObservableSNSButtonVisible();
                    SetObservableCountHeartScaling();
                    
                    // BGM切り替え
                    if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value)
                    {
                        SingletonMonoBehaviour<BGMPlayer>.Instance.Play("rewards", 1f, 1f, 1f, true);
                    }
                    else
                    {
                        SingletonMonoBehaviour<BGMPlayer>.Instance.Play("normal", 1f, 1f, 1f, true);
                    }
                })
                .AddTo(this);
        }

        private void OnDestroy()
        {
            // The tap timer was never added to this component, so it has to be disposed by hand.
            tapTimerDisposable.Clear();
        }

        /// <summary>
        /// Set when the app goes to the background in an idle state; on return it leads to one
        /// rectangle popup.
        /// </summary>
        private bool isRectangle;
        /// <summary>
        /// True while a rectangle popup is open; only that popup's close callback resets it, so a
        /// second popup cannot stack on the first.
        /// </summary>
        private bool isRectangleDialogueClose;
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                //　バックグラウンドに切り替わったとき
                if (!SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading && !SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsShowingInterstital && !SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsShowingRewardVideo && !isRectangle && !SingletonMonoBehaviour<GameData>.Instance.IsPurchaseProcessing && !SingletonMonoBehaviour<GameData>.Instance.IsLoadRoomTexture)
                {
                    isRectangle = true;
                }
            }
            else
            {
                //　フォーカス状態になったとき
                //　バックグラウンドで長方形の広告を表示していた場合のみ
                //　ポップアップを表示するようにする
                if (isRectangle && !isRectangleDialogueClose)
                {
                    isRectangle = false;
                    isRectangleDialogueClose = true;

                    // 長方形広告ポップアップを表示
                    SingletonMonoBehaviour<DialogueManager>.Instance.CreatePopUpDialogue(rectangleDialoguePrefab, DialogueManager.DialogueType.FrontUI);
                    // The popup just created is assumed to be the top popup, so its
                    // RectangleDialogueControl gets the close callback.
                    SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<RectangleDialogueControl>().Initialize(() =>
                    {
                        isRectangleDialogueClose = false;
                    });
                }
            }
        }
        private void SetObservableMain()
        {
            // Runs every frame. Besides the new-item badges, it completes every finished clothes
            // and friend job and advances the popup state.
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    newIconClothes.enabled = SingletonMonoBehaviour<GameData>.Instance.IsExistNewClothes();
                    newIconFriend.enabled = SingletonMonoBehaviour<GameData>.Instance.IsExistNewFriend();
                    //　衣装の配達が終わったものを回収
                    for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax; i++)
                    {
                        if (SingletonMonoBehaviour<GameData>.Instance.IsDeliveryFinish(i))
                        {
                            SingletonMonoBehaviour<GameData>.Instance.LevelUpClothes(i);
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "levelup");
                        }
                    }

                    //　友達の作る作業が終わったものを回収
                    for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.friendValidMax; i++)
                    {
                        if (SingletonMonoBehaviour<GameData>.Instance.IsMakeFinish(i))
                        {
                            SingletonMonoBehaviour<GameData>.Instance.LevelUpFriend(i);
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "levelup");
                        }
                    }

                    popUpStateControl.UpdatePopUpState();

                    // FinishADGInterstitialCount counts down in frames. With a count of 3 the
                    // frames give 2, 1, 0 and then -1, so the timeout acts on the fourth frame. It
                    // moves on only if the state is still ShowInterstitial, then clears the
                    // request.
                    if (popUpStateControl.IsRequestFinishADGInterstitial)
                    {
                        popUpStateControl.FinishADGInterstitialCount--;
                        if (popUpStateControl.FinishADGInterstitialCount < 0)
                        {
                            //　広告が一定時間経っても表示されないとき
                            //　次のポップアップを表示する
                            if (popUpStateControl.PopUpStates == PopUpStateControl.PopUpState.ShowInterstitial)
                            {
                                popUpStateControl.NextPopUpState();
                            }
                            popUpStateControl.IsRequestFinishADGInterstitial = false;
                            popUpStateControl.FinishADGInterstitialCount = 0;
                        }
                    }
                })
                .AddTo(this);
        }
        private void SetObservableHariBallScore()
        {
            // ObserveEveryValueChanged checks the value each frame and also emits the starting
            // value, so the text is filled on the first frame as well as after each change.
            this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction)
                .Subscribe(_ =>
                {
                    var score = SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction;
                    scoreText.text = Utility.ToUnitValueString(score);
                })
                .AddTo(this);
        }

        private void SetObservableGatherSE()
        {
            // IsPlayGatherSE is reset right after playing, so however often it is set within one
            // frame, one sound plays.
            this.UpdateAsObservable()
                .Where(_ => SingletonMonoBehaviour<GameRulesData>.Instance.IsPlayGatherSE)
                .Subscribe(_ =>
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "gather");
                    SingletonMonoBehaviour<GameRulesData>.Instance.IsPlayGatherSE = false;
                })
                .AddTo(this);
        }

        private void SetObservableSNSButtonVisible()
        {
            // The first emitted value also sets snsObject's starting visibility. The SNS post
            // callbacks write the same object later.
            this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop())
                .Subscribe(isMenuTop =>
                {
                    VisivleShareObject(isMenuTop);
                })
                .AddTo(this);
        }

        private void SetObservableCountHeartScaling()
        {
            // Skip(1) drops the starting value, so the heart only animates on a real change of the
            // menu top.
            this.ObserveEveryValueChanged(_ => SingletonMonoBehaviour<DialogueManager>.Instance.IsMenuTop())
                .Skip(1)
                .Subscribe(isMenuTop =>
                {
                    float pingPongScale = isMenuTop ? countHeartScaleMax : countHeartScaleMin;
                    float pingPongBuffScale = isMenuTop ? countHeartScaleMax + countHeartScaleBuffer : countHeartScaleMin - countHeartScaleBuffer;
                    var seq = DOTween.Sequence();
                    seq.Append(countHeartScalePoint.DOScale(pingPongBuffScale, countHeartScaleSpeed));
                    seq.Append(countHeartScalePoint.DOScale(pingPongScale, countHeartScaleSpeed));
                    seq.OnComplete(() =>
                    {
                        seq.Complete();
                    });
                })
                .AddTo(this);
        }

        private void SetObservableCharaTapEventTrigger()
        {
            // The trigger component is added at runtime, so charaTapArea needs no
            // ObservableEventTrigger in the scene.
            var eventTrigger = charaTapArea.gameObject.AddComponent<ObservableEventTrigger>();
            eventTrigger.OnPointerDownAsObservable()
                .Subscribe(_ =>
                {
                    isTapInterval = true;
                    // Clearing first restarts the window from the latest press instead of letting
                    // an older timer close it early.
                    tapTimerDisposable.Clear();
                    Observable.Timer(tapIntervalTime)
                        .Subscribe(time =>
                        {
                            isTapInterval = false;
                        })
                        .AddTo(tapTimerDisposable);
                })
                .AddTo(this);
            eventTrigger.OnPointerClickAsObservable()
                .Where(_ => isTapInterval)
                .Subscribe(_ =>
                {
                    animationManager.OnClickCharacter();
                    wordBallControl.OnClickChara();
                })
                .AddTo(this);
        }

        private void OnClickBoostButton()
        {
            //　1度押したら2度押せない
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Value) return;
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value) return;

            SingletonMonoBehaviour<GameRulesData>.Instance.BoostStart();
            // IsFirstBoostMode is only ever switched from false to true here.
            if (!SingletonMonoBehaviour<GameData>.Instance.IsFirstBoostMode)
            {
                SingletonMonoBehaviour<GameData>.Instance.IsFirstBoostMode = true;
            }
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }
        private void OnClickAdBoostButton()
        {
            //　1度押したら2度押せない
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Value) return;
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value) return;

            SingletonMonoBehaviour<DialogueManager>.Instance.CreatePopUpDialogue(adRewardDialoguePrefab, DialogueManager.DialogueType.FrontUI);
            // The callback passed to AdRewardControl sets the boost type to Normal and logs the ad
            // view; this method does not start the boost.
            SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<AdRewardControl>().Initialize(() =>
            {
                SingletonMonoBehaviour<GameData>.Instance.AdBoostType = GameDataStorage.AdBoostType.Normal;
                AnalyticsTracker.SendWatchingAdMovie(AnalyticsTracker.AdRewardNameBoost);
            });
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }
        private void OnClickAdRareBoostButton()
        {
            //　1度押したら2度押せない
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveBoost.Value) return;
            if (SingletonMonoBehaviour<GameRulesData>.Instance.IsActiveAdBoost.Value) return;

            SingletonMonoBehaviour<DialogueManager>.Instance.CreatePopUpDialogue(adRewardRareDialoguePrefab, DialogueManager.DialogueType.FrontUI);
            SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<AdRewardControl>().Initialize(() =>
            {
                SingletonMonoBehaviour<GameData>.Instance.AdBoostType = GameDataStorage.AdBoostType.Rare;
                // The rare reward also resets AdRewardBoostCount to 0, which the normal reward
                // leaves as it is.
                SingletonMonoBehaviour<GameRulesData>.Instance.AdRewardBoostCount = 0;
                AnalyticsTracker.SendWatchingAdMovie(AnalyticsTracker.AdRewardNameBoost);
            });
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }


        private void OnClickTwitterButton()
        {
            // PostSNSManager reports the visibility to use through the callback, and that value is
            // applied to the share buttons.
            SingletonMonoBehaviour<PostSNSManager>.Instance.PostTwitterHome((isActive) =>
            {
                VisivleShareObject(isActive);
            });
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }
        private void OnClickInstagramButton()
        {
            SingletonMonoBehaviour<PostSNSManager>.Instance.PostInstagramHome((isActive) =>
            {
                VisivleShareObject(isActive);
            });
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }
        private void VisivleShareObject(bool isActive)
        {
            snsObject.SetActive(isActive);
        }
    }
}
