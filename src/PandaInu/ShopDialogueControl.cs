/*
 * Shop dialog for add-on purchases. Start creates one node per IAPItemDataList entry, fills in its
 * icon, localized texts and store price, and binds its button to the entry's index. That same
 * index selects GameData.AddOnStates and is cast to GameDataStorage.AddOn, so the list order must
 * match both. Clicking an item that is not yet purchased starts a purchase and sets
 * IsPurchaseProcessing. The IAPListener callbacks clear that flag, unlock the matching add-on and
 * refresh its node. Owned items toggle between Enabled and Disabled when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace TelvaBex.PandaInu
{
    public class ShopDialogueControl : DialogueBase
    {
        /// <summary>
        /// Sprite and text key for one add-on state. itemButtonData is indexed by (int)AddOnState,
        /// so it needs one entry per state value in enum order.
        /// </summary>
        [Serializable]
        public class ItemButtonData
        {
            [SerializeField]
            private Sprite imageSprite;
            [SerializeField]
            private string textKey;

            public Sprite ImageSprite => imageSprite;
            public string TextKey => textKey;
        }

        [SerializeField]
        private IAPItemDataList itemDataList;
        [SerializeField]
        private GameObject itemNodePrefab;
        [SerializeField]
        private GameObject purchaseFailedDialogue;
        [SerializeField]
        private Transform targetContent;
        [SerializeField]
        private RectTransform titleRect;
        [SerializeField]
        private Button restoreButton;
        [SerializeField]
        private ExpansionButton tokusyouButton;

        /// <summary>
        /// 特定商取引に関する表記URL
        /// </summary>
        private static readonly string tokusyouURL = "http://www.maker.example/tokusyou";
        [SerializeField]
        private ItemButtonData[] itemButtonData;

        /// <summary>
        /// Taken from this GameObject in Start. Its purchase events are routed to the two public
        /// handlers below.
        /// </summary>
        private UnityEngine.Purchasing.IAPListener iapListener;
        /// <summary>
        /// Null until Start runs. Entries are index-aligned with itemDataList.list, including
        /// hidden items.
        /// </summary>
        private IAPItemNode[] itemNodes;

        public void OnPurchaseCompleted(Product product)
        {
            // フラグを解除
            SingletonMonoBehaviour<GameData>.Instance.IsPurchaseProcessing = false;

            // どのアイテムを購入したかのチェックは、リストの中からProductIDで判断
            var productID = product.definition.id;
            // This is a linear search by product ID. The first match wins, and if nothing matches
            // only the processing flag is cleared.
            for (int i = 0; i < itemDataList.list.Count; i++)
            {
                IAPItemData iapItemData = itemDataList.list[i];

                if (iapItemData.productId != productID) continue;
                // アイテム解放
                SingletonMonoBehaviour<GameData>.Instance.PurchaseAddOn((GameDataStorage.AddOn)i);
                AnalyticsTracker.SendPurchaseSuccess(iapItemData.productId);
                UpdateButtonState(i);
                break;
            }
        }
        /// <summary>
        /// 購入失敗時の処理
        /// </summary>
        /// <param name="product"></param>
        /// <param name="reason"></param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // フラグを解除
            SingletonMonoBehaviour<GameData>.Instance.IsPurchaseProcessing = false;

            // ユーザーキャンセル以外は失敗メッセージを出す
            if (reason != PurchaseFailureReason.UserCancelled)
            {
                // A cancellation by the user skips both the failure popup and the analytics event.
                // The processing flag is cleared in every case.
                SingletonMonoBehaviour<DialogueManager>.Instance.CreatePopUpDialogue(purchaseFailedDialogue, DialogueManager.DialogueType.FrontUI);
                AnalyticsTracker.SendPurchaseFailed(product.definition.id, (int)reason);
            }
        }

        private void OnEnable()
        {
            // The first enable happens before Start, while itemNodes is still null, so Start fills
            // the nodes that time. Later enables refresh every node's state.
            if (itemNodes != null)
            {
                for (int i = 0; i < itemDataList.list.Count; i++)
                {
                    UpdateButtonState(i);
                }
            }
        }

        private void Start()
        {
            restoreButton.gameObject.SetActive(false);
            titleRect.anchoredPosition = Vector2.zero;
            tokusyouButton.AddListener(OnClickedTokusyouButton);

            iapListener = GetComponent<UnityEngine.Purchasing.IAPListener>();

            this.iapListener.onPurchaseComplete.AddListener(OnPurchaseCompleted);
            iapListener.onPurchaseFailed.AddListener(OnPurchaseFailed);

            // Sized to the list so that node i always matches list entry i and AddOnStates[i].
            this.itemNodes = new IAPItemNode[itemDataList.list.Count];

            for (int i = 0; i < itemDataList.list.Count; i++)
            {
                var itemData = itemDataList.list[i];

                var item = Instantiate(itemNodePrefab, targetContent);
                // Items with showStore off are still created and stored, so the indices stay
                // aligned. They are only deactivated.
                item.SetActive(itemData.showStore);

                IAPItemNode node = item.GetComponent<IAPItemNode>();
                this.itemNodes[i] = node;

                node.Icon.sprite = itemData.iconSprite;

                var localizedText = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(itemData.title);
                node.TitleText.text = localizedText;
                localizedText = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(itemData.description);
                node.DescriptionText.text = localizedText;

                // 購入単価
                var product = CodelessIAPStoreListener.Instance.GetProduct(itemData.productId);
                // If the store returns no product, the price text keeps whatever the prefab holds.
                if (product != null)
                {
                    node.PriceText.text = product.metadata.localizedPriceString;
                }

                // 注意文言
                if (itemData.note != "")
                {
                    localizedText = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(itemData.note);
                    node.NoteText.text = localizedText;
                }

                // A for loop shares one i across iterations, so the lambda captures this
                // per-iteration copy. Capturing i would make every button see the final count.
                var index = i;
                node.Button.AddListener(() => OnClickedItemButton(index));
                UpdateButtonState(i);
            }
        }

        private void OnClickedItemButton(int index)
        {
            // Seを再生する
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
            var addOnState = SingletonMonoBehaviour<GameData>.Instance.AddOnStates[index];

            switch (addOnState)
            {
                case GameDataStorage.AddOnState.NotPurchased:
                    var itemData = itemDataList.list[index];

                    // フラグを立てて購入開始
                    CodelessIAPStoreListener.Instance.InitiatePurchase(itemData.productId);
                    // The flag stays set until OnPurchaseCompleted or OnPurchaseFailed clears it.
                    SingletonMonoBehaviour<GameData>.Instance.IsPurchaseProcessing = true;
                    break;
                case GameDataStorage.AddOnState.Enabled:
                    // Owned add-ons switch between Enabled and Disabled, writing straight into
                    // GameData's state array.
                    SingletonMonoBehaviour<GameData>.Instance.AddOnStates[index] = GameDataStorage.AddOnState.Disabled;
                    break;
                case GameDataStorage.AddOnState.Disabled:
                    SingletonMonoBehaviour<GameData>.Instance.AddOnStates[index] = GameDataStorage.AddOnState.Enabled;
                    break;
                default:
                    break;
            }

            // The node is refreshed for every state. A Purchased node cannot be clicked anyway,
            // because its trigger is off.
            UpdateButtonState(index);
        }

        private void UpdateButtonState(int index)
        {
            var itemData = itemDataList.list[index];
            var addOnState = SingletonMonoBehaviour<GameData>.Instance.AddOnStates[index];

            // The cast of the state value picks the visual entry. For example, a state whose value
            // is 2 uses itemButtonData[2].
            var visualData = itemButtonData[(int)addOnState];

            var itemNode = this.itemNodes[index];
            // The note shows only for owned add-ons, in either of their toggle states.
            itemNode.NoteText.enabled = (addOnState == GameDataStorage.AddOnState.Enabled) || (addOnState == GameDataStorage.AddOnState.Disabled);
            itemNode.Button.TriggerEnabled = (addOnState != GameDataStorage.AddOnState.Purchased);
            itemNode.Button.ButtonImage.sprite = visualData.ImageSprite;
            itemNode.ButtonText.text = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(visualData.TextKey);
        }

        private void OnClickedRestoreButton()
        {
            // Seを再生する
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");

            Debug.Log("OnClickedRestoreButton");
        }

        private void OnClickedTokusyouButton()
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");

            // Opens the static tokusyouURL in the platform's browser.
            Application.OpenURL(tokusyouURL);
        }
    }
}
