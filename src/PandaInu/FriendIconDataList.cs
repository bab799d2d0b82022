/*
 * Editor-creatable list asset of FriendIconData entries, built on ImportableObjectList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/FriendIconDataList")]
    public class FriendIconDataList : ImportableObjectList<FriendIconData>
    {
    }
}
