/*
 * Holds the parts of one item row: icon, title, description, note, price, button and button label.
 * Each is exposed through a read-only property so other code can fill the row and hook up the
 * button.
 */
using UnityEngine;
using TMPro;

namespace TelvaBex.PandaInu
{
    public class IAPItemNode : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Image icon;
        [SerializeField]
        private TMP_Text titleText;
        [SerializeField]
        private TMP_Text descriptionText;
        [SerializeField]
        private TMP_Text noteText;
        [SerializeField]
        private TMP_Text priceText;
        [SerializeField]
        private ExpansionButton button;
        [SerializeField]
        private TMP_Text buttonText;

        /// <summary>
        /// The properties return the serialized references, so callers change the row's components
        /// directly.
        /// </summary>
        public UnityEngine.UI.Image Icon { get { return icon; } }

        public TMP_Text TitleText { get { return titleText; } }

        public TMP_Text DescriptionText { get { return descriptionText; } }

        public TMP_Text NoteText { get { return noteText; } }

        public TMP_Text PriceText { get { return priceText; } }

        public ExpansionButton Button { get { return button; } }

        public TMP_Text ButtonText { get { return buttonText; } }
    }
}
