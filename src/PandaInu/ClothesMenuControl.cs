/*
 * Builds a list of clothes entries, one ClothesNode for each index below Storage.clothesValidMax,
 * and keeps each entry in step with the GameData singleton. Start creates the first two nodes at
 * once and the rest one per 0.01-second UniRx tick. Each node gets click handlers and a set of
 * subscriptions: reactive ones on GameData values and per-frame ones that pick the button state,
 * the ad button and the delivery timer. Clicks on the main button are routed by the node's
 * ButtonState to level-up or delivery. Both routes check IsCanLevelUpClothes, save, and play a
 * sound. All game data stays in GameData; this class only holds the nodes in clothesNodes, indexed
 * by clothes number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;

namespace TelvaBex.PandaInu
{
    public class ClothesMenuControl : DialogueBase
    {
        /// <summary>
        /// Localization keys shown in place of name and price while an entry is still locked.
        /// </summary>
        private static readonly string SecretDisplayNameKey = "secret_displayName";
        private static readonly string SecretPriceKey = "secret_price";
        private static readonly string SecretExplanationKey = "secret_explanation_clothes";
        private static readonly int ClothesStatusNormalRate = 90;
        /// <summary>
        /// Both format keys take index + 1, so index 0 uses "clothes_data_name_1".
        /// </summary>
        private static readonly string ClothesNameKey = "clothes_data_name_{0}";
        private static readonly string ClothesMsgKey = "clothes_data_status_msg_{0}";

        [SerializeField]
        private ExpansionButton dataButtonOn;
        [SerializeField]
        private ExpansionButton dataButtonOff;
        [SerializeField]
        private GameObject clothesNodePrefab;
        [SerializeField]
        private Transform targetContent;
        [SerializeField]
        private ClothesIconDataList clothesIconDataList;
        [SerializeField]
        private GameObject adRewardDialoguePrefab;
        [SerializeField]
        private ShopDialogueControl.ItemButtonData[] itemButtonData;

        /// <summary>
        /// Seconds between delayed node creations; the first firstCreateCount nodes are made
        /// synchronously in Start.
        /// </summary>
        private float nodeCreateSpeed = 0.01f;
        private int firstCreateCount = 2;
        /// <summary>
        /// Filled as nodes are created, so entries past the last created index stay null until the
        /// timer reaches them.
        /// </summary>
        private ClothesNode[] clothesNodes;
        /// <summary>
        /// True while the staggered creation is still running; it is cleared by the interval's
        /// completion callback.
        /// </summary>
        private bool isNodeCreate = false;

        public bool IsNodeCreate { get { return isNodeCreate; } }

        /// <summary>
        /// Precondition: every entry up to clothesValidMax must exist, so call this only once
        /// IsNodeCreate is false. Otherwise SetUpClothesStatus reads null nodes.
        /// </summary>
        public void UpdateClothesMenuData()
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax; i++)
            {
                SetUpClothesStatus(i);
            }

            ChangeDataButton();
        }

        /// <summary>
        /// Refreshes every text and icon of one node from GameData; also called on each level
        /// change.
        /// </summary>
        public void SetUpClothesStatus(int index)
        {
            UpdateClothesNameText(index);
            UpdateClothesIcon(index);
            UpdateLevelValueText(index);
            UpdateExplanationText(index);
            UpdatePriceValueText(index);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Both buttons toggle the same mode; ChangeDataButton keeps exactly one of them
            // visible.
            dataButtonOn.AddListener(OnClickDataButton);
            dataButtonOff.AddListener(OnClickDataButton);

            ChangeDataButton();

            int maxCount = SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax;
            // Sized up front so CreateClothesNode can store into any index as the timer reaches
            // it.
            clothesNodes = new ClothesNode[maxCount];

            //最初の要素数作る
            for(var i = 0; i < firstCreateCount; i++)
            {
                CreateClothesNode(i);                
            }

            isNodeCreate = true;
            // The closure increments count, so successive ticks create indexes firstCreateCount,
            // firstCreateCount + 1, and so on.
            var count = firstCreateCount;
            // Take(max - firstCreateCount) limits the ticks to the remaining nodes. For example,
            // with 30 clothes, 28 ticks create indexes 2 to 29 and then completion clears
            // isNodeCreate. This assumes clothesValidMax is at least firstCreateCount. AddTo(this)
            // ends the stream when this component is destroyed.
            Observable.Interval(TimeSpan.FromSeconds(nodeCreateSpeed)).Take(SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax - firstCreateCount)
                .Subscribe(_ => { 
                    CreateClothesNode(count);
                    count++;
                }
                , () => { isNodeCreate = false; }).AddTo(this);

        }

        private void CreateClothesNode(int index)
        {
            var clothesNode = Instantiate(clothesNodePrefab, targetContent).GetComponent<ClothesNode>();

            //タップエリアを押したときのためにだいぶ違うやり方してる
            var pointerTrigger = clothesNode.TapArea.AddComponent<ObservablePointerClickTrigger>();

            //コピー先が変わらないように変数作っとく
            var clothesNumber = index;
            // Each lambda captures clothesNumber, so a node always reports its own index.
            pointerTrigger.OnPointerClickAsObservable().Subscribe(_ => ClickClothesNode(clothesNumber)).AddTo(this);

            //メインのボタンと広告表示ボタンの取得
            clothesNode.Button.AddListener(()=> OnClickButton(clothesNumber));
            clothesNode.AdRewardButton.AddListener(() => OnClickAdRewardButton(clothesNumber));

            //クロージングオブジェクトに初期化して渡しておく
            clothesNodes[clothesNumber] = clothesNode;

            // The status text is localized once at creation, using the same index + 1 key
            // numbering.
            var key = string.Format(ClothesMsgKey, clothesNumber+1);
            clothesNodes[clothesNumber].Status.text =SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key);

            // UniRx ReactiveProperty subscriptions emit the current value on subscribe, so the
            // node is set up here immediately and again by SetUpClothesStatus.
            SetObservableData(clothesNumber);
            SetUpClothesStatus(clothesNumber);
        }

        private void ChangeDataButton()
        {
            dataButtonOn.gameObject.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
            dataButtonOff.gameObject.SetActive(!SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
        }

        private void OnClickButton(int index)
        {
            // ButtonState is rewritten every frame by the update subscription in
            // SetObservableData. NotLevelUp, NotBuy and None fall through and do nothing.
            switch (clothesNodes[index].ButtonState)
            {
                case ClothesNode.ClothesNodeState.LevelUp:
                    OnClickLevelUpButton(index);
                    break;
                case ClothesNode.ClothesNodeState.Buy:
                    OnClickDeliveryClothes(index);
                    break;
                default:
                    break;
            }
        }

        private void OnClickLevelUpButton(int index)
        {
            // Read before the gate, but only used when the level-up goes ahead.
            var data = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index];

            //レベルアップできるかどうかのチェック
            if (SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpClothes(index) == false)
            {
                return;
            }

            //所持していなかったらレベルアップ入手出来る
            if (data.Have.Value == false)
            {                
                SingletonMonoBehaviour<GameData>.Instance.ClothesSelect(index);
            }

            SingletonMonoBehaviour<GameData>.Instance.LevelUpClothes(index);

            // Saves after the level change and before CheckNewIcon, which recomputes which clothes
            // are flagged new.
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            //レベルが上がったので新しく買える服があるかをチェック
            SingletonMonoBehaviour<GameData>.Instance.CheckNewIcon();

            //iconや装備とかの変化は見る方で受け取る
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "levelup");
        }

        private void OnClickDeliveryClothes(int index)
        {
            //このへんでレベルあがるかどうかのチェック
            if (SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpClothes(index) == false)
            {
                return;
            }

            SingletonMonoBehaviour<GameData>.Instance.MakeClothes(index);

            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        private void OnClickAdRewardButton(int index)
        {
            //追加チェック
            if (SingletonMonoBehaviour<GameData>.Instance.IsDeliveryClothes(index) == false)
            {
                return;
            }

            if (SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsValidPlatform() == false)
            {
                return;
            }

            if(GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded() == false)
            {
                return;
            }

            SingletonMonoBehaviour<DialogueManager>.Instance.CreatePopUpDialogue(adRewardDialoguePrefab, DialogueManager.DialogueType.FrontUI);

            //広告表示して配達時間スキップ
            SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<AdRewardControl>().Initialize
                (() => 
                {
                    SingletonMonoBehaviour<GameData>.Instance.DeliveryTimeSkip(index);
                    AnalyticsTracker.SendWatchingAdMovie(AnalyticsTracker.AdRewardNameClothes);
                }
                );

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        private void ClickClothesNode(int clothesNum)
        {
            // Unowned clothes cannot be equipped, so a tap on them is ignored.
            if (SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[clothesNum].Have.Value == false)
            {
                return;
            }

            // The sound plays only when the selection changes, but ClothesSelect is still called
            // for a re-tap.
            if(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value != clothesNum)
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
            }

            SingletonMonoBehaviour<GameData>.Instance.ClothesSelect(clothesNum);            
        }

        private void OnClickDataButton()
        {
            // Flipping this property also drives the per-node ClothesDataOn and ClothesDataOff
            // subscriptions for owned entries.
            SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value = !SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value;
            ChangeDataButton();
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        private void UpdateClothesNameText(int index)
        {
            // The real name appears only once owned; until then the shared secret name is shown.
            if(SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index].Have.Value)
            {
                //ここの＋1は名前と説明用のやつ
                var key = string.Format(ClothesNameKey, index + 1);
                clothesNodes[index].ClothesNameText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key);
            } else
            {
                clothesNodes[index].ClothesNameText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SecretDisplayNameKey);
            }
        }

        private void UpdateClothesIcon(int index)
        {
            //持っていたら服のイメージ
            if (SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index].Have.Value)
            {
                clothesNodes[index].ClothesIcon.sprite = clothesIconDataList.list[index].icon;
            }
        }

        private void UpdateLevelValueText(int index)
        {
            var data = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index];
            clothesNodes[index].ClothesLevelValueText.text = string.Format("{0}", data.Level);
        }

        private void UpdateExplanationText(int index)
        {
            var data = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index];

            if (data.Have.Value)
            {
                //エフェクトをかけた後の値を説明に表示する
                var tapEffectedValue = SingletonMonoBehaviour<GameData>.Instance.CalcEffectedValue
                    (data.TapProduction, FriendData.Effect.TapProduction, false, GameDataStorage.AdBoostType.None);

                var autoEffectedValue = SingletonMonoBehaviour<GameData>.Instance.CalcEffectedValue
                    (data.AutoProduction, FriendData.Effect.AutoProduction, false, GameDataStorage.AdBoostType.None);

                var tapExplanation = Utility.ToUnitValueString(tapEffectedValue);
                var autoExplanation = Utility.ToUnitValueString(autoEffectedValue);
                
                clothesNodes[index].ExplanationData_1.text = tapExplanation;
                clothesNodes[index].ExplanationData_2.text = autoExplanation;
            } else
            {
                clothesNodes[index].ExplanationData_1.text = "";
                clothesNodes[index].ExplanationData_2.text = "";
            }
        }

        private void UpdatePriceValueText(int index)
        {
            //再レベルアップの時は見る必要なし、購入できる条件や金額の変化でUpdate
            if (index == 0 || SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index-1].Have.Value)
            {
                var nextPrice = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index].LevelUpEffectedAmount;
                clothesNodes[index].PriceText.text = Utility.ToUnitValueString(nextPrice);
            } else
            {
                clothesNodes[index].PriceText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SecretPriceKey);
            }
        }

        private void UpdateTimeValueText(int index)
        {
            // Adding 1.0 and truncating means a positive wait never shows 0: 4.2 seconds shows
            // "5", and exactly 4.0 also shows "5".
            int waitSec = (int)(SingletonMonoBehaviour<GameData>.Instance.GetDeliveryWaitTime(index) + 1.0);
            clothesNodes[index].DeliveryTimeText.text = string.Format("{0}", waitSec);
        }

        private void SetObservableData(int index)
        {
            //状態に以外で取れるのはあらかじめ取ってあった、Newとか
            var clothesData = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index];

            //最初Newのイメージは表示しない
            clothesNodes[index].NewIcon.enabled = false;
            clothesData.IsNew.Subscribe(_ => clothesNodes[index].NewIcon.enabled = clothesData.IsNew.Value).AddTo(this);

            //レベル購入したときの初期化も兼ねる
            clothesData.Have.Subscribe(
                x => 
                {
                    clothesNodes[index].ClothesLevelValueText.enabled = clothesData.Have.Value;
                    clothesNodes[index].ClothesLevelText.enabled = clothesData.Have.Value;
                    clothesNodes[index].DeliveryTimer.SetActive(false);
                }
            ).AddTo(this);

            //切り替えるやつ
            SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Where(_ => clothesData.Have.Value).Subscribe(
                _ =>
                {
                    clothesNodes[index].ClothesDataOn.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                    clothesNodes[index].ClothesDataOff.SetActive(!SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                }
            ).AddTo(this);

            // Runs when ownership turns true, including on subscribe if already owned. It applies
            // the current mode, hides the not-owned text and shows the level-up panel.
            clothesData.Have.Where(_ => clothesData.Have.Value).Subscribe(_ => 
            { 
                clothesNodes[index].ClothesDataOn.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                clothesNodes[index].ClothesDataOff.SetActive(!SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                clothesNodes[index].NotHaveText.enabled = false;
                clothesNodes[index].LevelUpData.SetActive(true);
            }
            ).AddTo(this);

            //状態の変化
            //Updateで更新をすれば、配達状態のときでもボタンが表示されていて有効になるときに、一貫して配達中のボタンになる
            this.UpdateAsObservable().Subscribe(
                _ =>
                {
                    if (SingletonMonoBehaviour<GameData>.Instance.IsDeliveryClothes(index))
                    {
                        clothesNodes[index].ButtonState = ClothesNode.ClothesNodeState.None;

                        //広告が表示できる条件かチェックして出す
                        if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded() &&
                            SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsValidPlatform())
                        {
                            clothesNodes[index].AdRewardButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            clothesNodes[index].AdRewardButton.gameObject.SetActive(false);
                        }
                    }
                    else if (index == 0 || SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index - 1].Have.Value)
                    {
                        if (SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[index].Have.Value)
                        {
                            if (SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpClothes(index))
                            {
                                clothesNodes[index].ButtonState = ClothesNode.ClothesNodeState.LevelUp;
                            }
                            else
                            {
                                clothesNodes[index].ButtonState = ClothesNode.ClothesNodeState.NotLevelUp;
                            }
                        }
                        else
                        {
                            if (SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpClothes(index))
                            {
                                clothesNodes[index].ButtonState = ClothesNode.ClothesNodeState.Buy;
                            }
                            else
                            {
                                clothesNodes[index].ButtonState = ClothesNode.ClothesNodeState.NotBuy;
                            }
                        }

                        clothesNodes[index].AdRewardButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        clothesNodes[index].AdRewardButton.gameObject.SetActive(false);
                        clothesNodes[index].ButtonState = ClothesNode.ClothesNodeState.None;
                    }

                    var currentState = clothesNodes[index].ButtonState;

                    // None hides the main button and returns before the itemButtonData lookup, so
                    // index 4 is never used.
                    if (currentState == ClothesNode.ClothesNodeState.None)
                    {
                        clothesNodes[index].Button.gameObject.SetActive(false);

                        return;
                    }
                    else
                    {
                        //ボタンの押せる条件保持してるもの（簡易）
                        if(clothesNodes[index].ButtonState == ClothesNode.ClothesNodeState.NotBuy ||
                            clothesNodes[index].ButtonState == ClothesNode.ClothesNodeState.NotLevelUp)
                        {
                            clothesNodes[index].Button.TriggerEnabled = false;
                        } 
                        else
                        {
                            clothesNodes[index].Button.TriggerEnabled = true;
                        }
                    }

                    // Indexed by enum value: NotLevelUp is 0, LevelUp 1, NotBuy 2 and Buy 3.
                    // itemButtonData therefore needs at least four entries in that order.
                    var buttonData = itemButtonData[(int)currentState];

                    clothesNodes[index].Button.gameObject.SetActive(true);
                    clothesNodes[index].Button.ButtonImage.sprite = buttonData.ImageSprite;
                    clothesNodes[index].ButtonText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(buttonData.TextKey);

                }).AddTo(this);

            //装備（selectIcon）が変わったか
            SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Subscribe(_ =>
            {
                // Only the node whose index matches the equipped clothes shows its select icon.
                var select = SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value == index;
                clothesNodes[index].SelectIcon.enabled = select; 
            }).AddTo(this);

            //レベルが上がったか
            clothesData.Level.Subscribe(_ =>
            {
                // With a level cap of 10, reaching level 10 shows LevelMaxText and hides the price
                // icon and text. Every level emission, including the first, also refreshes all
                // texts through SetUpClothesStatus.
                var levelMax = clothesData.Level.Value >= SingletonMonoBehaviour<GameData>.Instance.Storage.clothesLevelMax;
                clothesNodes[index].LevelMaxText.enabled = levelMax;
                clothesNodes[index].PriceIcon.enabled = !levelMax;
                clothesNodes[index].PriceText.enabled = !levelMax;

                //このなかだと分かりやすいと思うので他の値はこのタイミングで初期化する
                SetUpClothesStatus(index);
            }
            ).AddTo(this);

            //配達中
            this.UpdateAsObservable().Select(_ => SingletonMonoBehaviour<GameData>.Instance.IsDeliveryClothes(index)).Where(isDelivery => isDelivery == true).Subscribe(isDelivery =>{
                clothesNodes[index].DeliveryTimer.SetActive(isDelivery);
                clothesNodes[index].LevelUpData.SetActive(!isDelivery);
                UpdateTimeValueText(index);
            }).AddTo(this);
        }
    }
}
