/*
 * Editor-creatable list asset of LocalizeTextExcelData entries, built on ImportableObjectList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/LocalizeTextExcelDataList")]
    public class LocalizeTextExcelDataList : ImportableObjectList<LocalizeTextExcelData>
    {
    }
}
