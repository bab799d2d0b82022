/*
 * Asset holding an ordered list of scene paths. The property returns the same list instance, so
 * callers share and can change it. GameStarter labels its menu buttons with the first path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex
{
    [CreateAssetMenu(menuName = "TelvaBex/SceneList")]
    public class SceneList : ScriptableObject
    {
        #region SerializeField

        [SerializeField]
        List<string> scenePaths;

        #endregion

        #region Properties

        public List<string> ScenePaths {
            get { return scenePaths; }
        }

        #endregion
    }
}
