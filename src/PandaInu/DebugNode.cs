/*
 * Exposes a generated debug button and its label for code that fills them in and wires them up.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu {
    public class DebugNode : MonoBehaviour {
        public Button DebugButton => debugButton;

        public TextMeshProUGUI DebugText => debugText;

        [SerializeField] private Button debugButton;
        [SerializeField] private TextMeshProUGUI debugText;
    }
}
