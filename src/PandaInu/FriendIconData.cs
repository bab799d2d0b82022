/*
 * Editor-creatable importable asset with four friend sprites: full and mini size, each in a normal
 * and a shadow form.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/FriendIconData")]
    public class FriendIconData : ImportableObjectBase
    {
        public Sprite icon;
        public Sprite shadowIcon;
        public Sprite miniIcon;
        public Sprite miniShadowIcon;
    } 
}
