/*
 * Editor-creatable importable asset whose tableData list holds one table's entries as strings and
 * starts out empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/GameDataTableExcelData")]
    public class GameDataTableExcelData : ImportableObjectBase
    {
        public List<string> tableData = new List<string>();
    }
}
