/*
 * Shows a single story page in a dialog. Closing the dialog then runs the caller's callback.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class StoryUnlockDialogueControl : DialogueBase
    {
        [SerializeField]
        private GameObject storyItemNodePrefab; // ストーリーNodePrefab
        [SerializeField]
        private Transform targetParent;          // ストーリーNode生成位置
        [SerializeField]
        private ExpansionButton closeButton;    // 閉じるボタン

        public void CreateStoryItemNode(int storyIndex, Action action)
        {
            // ストーリーNode生成
            var storyItemNode = Instantiate(storyItemNodePrefab, targetParent);
            storyItemNode.GetComponent<StoryItemNode>().SetStoryItemNode(storyIndex);

            // CloseDialogue runs before the callback. Each call adds another node and another
            // close listener.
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
