/*
 * Runs the bottom menu tab bar. Exactly one button is selected at a time: it shows its select
 * sprite and has its trigger turned off, so it cannot be pressed again. Picking another tab goes
 * through ButtonSelect, which swaps the sprites, closes the current menu dialogue and records the
 * new MenuType. Once DialogueManager stops animating, it runs the tab's open action. Home has no
 * open action. The clothes and friend menu controls are cached after their first lookup, and
 * ButtonSelect reads them to block switching while they are creating nodes.
 */
using System;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class MultipleButtonsChecker : MonoBehaviour
    {
        [SerializeField]
        private MenuButtonData menuButtonData;
        [SerializeField]
        private ExpansionButton homeButton;
        [SerializeField]
        private ExpansionButton clothesButton;
        [SerializeField]
        private ExpansionButton friendButton;
        [SerializeField]
        private ExpansionButton shopButton;
        [SerializeField]
        private ExpansionButton memoButton;
        [SerializeField]
        private RoomControl roomControl;
        [SerializeField]
        private AnimationManager animationManager;

        private Vector3 selectScaleSize = new Vector3(1.1f, 1.1f, 1f);
        private Vector3 defaultScaleSize = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// The tab that is selected now; it starts as the home button.
        /// </summary>
        private ExpansionButton selectButton;

        private ClothesMenuControl clothesMenuControl;
        private FriendMenuControl friendMenuControl;
        /// <summary>
        /// Holds the subscription that waits for the close animation before opening the next menu.
        /// </summary>
        private CompositeDisposable menuDisposables = new CompositeDisposable();

        private void Start()
        {
            homeButton.AddListener(OnClickHomeButton);
            clothesButton.AddListener(OnClickClothesButton);
            friendButton.AddListener(OnClickFriendButton);
            shopButton.AddListener(OnClickShopButton);
            memoButton.AddListener(OnClickMemoButton);

            selectButton = homeButton;
            SingletonMonoBehaviour<DialogueManager>.Instance.SelectMenu = DialogueManager.MenuType.Home;
            homeButton.TriggerEnabled = false;
            // Sprites are indexed by the MenuType value, so menuButtonData's arrays must follow
            // the MenuType order.
            homeButton.ButtonImage.sprite = menuButtonData.selectSprites[(int)SingletonMonoBehaviour<DialogueManager>.Instance.SelectMenu];
        }

        private void OnClickHomeButton()
        {
            // While an interstitial can be shown, a home tap is ignored entirely: no sound and no
            // tab change.
            if (SingletonMonoBehaviour<GameData>.Instance.CanShowInterstitial())
            {
                return;
            }
            ButtonSelect(homeButton, DialogueManager.MenuType.Home, null);
        }

        private void OnClickClothesButton()
        {
            ButtonSelect(clothesButton, DialogueManager.MenuType.ClothesMenu, () =>
            {
                // exists records whether the menu was present before CreateMenuDialogue; only then
                // is UpdateClothesMenuData called.
                bool exists = SingletonMonoBehaviour<DialogueManager>.Instance.GetMenuDialogue(DialogueManager.MenuType.ClothesMenu) != null;
                SingletonMonoBehaviour<DialogueManager>.Instance.CreateMenuDialogue(menuButtonData.clothesDialogue, DialogueManager.DialogueType.BackUI);

                // メニューインスタンスの取得
                if (clothesMenuControl == null)
                {
                    DialogueBase menuDialogue = SingletonMonoBehaviour<DialogueManager>.Instance.GetMenuDialogue(DialogueManager.MenuType.ClothesMenu);
                    clothesMenuControl = menuDialogue.GetComponent<ClothesMenuControl>();
                }
                if (exists)
                {
                    clothesMenuControl.UpdateClothesMenuData();
                }
            });
        }

        private void OnClickFriendButton()
        {
            ButtonSelect(friendButton, DialogueManager.MenuType.FriendMenu, () =>
            {
                // Same pattern as the clothes menu. The data is refreshed only when the dialogue
                // already existed before the create call.
                bool exists = SingletonMonoBehaviour<DialogueManager>.Instance.GetMenuDialogue(DialogueManager.MenuType.FriendMenu) != null;
                SingletonMonoBehaviour<DialogueManager>.Instance.CreateMenuDialogue(menuButtonData.friendDialogue, DialogueManager.DialogueType.BackUI);

                // メニューインスタンスの取得
                if (friendMenuControl == null)
                {
                    DialogueBase menuDialogue = SingletonMonoBehaviour<DialogueManager>.Instance.GetMenuDialogue(DialogueManager.MenuType.FriendMenu);
                    friendMenuControl = menuDialogue.GetComponent<FriendMenuControl>();
                }
                if (exists)
                {
                    friendMenuControl.UpdateFriendMenuData();
                }
            });
        }

        private void OnClickShopButton()
        {
            ButtonSelect(shopButton, DialogueManager.MenuType.ShopMenu, () =>
            {
                SingletonMonoBehaviour<DialogueManager>.Instance.CreateMenuDialogue(menuButtonData.shopDialogue, DialogueManager.DialogueType.BackUI);
            });
        }
        private void OnClickMemoButton()
        {
            ButtonSelect(memoButton, DialogueManager.MenuType.GameMenu, () =>
            {
                // Initialize runs only when this call creates the menu, while SetUpDiaryStatus
                // runs on every open.
                bool isNewlyCreated = SingletonMonoBehaviour<DialogueManager>.Instance.GetMenuDialogue(DialogueManager.MenuType.GameMenu) == null;
                SingletonMonoBehaviour<DialogueManager>.Instance.CreateMenuDialogue(menuButtonData.memoDialogue, DialogueManager.DialogueType.MiddleUI);

                var gameMenuControl = SingletonMonoBehaviour<DialogueManager>.Instance.GetMenuDialogue(DialogueManager.MenuType.GameMenu).GetComponent<GameMenuControl>();
                if (isNewlyCreated)
                {
                    gameMenuControl.Initialize(roomControl, animationManager);
                }
                gameMenuControl.SetUpDiaryStatus();
            });
        }

        private void ButtonSelect(ExpansionButton button, DialogueManager.MenuType menuType, Action closeDialg)
        {
            // Switching is refused when the tab is already selected, while a dialogue animates, or
            // while the clothes or friend menu is building nodes.
            if (selectButton == button) return;
            if (SingletonMonoBehaviour<DialogueManager>.Instance.IsAnimation.Value) return;
            if (clothesMenuControl != null && clothesMenuControl.IsNodeCreate) return;
            if (friendMenuControl != null && friendMenuControl.IsNodeCreate) return;

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
            selectButton.TriggerEnabled = true;
            // The old sprite is indexed by SelectMenu before it is overwritten below, so the order
            // of these lines matters.
            selectButton.ButtonImage.sprite = menuButtonData.defaultSprites[(int)SingletonMonoBehaviour<DialogueManager>.Instance.SelectMenu];
            button.TriggerEnabled = false;
            button.ButtonImage.sprite = menuButtonData.selectSprites[(int)menuType];
            selectButton = button;
            SingletonMonoBehaviour<DialogueManager>.Instance.CloseMenuDialogue();
            SingletonMonoBehaviour<DialogueManager>.Instance.SelectMenu = menuType;

            // 次のメニュー表示
            if (!(closeDialg is null))
            {
                // 非表示中
                SingletonMonoBehaviour<DialogueManager>.Instance.IsAnimation
                .First(isAnimation => !isAnimation)
                .Subscribe(_ =>
                {
                    closeDialg();
                    menuDisposables.Clear();
                })
                .AddTo(menuDisposables);
            }
        }
    }
}
