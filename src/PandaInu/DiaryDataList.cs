/*
 * Editor-creatable list asset of DiaryData entries, built on ImportableObjectList.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/List/DiaryDataList")]
    public class DiaryDataList : ImportableObjectList<DiaryData>
    {
    }
}
