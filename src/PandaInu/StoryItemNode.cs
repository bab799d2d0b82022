/*
 * Fills one story page for a story index. The illustration always comes from diaryIconDataList.
 * Japanese then uses pre-rendered title and body images, and other languages use localized text.
 * Only the chosen pair of elements is enabled here. The other pair keeps whatever enabled state
 * the prefab gives it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class StoryItemNode : MonoBehaviour
    {
        [SerializeField]
        private Image storyTitleTextImage;      // ストーリーのタイトル文画像
        [SerializeField]
        private Image storyTextImage;           // ストーリーの本文画像
        [SerializeField]
        private TextMeshProUGUI storyTitleText; // ストーリーのタイトル文
        [SerializeField]
        private TextMeshProUGUI storyText;      // ストーリーの本文
        [SerializeField]
        private Image storyImage;               // 物語の挿絵
        [SerializeField]
        private DiaryDataList diaryIconDataList;// 日記に使用する立ち絵・挿絵データリスト

        /// <summary>
        /// storyIndex selects both the diaryIconDataList entry and the localization keys, so both
        /// must follow the same story order.
        /// </summary>
        public void SetStoryItemNode(int storyIndex)
        {
            // 挿絵設定
            storyImage.sprite = diaryIconDataList.list[storyIndex].story;

            // 日本語なら画像表示
            if (SingletonMonoBehaviour<LocalizeRepository>.Instance.LanguageType == SystemLanguage.Japanese)
            {
                storyTitleTextImage.enabled = true;
                storyTextImage.enabled = true;
                storyTextImage.sprite = diaryIconDataList.list[storyIndex].storyText;
                storyTitleTextImage.sprite = diaryIconDataList.list[storyIndex].storyTitle;
            }
            else
            { // そのほかの言語ならテキスト
                storyTitleText.enabled = true;
                storyText.enabled = true;

                // 物語のタイトル
                string title = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText($"friend_data_name_{storyIndex + 1}");
                // 物語の本文
                string storyBody = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText($"story_{storyIndex + 1}");

                storyText.text= storyBody;
                storyTitleText.text = title;
            }
        }
    }
}
