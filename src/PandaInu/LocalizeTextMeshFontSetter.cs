/*
 * Swaps the font of the world-space TextMeshPro on this object for the localized font at start.
 */
using UnityEngine;
using TMPro;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// textMeshのローカライズ二向け、Fontを再設定するクラス
    /// </summary>
    public class LocalizeTextMeshFontSetter : MonoBehaviour
    {
        private void Start()
        {
            var textMesh = GetComponent<TextMeshPro>();
            textMesh.font = LocalizeRepository.Instance.GetLocalizeTextFont();
        }
    }
}
