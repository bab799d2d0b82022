/*
 * Editor-creatable list asset of GameDataTableExcelData entries, built on ImportableObjectList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/GameDataTableExcelDataList")]
    public class GameDataTableExcelDataList : ImportableObjectList<GameDataTableExcelData>
    {
    }
}
