/*
 * Importable asset for one localized text: a searchName plus strings for Japanese, English,
 * Korean, Simplified Chinese and Traditional Chinese, all starting empty.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/LocalizeTextExcelData")]
    public class LocalizeTextExcelData : ImportableObjectBase
    {
        public string searchName = string.Empty;
        /// <summary>
        /// TextArea(1, 10) shows each string in the Inspector as a multi-line box of 1 to 10
        /// visible lines.
        /// </summary>
        [SerializeField, TextArea(1, 10)]
        public string ja = string.Empty;
        [SerializeField, TextArea(1, 10)]
        public string en = string.Empty;
        [SerializeField, TextArea(1, 10)]
        public string ko = string.Empty;
        [SerializeField, TextArea(1, 10)]
        public string zhCN = string.Empty;
        [SerializeField, TextArea(1, 10)]
        public string zhTW = string.Empty;
      


    }
}
