using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// The companions menu, the counterpart of ClothesMenuControl: one ClothesNode row per
    /// companion index up to friendValidMax, built over several frames, so callers must check
    /// IsNodeCreate before touching rows that may not exist yet. A companion is made (paid once,
    /// then a wait that HomeControl finishes) and afterwards levelled up.
    /// </summary>
    public class FriendMenuControl : DialogueBase
    {
        private static readonly string SecretDisplayNameKey = "secret_displayName";
        private static readonly string SecretPriceKey = "secret_price";
        private static readonly string SecretExplanationKey = "secret_explanation_friend";
        private static readonly string FriendNameKey = "friend_data_name_{0}";
        private static readonly string FriendMsgKey = "friend_data_status_msg_{0}";

        [SerializeField]
        private ExpansionButton dataButtonOn;
        [SerializeField]
        private ExpansionButton dataButtonOff;
        [SerializeField]
        private GameObject friendNodePrefab;
        [SerializeField]
        private Transform targetContent;
        [SerializeField]
        private FriendIconDataList friendIconDataList;
        [SerializeField]
        private GameObject adRewardDialoguePrefab;
        [SerializeField]
        private ShopDialogueControl.ItemButtonData[] itemButtonData;

        /// <summary>
        /// Seconds between rows after the first batch, as in the clothes menu.
        /// </summary>
        private float nodeCreateSpeed = 0.01f;
        private int firstCreateCount = 2;
        private ClothesNode[] friendNodes;
        /// <summary>
        /// True while rows are still being created in the background.
        /// </summary>
        private bool isNodeCreate = false;

        public bool IsNodeCreate { get { return isNodeCreate; } }

        /// <summary>
        /// Every index up to friendValidMax must already have a row (IsNodeCreate false).
        /// </summary>
        public void UpdateFriendMenuData()
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.friendValidMax; i++)
            {
                SetUpFriendStatus(i);
            }

            ChangeDataButton();
        }

        /// <summary>
        /// Refreshes the texts and icon of one row from GameData; the row at index must exist.
        /// </summary>
        public void SetUpFriendStatus(int index)
        {
            UpdateFriendNameText(index);
            UpdateFriendIcon(index);
            UpdateLevelValueText(index);
            UpdateStatusText(index);
            UpdateExplanationText(index);
            UpdatePriceValueText(index);
        }

        void Start()
        {
            dataButtonOn.AddListener(OnClickDataButton);
            dataButtonOff.AddListener(OnClickDataButton);

            ChangeDataButton();

            int maxCount = SingletonMonoBehaviour<GameData>.Instance.Storage.friendValidMax;
            friendNodes = new ClothesNode[maxCount];

            for (var i = 0; i < firstCreateCount; i++)
            {
                CreateFriendNode(i);
            }

            isNodeCreate = true;
            var count = firstCreateCount;
            Observable.Interval(TimeSpan.FromSeconds(nodeCreateSpeed)).Take(maxCount - firstCreateCount)
                .Subscribe(_ =>
                {
                    CreateFriendNode(count);
                    count++;
                }
                , () => { isNodeCreate = false; }).AddTo(this);
        }

        /// <summary>
        /// Builds one row, wires its buttons, and subscribes it to GameData so it keeps itself up
        /// to date. Companion rows have no tap action, so the row's TapArea and SelectIcon are
        /// left as the prefab has them.
        /// </summary>
        private void CreateFriendNode(int index)
        {
            var friendNode = Instantiate(friendNodePrefab, targetContent).GetComponent<ClothesNode>();

            var friendNumber = index;
            friendNode.Button.AddListener(() => OnClickButton(friendNumber));
            friendNode.AdRewardButton.AddListener(() => OnClickAdRewardButton(friendNumber));

            friendNodes[friendNumber] = friendNode;

            SetObservableData(friendNumber);
            SetUpFriendStatus(friendNumber);
        }

        private void ChangeDataButton()
        {
            dataButtonOn.gameObject.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
            dataButtonOff.gameObject.SetActive(!SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
        }

        /// <summary>
        /// The action follows the state the per-frame update last stored; Buy stands for making.
        /// </summary>
        private void OnClickButton(int index)
        {
            switch (friendNodes[index].ButtonState)
            {
                case ClothesNode.ClothesNodeState.LevelUp:
                    OnClickLevelUpButton(index);
                    break;
                case ClothesNode.ClothesNodeState.Buy:
                    OnClickMakeFriend(index);
                    break;
                default:
                    break;
            }
        }

        private void OnClickLevelUpButton(int index)
        {
            if (SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpFriend(index) == false)
            {
                return;
            }

            SingletonMonoBehaviour<GameData>.Instance.LevelUpFriend(index);

            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            SingletonMonoBehaviour<GameData>.Instance.CheckNewIcon();

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "levelup");
        }

        /// <summary>
        /// Pays for a companion not yet owned and starts its making wait; HomeControl levels it up
        /// to 1 when the wait is over.
        /// </summary>
        private void OnClickMakeFriend(int index)
        {
            if (SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpFriend(index) == false)
            {
                return;
            }

            SingletonMonoBehaviour<GameData>.Instance.MakeFriend(index);

            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// Each check is done again at click time because the ad may unload or the making may end
        /// after the button was shown.
        /// </summary>
        private void OnClickAdRewardButton(int index)
        {
            if (SingletonMonoBehaviour<GameData>.Instance.IsMakeFriend(index) == false)
            {
                return;
            }

            if (SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsValidPlatform() == false)
            {
                return;
            }

            if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded() == false)
            {
                return;
            }

            SingletonMonoBehaviour<DialogueManager>.Instance.CreatePopUpDialogue(adRewardDialoguePrefab, DialogueManager.DialogueType.FrontUI);

            SingletonMonoBehaviour<DialogueManager>.Instance.GetPopUpTopDialogue().GetComponent<AdRewardControl>().Initialize
                (() =>
                {
                    SingletonMonoBehaviour<GameData>.Instance.FriendMakeTimeSkip(index);
                    AnalyticsTracker.SendWatchingAdMovie(AnalyticsTracker.AdRewardNameFriend);
                }
                );

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        private void OnClickDataButton()
        {
            SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value = !SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value;
            ChangeDataButton();
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// A row is in line (its name hidden but its price and effect shown) once the companion
        /// before it is owned.
        /// </summary>
        private bool IsInLine(int index)
        {
            return index == 0 || SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index - 1].Have.Value;
        }

        private void UpdateFriendNameText(int index)
        {
            var key = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index].Have.Value
                ? string.Format(FriendNameKey, index + 1) : SecretDisplayNameKey;
            friendNodes[index].ClothesNameText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key);
        }

        /// <summary>
        /// Owned companions show their icon, the others their shadow; the icon list order must
        /// match FriendDataArray.
        /// </summary>
        private void UpdateFriendIcon(int index)
        {
            var iconData = friendIconDataList.list[index];
            friendNodes[index].ClothesIcon.sprite = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index].Have.Value
                ? iconData.icon : iconData.shadowIcon;
        }

        private void UpdateLevelValueText(int index)
        {
            var data = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index];
            friendNodes[index].ClothesLevelValueText.text = string.Format("{0}", data.Level.Value);
        }

        /// <summary>
        /// The effect description is shown from the row in line on; later rows keep it secret.
        /// </summary>
        private void UpdateStatusText(int index)
        {
            var key = IsInLine(index) ? string.Format(FriendMsgKey, index + 1) : SecretExplanationKey;
            friendNodes[index].Status.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(key);
        }

        /// <summary>
        /// The first line shows the companion's effect rate in percent; the second is unused.
        /// </summary>
        private void UpdateExplanationText(int index)
        {
            var data = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index];
            friendNodes[index].ExplanationData_1.text = data.Have.Value ? string.Format("+{0}%", data.EffectRate) : "";
            friendNodes[index].ExplanationData_2.text = "";
        }

        private void UpdatePriceValueText(int index)
        {
            if (IsInLine(index))
            {
                var nextPrice = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index].LevelUpEffectedAmount;
                friendNodes[index].PriceText.text = Utility.ToUnitValueString(nextPrice);
            }
            else
            {
                friendNodes[index].PriceText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SecretPriceKey);
            }
        }

        /// <summary>
        /// Rounds the remaining seconds up, so the timer reads 0 only once nothing is left.
        /// </summary>
        private void UpdateTimeValueText(int index)
        {
            int waitSec = (int)(SingletonMonoBehaviour<GameData>.Instance.GetMakeWaitTime(index) + 1.0);
            friendNodes[index].DeliveryTimeText.text = string.Format("{0}", waitSec);
        }

        private void SetObservableData(int index)
        {
            var friendData = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index];

            friendNodes[index].NewIcon.enabled = false;
            friendData.IsNew.Subscribe(_ => friendNodes[index].NewIcon.enabled = friendData.IsNew.Value).AddTo(this);

            friendData.Have.Subscribe(
                x =>
                {
                    friendNodes[index].ClothesLevelValueText.enabled = friendData.Have.Value;
                    friendNodes[index].ClothesLevelText.enabled = friendData.Have.Value;
                    // The per-frame making subscription shows the timer again while a wait runs.
                    friendNodes[index].DeliveryTimer.SetActive(false);
                }
            ).AddTo(this);

            SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Where(_ => friendData.Have.Value).Subscribe(
                _ =>
                {
                    friendNodes[index].ClothesDataOn.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                    friendNodes[index].ClothesDataOff.SetActive(!SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                }
            ).AddTo(this);

            friendData.Have.Where(_ => friendData.Have.Value).Subscribe(_ =>
            {
                friendNodes[index].ClothesDataOn.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                friendNodes[index].ClothesDataOff.SetActive(!SingletonMonoBehaviour<GameData>.Instance.IsMenuDataMode.Value);
                friendNodes[index].NotHaveText.enabled = false;
                friendNodes[index].LevelUpData.SetActive(true);
            }
            ).AddTo(this);

            // Owning the companion before brings this row in line: its price and effect show.
            if (index > 0)
            {
                SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index - 1].Have.Skip(1).Subscribe(_ => SetUpFriendStatus(index)).AddTo(this);
            }

            // The button state is worked out every frame, so it follows the held hearts and the
            // making wait without further events.
            this.UpdateAsObservable().Subscribe(
                _ =>
                {
                    if (SingletonMonoBehaviour<GameData>.Instance.IsMakeFriend(index))
                    {
                        friendNodes[index].ButtonState = ClothesNode.ClothesNodeState.None;

                        if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded() &&
                            SingletonMonoBehaviour<GoogleAdsUtility>.Instance.IsValidPlatform())
                        {
                            friendNodes[index].AdRewardButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            friendNodes[index].AdRewardButton.gameObject.SetActive(false);
                        }
                    }
                    else if (IsInLine(index))
                    {
                        var canPay = SingletonMonoBehaviour<GameData>.Instance.IsCanLevelUpFriend(index);
                        if (friendData.Have.Value)
                        {
                            friendNodes[index].ButtonState = canPay ? ClothesNode.ClothesNodeState.LevelUp : ClothesNode.ClothesNodeState.NotLevelUp;
                        }
                        else
                        {
                            friendNodes[index].ButtonState = canPay ? ClothesNode.ClothesNodeState.Buy : ClothesNode.ClothesNodeState.NotBuy;
                        }

                        friendNodes[index].AdRewardButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        friendNodes[index].AdRewardButton.gameObject.SetActive(false);
                        friendNodes[index].ButtonState = ClothesNode.ClothesNodeState.None;
                    }

                    var currentState = friendNodes[index].ButtonState;

                    if (currentState == ClothesNode.ClothesNodeState.None)
                    {
                        friendNodes[index].Button.gameObject.SetActive(false);

                        return;
                    }

                    friendNodes[index].Button.TriggerEnabled = currentState == ClothesNode.ClothesNodeState.LevelUp ||
                        currentState == ClothesNode.ClothesNodeState.Buy;

                    // itemButtonData is indexed by the enum value, so it needs an entry for each
                    // state but None (the Buy entries read "make").
                    var buttonData = itemButtonData[(int)currentState];

                    friendNodes[index].Button.gameObject.SetActive(true);
                    friendNodes[index].Button.ButtonImage.sprite = buttonData.ImageSprite;
                    friendNodes[index].ButtonText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(buttonData.TextKey);
                }).AddTo(this);

            friendData.Level.Subscribe(_ =>
            {
                var levelMax = friendData.Level.Value >= SingletonMonoBehaviour<GameData>.Instance.Storage.friendLevelMax;
                friendNodes[index].LevelMaxText.enabled = levelMax;
                friendNodes[index].PriceIcon.enabled = !levelMax;
                friendNodes[index].PriceText.enabled = !levelMax;

                SetUpFriendStatus(index);
            }
            ).AddTo(this);

            this.UpdateAsObservable().Select(_ => SingletonMonoBehaviour<GameData>.Instance.IsMakeFriend(index)).Where(isMake => isMake == true).Subscribe(isMake =>
            {
                friendNodes[index].DeliveryTimer.SetActive(isMake);
                friendNodes[index].LevelUpData.SetActive(!isMake);
                UpdateTimeValueText(index);
            }).AddTo(this);
        }
    }
}
