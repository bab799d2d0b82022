/*
 * Asset for the menu buttons: four dialogue objects (clothes, friend, shop, memo), plus two sprite
 * arrays, one for the default look and one for the selected look.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/MenuButtonData")]
    public class MenuButtonData : ScriptableObject
    {
        public GameObject clothesDialogue;
        public GameObject friendDialogue;
        public GameObject shopDialogue;
        public GameObject memoDialogue;
        public Sprite[] defaultSprites;
        public Sprite[] selectSprites;
    }
}
