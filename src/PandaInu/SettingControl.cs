/*
 * Settings dialog for BGM, sound effects and notifications. Each setting has an On and an Off
 * button with matching texts, and only one of each pair is visible: On while the setting is
 * enabled, Off while it is disabled. Tapping the visible button flips the flag in
 * GameData.SettingData, swaps the pair and plays the tap sound. The notification pair also swaps
 * the character icon. Start shows the saved state, and the back button closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace TelvaBex.PandaInu
{
    public class SettingControl : DialogueBase
    {
        // 設定ボタンの列挙
        private enum ButtonType
        {
            /// <summary>
            /// The enum values index both settingButton and settingText, so both arrays need their
            /// entries in this order: On and Off for BGM, then SE, then notifications.
            /// </summary>
            BGMOn,      // BGMのオンボタン
            BGMOff,     // BGMのオフボタン
            SEOn,       // SEのオンボタン
            SEOff,      // SEのオフボタン
            NotificationOn,   // 通知のオンボタン
            NotificationOff,  // 通知のオフボタン

            /// <summary>
            /// Equals the number of buttons, 6.
            /// </summary>
            Num,        // 列挙の総数
        }

        // Fields
        [SerializeField]
        private ExpansionButton[] settingButton = default;

        /// <summary>
        /// Text i belongs to button i and is enabled or disabled together with it.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] settingText = default;

        // キャラのアイコン
        [SerializeField]
        private Image charaIcon = default;

        // キャラのアイコンスプライト
        [SerializeField]
        private Sprite[] charaIconSprites = default;

        // バックボタン
        [SerializeField]
        private ExpansionButton backButton = default;

        /// <summary>
        /// Nothing is written to SettingData here; the buttons only reflect the saved flags.
        /// </summary>
        void Start()
		{
            // ボタンの初期化処理
            settingButton[(int)ButtonType.BGMOn].AddListener(OnClickButtonBGMOn);
            settingButton[(int)ButtonType.BGMOff].AddListener(OnClickButtonBGMOff);
            settingButton[(int)ButtonType.SEOn].AddListener(OnClickButtonSEOn);
            settingButton[(int)ButtonType.SEOff].AddListener(OnClickButtonSEOff);
            settingButton[(int)ButtonType.NotificationOn].AddListener(OnClickButtonNotificationOn);
            settingButton[(int)ButtonType.NotificationOff].AddListener(OnClickButtonNotificationOff);
            backButton.AddListener(CloseDialogue);

            // BGMボタンの表示更新
            SetVisibleBGMButton(SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableBGM);

            // SEボタンの表示更新
            SetVisibleSEButton(SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableSE);

            // 通知ボタンの表示更新
            SetVisibleNotificationButton(SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableNotification);

            // 通知ボタンに対応するアイコンに差し替え
            SetCharaIcon(SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableNotification);
        }

        /// <summary>
        /// The On button is the one shown while BGM is enabled, so tapping it turns BGM off.
        /// </summary>
        private void OnClickButtonBGMOn()
		{
            SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableBGM = false;
            SetVisibleBGMButton(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// Reverse of OnClickButtonBGMOn: this button is shown while BGM is off, and tapping it
        /// turns BGM on.
        /// </summary>
        private void OnClickButtonBGMOff()
        {
            SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableBGM = true;
            SetVisibleBGMButton(true);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// Same pattern as BGM: the visible On button turns sound effects off.
        /// </summary>
        private void OnClickButtonSEOn()
        {
            SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableSE = false;
            SetVisibleSEButton(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        private void OnClickButtonSEOff()
        {
            SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableSE = true;
            SetVisibleSEButton(true);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// Besides swapping the buttons, the character icon follows the new notification flag.
        /// </summary>
        private void OnClickButtonNotificationOn()
        {
            SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableNotification = false;
            SetVisibleNotificationButton(false);
            SetCharaIcon(false);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        private void OnClickButtonNotificationOff()
        {
            SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableNotification = true;
            SetVisibleNotificationButton(true);
            SetCharaIcon(true);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// enable true shows the On button and its text and hides the Off pair; false does the
        /// opposite, so exactly one of the two is visible.
        /// </summary>
        private void SetVisibleBGMButton(bool enable)
        {
            settingButton[(int)ButtonType.BGMOn].gameObject.SetActive(enable);
            settingButton[(int)ButtonType.BGMOff].gameObject.SetActive(!enable);

            settingText[(int)ButtonType.BGMOn].enabled = enable;
            settingText[(int)ButtonType.BGMOff].enabled = !enable;
        }

        private void SetVisibleSEButton(bool enable)
        {
            settingButton[(int)ButtonType.SEOn].gameObject.SetActive(enable);
            settingButton[(int)ButtonType.SEOff].gameObject.SetActive(!enable);

            settingText[(int)ButtonType.SEOn].enabled = enable;
            settingText[(int)ButtonType.SEOff].enabled = !enable;
        }

        private void SetVisibleNotificationButton(bool enable)
        {
            settingButton[(int)ButtonType.NotificationOn].gameObject.SetActive(enable);
            settingButton[(int)ButtonType.NotificationOff].gameObject.SetActive(!enable);

            settingText[(int)ButtonType.NotificationOn].enabled = enable;
            settingText[(int)ButtonType.NotificationOff].enabled = !enable;
        }

        /// <summary>
        /// 通知ボタンに対応するキャラのアイコンに差し替え
        /// </summary>
        private void SetCharaIcon(bool enable)
        {
            // charaIconSprites[0] is used while notifications are enabled and [1] while they are
            // disabled, so the array needs at least two sprites.
            charaIcon.sprite = enable ? charaIconSprites[0] : charaIconSprites[1];
        }
    }
}
