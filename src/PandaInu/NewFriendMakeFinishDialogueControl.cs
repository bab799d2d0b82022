/*
 * Shows a sprite and text. SetDialogueParamater fills both and makes the close button close the
 * dialogue and then invoke the given callback.
 */
using System;
using UnityEngine;
namespace TelvaBex.PandaInu
{
    public class NewFriendMakeFinishDialogueControl : DialogueBase
    {
        [SerializeField]
        private ExpansionButton closeButton;

        [SerializeField]
        private UnityEngine.UI.Image image;

        [SerializeField]
        private TMPro.TextMeshProUGUI infoText;

        public void SetDialogueParamater(Sprite sprite, string text, Action action)
        {
            closeButton.AddListener(() =>
            {
                CloseDialogue();
                action();
            });
            image.sprite = sprite;
            infoText.text = text;
        }
    }
}
