using UnityEngine;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// Base of every menu and pop-up that DialogueManager opens and closes.
    /// </summary>
    public class DialogueBase : MonoBehaviour
    {
        [SerializeField] private DialogueManager.AnimationType animationType = DialogueManager.AnimationType.Dialogue;

        private RectTransform dialogueRectTransform;
        private CanvasGroup dialogueCanvasGroup;

        public DialogueManager.AnimationType AnimationType
        {
            get { return animationType; }
        }

        /// <summary>
        /// Fetched on first use, since subclasses hide Awake and Start.
        /// </summary>
        public RectTransform DialogueRectTransform
        {
            get
            {
                if (dialogueRectTransform == null)
                {
                    dialogueRectTransform = GetComponent<RectTransform>();
                }
                return dialogueRectTransform;
            }
        }

        public CanvasGroup DialogueCanvasGroup
        {
            get
            {
                if (dialogueCanvasGroup == null)
                {
                    dialogueCanvasGroup = GetComponent<CanvasGroup>();
                }
                return dialogueCanvasGroup;
            }
        }

        /// <summary>
        /// Closes the top pop-up, which is not always this dialogue.
        /// </summary>
        public void CloseDialogue()
        {
            DialogueManager.Instance.CloseDialogue();
        }

        /// <summary>
        /// Opens a pop-up on top of the stack.
        /// </summary>
        public void OpenDialogue(GameObject dialoguePrefab, DialogueManager.DialogueType type)
        {
            DialogueManager.Instance.CreatePopUpDialogue(dialoguePrefab, type);
        }
    }
}
