/*
 * Exposes one how-to page's images and texts. HowtoDialogueControl writes indices 0 and 1 of each
 * array, so both arrays need two entries.
 */
using UnityEngine;
using TMPro;

namespace TelvaBex.PandaInu
{
    public class HowtoItemNode : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Image[] howtoImages;

        [SerializeField]
        private TextMeshProUGUI[] howtoTexts;

        public UnityEngine.UI.Image[] HowtoImages { get { return howtoImages; } }

        public TextMeshProUGUI[] HowtoTexts { get { return howtoTexts; } }
    }
}
