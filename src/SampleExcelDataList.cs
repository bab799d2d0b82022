/*
 * Concrete list type for SampleExcelData, so such lists can be created from the asset menu and
 * serialized.
 */
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/Data/Lists/SampleExcelDataList")]
    public class SampleExcelDataList : ImportableObjectList<SampleExcelData> { }
}
