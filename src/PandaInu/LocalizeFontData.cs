/*
 * Importable asset giving one TextMeshPro font and one material array for each of three languages,
 * ja, en and ko. FontMaterialType names two material kinds, Default (0) and OutLineWhite (1).
 */
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/LocalizeFontData")]
    public class LocalizeFontData : ImportableObjectBase
    {
        public TMP_FontAsset ja;
        public Material[] ja_material;
        public TMP_FontAsset en;
        public Material[] en_material;
        public TMP_FontAsset ko;
        public Material[] ko_material;

        public enum FontMaterialType
        {
            Default,
            OutLineWhite
        }
    }
}
