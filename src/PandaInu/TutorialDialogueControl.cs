/*
 * Shows a tutorial message and image. When the close button is pressed, the dialog closes and then
 * the supplied callback runs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class TutorialDialogueControl : DialogueBase
    {
        [SerializeField]
        private TextMeshProUGUI messageText;
        [SerializeField]
        private Image tutorialImage;
        [SerializeField]
        private ExpansionButton closeButton;

        public void CreateTutorialDialogue(string text, Sprite sprite, Action action)
        {
            // テキスト・画像設定
            messageText.text = text;
            tutorialImage.sprite = sprite;

            // Each call adds a new listener, so calling this again stacks a second callback.
            closeButton.AddListener(() =>
            {
                // ダイアログを閉じる
                CloseDialogue();

                // 閉じたあとに行う処理
                action();
            });
        }
    }
}
