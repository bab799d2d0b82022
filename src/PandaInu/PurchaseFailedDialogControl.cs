/*
 * A dialogue whose close button, wired in Start, only closes the dialogue through its base class.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class PurchaseFailedDialogControl : DialogueBase
    {
        [SerializeField] ExpansionButton closeButton = null;

        void Start()
        {
            closeButton.AddListener(() => { CloseDialogue(); });
        }
    }
}
