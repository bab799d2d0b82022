/*
 * Review-request dialog: CreateReviewDialogue wires its three buttons, and each one closes the
 * dialog and then calls the caller's action. "Yes" and "no" both set
 * GameData.IsDisableReviewDialog so the dialog is not offered again, and "yes" also opens the app
 * page. "Again" only closes, leaving the flag as it was.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// レビューダイアログの制御クラス
    /// </summary>
    public class ReviewDialogueControl : DialogueBase
    {
        //
        // Fields
        //

        /// <summary>
        /// "はい"ボタン
        /// </summary>
        [SerializeField]
        private ExpansionButton yesButton = default;

        /// <summary>
        /// "もう一度"ボタン
        /// </summary>
        [SerializeField]
        private ExpansionButton againButton = default;

        /// <summary>
        /// "いいえ"ボタン
        /// </summary>
        [SerializeField]
        private ExpansionButton noButton = default;

        //
        // Method
        //

        /// <summary>
        /// ダイアログの生成
        /// </summary>
        public void CreateReviewDialogue(Action action)
        {
            // action is invoked without a null check, so callers must pass a delegate; in every
            // handler it runs after CloseDialogue.
            yesButton.AddListener(() => {
                OnClickYesButton();
                CloseDialogue();
                action();
                });

            noButton.AddListener(() => {
                OnClickNoButton();
                CloseDialogue();
                action();
            });

            againButton.AddListener(() => {
                CloseDialogue();
                action();
            });
        }

        /// <summary>
        /// "はい"ボタンを押した際の処理
        /// </summary>
        private void OnClickYesButton()
        {
            // 今後評価ダイアログを表示しないようにする
            SingletonMonoBehaviour<GameData>.Instance.IsDisableReviewDialog = true;

            // レビュー(アプリページ)を開く
            Utility.OpenAppPageURL();
        }

        /// <summary>
        /// "いいえ"ボタンを押した際の処理
        /// </summary>
        private void OnClickNoButton()
        {
            // 今後評価ダイアログを表示しないようにする
            SingletonMonoBehaviour<GameData>.Instance.IsDisableReviewDialog = true;
        }
    }
}
