/*
 * Editor-creatable importable asset holding three sprites for one diary entry: the story image,
 * its text and its title.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [CreateAssetMenu(menuName = "TelvaBex/PandaInu/Data/DiaryData")]
    public class DiaryData : ImportableObjectBase
    {
        public Sprite story;
        public Sprite storyText;
        public Sprite storyTitle;
    }
}
