/*
 * Editor-creatable importable asset holding the full-size and the mini sprite of one clothes icon.
 */
using UnityEngine;

/// <summary>
/// 服のアイコン
/// </summary>
namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/ClothesIconData")]
    public class ClothesIconData : ImportableObjectBase
    {
        public Sprite icon;
        public Sprite miniIcon;
    }
}
