/*
 * Importable sample row with one field of each basic type; stringValue starts empty rather than
 * null.
 */
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/Data/SampleExcelData")]
    public class SampleExcelData : ImportableObjectBase
    {
        public bool booleanValue;
        public float floatValue;
        public int integerValue;
        public string stringValue = string.Empty;
    }
}
