/*
 * Importable asset describing one in-app purchase item: an icon, a store-visibility flag, a
 * product id and display texts, with all strings starting empty.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/IAPItemData")]
    public class IAPItemData : ImportableObjectBase
    {
        public Sprite iconSprite;
        public bool showStore;
        public string productId = string.Empty;
        public string title = string.Empty;
        public string description = string.Empty;
        public string note = string.Empty;
    }
}
