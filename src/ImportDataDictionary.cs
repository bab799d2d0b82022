/*
 * Asset that holds the imported data lists and builds a name-keyed lookup for each one on its
 * first Find. ResetDictionary discards both lookups, so the next Find rebuilds them from the
 * current list contents.
 */
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/Data/ImprotDataDictionary")]
    public class ImportDataDictionary : ScriptableObject
    {
        /// <summary>
        /// Default folder of the source spreadsheets; this class only stores it.
        /// </summary>
        public string excelDirectory = "Assets/TelvaBex/Game/Excel";

        public SampleExcelDataList sampleExcelDataList;
        public PandaInu.LocalizeTextExcelDataList localizeTextExcelDataList;

        ImportableObjectDictionary<SampleExcelData> SampleExcelDataDictionary;
        ImportableObjectDictionary<PandaInu.LocalizeTextExcelData> LocalizeTextExcelDataDictionary;

        public void ResetDictionary()
        {
            SampleExcelDataDictionary = null;
            LocalizeTextExcelDataDictionary = null;
        }

        public SampleExcelData FindSampleExcelData(string importName)
        {
            if (SampleExcelDataDictionary == null)
            {
                // Built on the first call only. Later edits to the list are not seen until
                // ResetDictionary is called.
                SampleExcelDataDictionary = sampleExcelDataList.MakeDictionary();
            }

            // Returns null when no entry has this importName.
            return SampleExcelDataDictionary.Find(importName);
        }
        public PandaInu.LocalizeTextExcelData FindLocalizeTextExcelData(string importName)
        {
            if (LocalizeTextExcelDataDictionary == null)
            {
                LocalizeTextExcelDataDictionary = localizeTextExcelDataList.MakeDictionary();
            }

            return LocalizeTextExcelDataDictionary.Find(importName);
        }
    }
}
