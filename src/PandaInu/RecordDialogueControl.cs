/*
 * Fills a read-only record dialog from game state once, in Start. It swaps in icons for owned
 * clothes and for friend diary entries, recalculates the production totals, and then writes the
 * start date, login days, tap count and production figures from GameData.RecordData into
 * TextMeshPro fields. The close button closes the dialog. The two share buttons pass a callback to
 * PostSNSManager that shows or hides both share buttons together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Numerics;
using System.Globalization;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 記録ダイアログの制御クラス
    /// </summary>
    public class RecordDialogueControl : DialogueBase
    {
        //
        // Fields
        //
        [SerializeField]
        private Image[] clothesImage = default;

        /// <summary>
        /// Indexed in step with clothesImage and ClothesDataArray, so each needs at least
        /// Storage.clothesValidMax entries.
        /// </summary>
        [SerializeField]
        private ClothesIconDataList clothesIconDataList = default;

        /// <summary>
        /// Each diary image shows either the friend's mini icon or its shadow icon, chosen by
        /// whether that story entry is owned.
        /// </summary>
        [SerializeField]
        private Image[] diaryImage = default;

        [SerializeField]
        private FriendIconDataList friendIconDataList = default;


        /// <summary>
        /// Shows RecordData.StartDate, which the single-argument DateTime constructor reads as a
        /// tick count, in the short date pattern ("d") of the current localization culture.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI dateText = default;
        /// <summary>
        /// Login days, capped at Storage.continueDatesMax before display.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textValue2 = default;
        [SerializeField]
        private TextMeshProUGUI textValue5 = default;
        [SerializeField]
        private TextMeshProUGUI textValue6 = default;
        [SerializeField]
        private TextMeshProUGUI textValue7 = default;
        [SerializeField]
        private TextMeshProUGUI textValue8 = default;
        [SerializeField]
        private TextMeshProUGUI textValue9 = default;
        /// <summary>
        /// Not read directly from RecordData: it shows TotalProduction minus TapProduction, so a
        /// total of 1,000 with 300 from taps shows 700.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI textValue10 = default;
        [SerializeField]
        private TextMeshProUGUI textValue11 = default;

        // 閉じるボタン
        [SerializeField]
        private ExpansionButton closeButton = default;

        // インスタグラムボタン
        [SerializeField]
        private ExpansionButton instaglamButton = default;

        // ツイートボタン
        [SerializeField]
        private ExpansionButton twitterButton = default;

        //
        // Method
        //
        private void Start()
		{
            // ボタンの初期化処理
            closeButton.AddListener(OnClickCloseButton);
            instaglamButton.AddListener(OnClickInstagramButton);
            twitterButton.AddListener(OnClickTwitterButton);

            // 衣装のアイコンを差し替え
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.clothesValidMax; i++)
            {
                // Only owned clothes get the mini icon; for the rest the image keeps whatever
                // sprite it already had.
                if (SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray[i].Have.Value)
                    clothesImage[i].sprite = clothesIconDataList.list[i].miniIcon;
            }

            // フレンドダイアリーのアイコンを差し替え
            for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.Storage.storyValidMax; i++)
            {
                // Unlike clothes, every diary slot up to storyValidMax is set, with the shadow
                // icon standing in for stories not yet owned.
                if (SingletonMonoBehaviour<GameData>.Instance.StoryDataArray[i].Have)
                    diaryImage[i].sprite = friendIconDataList.list[i].miniIcon;
                else
                    diaryImage[i].sprite = friendIconDataList.list[i].miniShadowIcon;
            }

            //生産量の算出
            SingletonMonoBehaviour<GameRulesData>.Instance.CalcTotalAutoProduction();
            // Both production totals are recalculated here, ahead of reading RecordData for the
            // texts below.
            SingletonMonoBehaviour<GameRulesData>.Instance.CalcTotalTapProduction();

            // 各テキストの設定処理
            var recordData = SingletonMonoBehaviour<GameData>.Instance.RecordData;

            // リセット前のログイン日数を表示
            var loginCount = SingletonMonoBehaviour<GameData>.Instance.GetSaveData().totalLocalLoginCount;
            // Example: with continueDatesMax 100 and a saved count of 130, the dialog shows 100;
            // counts at or below the cap pass through unchanged.
            if (loginCount > SingletonMonoBehaviour<GameData>.Instance.Storage.continueDatesMax)
                loginCount = SingletonMonoBehaviour<GameData>.Instance.Storage.continueDatesMax;

            // 開始日
            var dateTime = new System.DateTime(recordData.StartDate);
            // 言語体制をもとに日付をフォーマットして表示
            var code = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetCultureName();
            // CultureInfo.CreateSpecificCulture throws CultureNotFoundException for a name .NET
            // does not know, which would end Start before the later texts are set.
            dateText.text = dateTime.ToString("d", CultureInfo.CreateSpecificCulture(code));

            // ログインした日数
            textValue2.text = Utility.ToCommaValueStr(loginCount);

            // タップした回数
            textValue5.text = Utility.ToCommaValueStr(recordData.TapCount);

            // 最大保有生産力
            textValue6.text = Utility.ToCommaValueStr(recordData.BestHoldProduction);

            // タップの生産力
            textValue7.text = Utility.ToCommaValueStr(recordData.TapPointPerOne);

            // 自動生産の生産力
            textValue8.text = Utility.ToCommaValueStr(recordData.AutoPointPerOne);

            // タップから得られた生産量
            textValue9.text = Utility.ToCommaValueStr(recordData.TapProduction);

            // 自動生産から得られた生産量
            textValue10.text = Utility.ToCommaValueStr(recordData.TotalProduction - recordData.TapProduction);

            // 累計生産量
            textValue11.text = Utility.ToCommaValueStr(recordData.TotalProduction);
        }

        /// <summary>
        /// Twitterを開く
        /// </summary>
        private void OnClickTwitterButton()
        {
            // The callback's flag goes to VisivleShareObject, so PostSNSManager decides when both
            // share buttons are shown or hidden; the tap sound plays once the post call returns.
            PostSNSManager.Instance.PostTwitterRecord((bool isActive) => { VisivleShareObject(isActive); });
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// Instagramを開く
        /// </summary>
        private void OnClickInstagramButton()
        {
            // Same as the Twitter path, with null passed as the second argument.
            PostSNSManager.Instance.PostInstagramRecord((bool isActive) => { VisivleShareObject(isActive); }, null);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }

        /// <summary>
        /// 表示の切り替え
        /// </summary>
        private void VisivleShareObject(bool isActive)
		{
            // Both share buttons always change together; the close button is never touched here.
            instaglamButton.gameObject.SetActive(isActive);
            twitterButton.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// シェア後の処理
        /// </summary>
        private void SNSShareSucsess(SWorker.SocialWorkerResult result, string snsName)
        {
            // Only a successful share is reported to analytics.
            if (result != SWorker.SocialWorkerResult.Success) return;
            // snsName is passed through unchanged to the analytics call.
            AnalyticsTracker.SendClickSNSButton(snsName, false);
        }

        /// <summary>
        /// 閉じるボタン押下時の処理
        /// </summary>
        private void OnClickCloseButton()
        {
            CloseDialogue();
        }
    }
}
