/*
 * Replaces the TextMeshProUGUI font on this object with the localized font at start. It also
 * replaces the shared material with the localized material for the configured type, so every text
 * using that material is affected.
 */
using UnityEngine;
using TMPro;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// TextMeshProのローカライズ二向け、FontとMaterialを再設定するクラス
    /// </summary>
    public class LocalizeTextFontSetter : MonoBehaviour
    {
        /// <summary>
        /// Chooses which localized material variant is requested; Default unless set in the
        /// inspector.
        /// </summary>
        [SerializeField] private LocalizeFontData.FontMaterialType fontMaterialType = LocalizeFontData.FontMaterialType.Default;

        private void Start()
        {
            var textMesh = GetComponent<TextMeshProUGUI>();
            textMesh.font = LocalizeRepository.Instance.GetLocalizeTextFont();
            textMesh.fontSharedMaterial = LocalizeRepository.Instance.GetLocalizeTextFontMaterial(fontMaterialType);
        }
    }
}
