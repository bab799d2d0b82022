/*
 * Editor-creatable list asset of ClothesIconData entries, built on ImportableObjectList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/ClothesIconDataList")]
    public class ClothesIconDataList : ImportableObjectList<ClothesIconData>
    {
    }
}
