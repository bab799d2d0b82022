/*
 * Base for list assets. It stores an optional spreadsheet path and returns the asset's own name
 * when that path is empty.
 */
using UnityEngine;

namespace TelvaBex
{
    public class ImportableObjectListBase : ScriptableObject
    {
        [SerializeField]
        string importExcelPath;

        /// <summary>
        /// Example: with no path set, an asset named "SampleExcelDataList" reports
        /// "SampleExcelDataList".
        /// </summary>
        public string ImportExcelPath
        {
            get
            {
                // パスが設定されていればそれを返す
                if (!string.IsNullOrEmpty(importExcelPath))
                {
                    return importExcelPath;
                }

                // 未設定の場合はアセット名を返す
                return this.name;
            }
        }
    }
}
