/*
 * Editor-creatable list asset of IAPItemData entries, built on ImportableObjectList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/IAPItemDataList")]
    public class IAPItemDataList : ImportableObjectList<IAPItemData>
    {
    }
}
