/*
 * Shows the rectangle banner ad when the dialogue starts. The close button wired by Initialize
 * hides the banner, runs the caller's action, then closes the dialogue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class RectangleDialogueControl : DialogueBase
    {
        [SerializeField] ExpansionButton closeButton = null;

        public void Initialize(System.Action closeAction)
        {
            closeButton.AddListener(() =>
            {
                GoogleAdsUtility.Instance.EnableRectangleBanner(false);
                closeAction();
                CloseDialogue();
            });
        }

        void Start()
        {
            GoogleAdsUtility.Instance.EnableRectangleBanner(true);
        }
    }
}
