using UnityEngine;
using TMPro;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// LocalizeTextにローカライズされた文章をSetする
    /// </summary>
    public class LocalizeTextSetter : LocalizeSetter
    {
        // Start is called before the first frame update
        void Start()
        {
            var text = GetComponent<TextMeshProUGUI>();

            // seachName comes from LocalizeSetter and is the key looked up here.
            text.text = LocalizeRepository.Instance.GetLocalizeText(seachName);
        }
    }
}
