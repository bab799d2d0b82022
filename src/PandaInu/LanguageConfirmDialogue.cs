/*
 * A dialogue that exposes its yes and no buttons so whichever code opens it can attach the
 * handlers.
 */
using UnityEngine;
namespace TelvaBex.PandaInu
{
    public class LanguageConfirmDialogue : DialogueBase
    {
        [SerializeField]
        private ExpansionButton yesButton;

        [SerializeField]
        private ExpansionButton noButton;

        public ExpansionButton YesButton { get { return yesButton; } }

        public ExpansionButton NoButton { get { return noButton; } }
    }
}
