/*
 * Holds the references to one clothes list entry's UI parts, wired in the Inspector, and exposes
 * them as read-only properties. ClothesMenuControl reads and writes them; the only value it sets
 * directly is ButtonState, which it rewrites every frame. The enum's order matters outside this
 * class, because its integer values index the menu's button data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TelvaBex.PandaInu {
    public class ClothesNode : MonoBehaviour
    {
        /// <summary>
        /// The integer values 0 to 3 index ClothesMenuControl.itemButtonData, so reordering them
        /// changes which sprite and text each state uses. None (4) is never used as an index.
        /// </summary>
        public enum ClothesNodeState
        {
            NotLevelUp,
            LevelUp,
            NotBuy,
            Buy,
            None,
        }

        [SerializeField]
        private ClothesNodeState buttonState = ClothesNodeState.None;
        [SerializeField]
        private ExpansionButton button;
        [SerializeField]
        private TextMeshProUGUI buttonText;
        /// <summary>
        /// A pointer-click trigger is added to this object at runtime so tapping selects the
        /// clothes.
        /// </summary>
        [SerializeField]
        private GameObject tapArea;
        [SerializeField]
        private Image clothesIcon;
        [SerializeField]
        private Image newIcon;
        [SerializeField]
        private Image selectIcon;
        [SerializeField]
        private TextMeshProUGUI clothesNameText;
        [SerializeField]
        private TextMeshProUGUI clothesLevelValueText;
        [SerializeField]
        private TextMeshProUGUI clothesLevelText;
        /// <summary>
        /// Hidden together with priceIcon once the level reaches the cap, when levelMaxText is
        /// shown instead.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI levelMaxText;
        [SerializeField]
        private Image priceIcon;
        /// <summary>
        /// This and clothesDataOn are shown one at a time according to the menu data mode, but only
        /// for owned clothes.
        /// </summary>
        [SerializeField]
        private GameObject clothesDataOff;
        /// <summary>
        /// Filled once with localized text when the node is created.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI status;
        [SerializeField]
        private TextMeshProUGUI notHaveText;
        [SerializeField]
        private GameObject clothesDataOn;
        [SerializeField]
        private TextMeshProUGUI explanationData_1;
        [SerializeField]
        private TextMeshProUGUI explanationData_2;
        /// <summary>
        /// Shows whole seconds left, set each frame while in delivery.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI deliveryTimeText;
        /// <summary>
        /// Shown during delivery in place of levelUpData.
        /// </summary>
        [SerializeField]
        private GameObject deliveryTimer;
        [SerializeField]
        private GameObject levelUpData;
        /// <summary>
        /// Active only while in delivery and a rewarded video can be shown.
        /// </summary>
        [SerializeField]
        private ExpansionButton adRewardButton;

        /// <summary>
        /// The only property with a setter; ClothesMenuControl writes it every frame and reads it
        /// when the main button is clicked.
        /// </summary>
        public ClothesNodeState ButtonState { get => buttonState; set => buttonState = value; }
        public ExpansionButton Button { get => button; }
        public TextMeshProUGUI ButtonText { get => buttonText; }
        public GameObject TapArea { get => tapArea; }
        public Image ClothesIcon { get => clothesIcon; }
        public Image NewIcon { get => newIcon; }
        public Image SelectIcon { get => selectIcon; }
        public TextMeshProUGUI ClothesNameText { get => clothesNameText; }
        public TextMeshProUGUI ClothesLevelValueText { get => clothesLevelValueText; }
        public TextMeshProUGUI ClothesLevelText { get => clothesLevelText; }
        public TextMeshProUGUI LevelMaxText { get => levelMaxText; }
        public Image PriceIcon { get => priceIcon; }
        public TextMeshProUGUI PriceText { get => priceText; }
        public GameObject ClothesDataOff { get => clothesDataOff; }
        public TextMeshProUGUI Status { get => status; }
        public TextMeshProUGUI NotHaveText { get => notHaveText; }
        public GameObject ClothesDataOn { get => clothesDataOn; }
        public TextMeshProUGUI ExplanationData_1 { get => explanationData_1; }
        public TextMeshProUGUI ExplanationData_2 { get => explanationData_2; }
        public TextMeshProUGUI DeliveryTimeText { get => deliveryTimeText; }
        public GameObject DeliveryTimer { get => deliveryTimer; }
        public GameObject LevelUpData { get => levelUpData; }
        public ExpansionButton AdRewardButton { get => adRewardButton; }
    }
}
