/*
 * Loads the "License" text asset from Resources once at start, copies its contents into the
 * assigned TextMeshPro label, then unloads the asset.
 */
using UnityEngine;
using TMPro;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// クレジットのパスからTextMeshProを取得し、Setする
    /// </summary>
    public class LicenseTextSetter : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI licenseText = null;

        private static readonly string LicensePath = "License";

        void Start()
        {
            var textData = Resources.Load(LicensePath) as TextAsset;
            licenseText.text = textData.text;
            Resources.UnloadAsset(textData);
            textData = null;
        }
    }
}
