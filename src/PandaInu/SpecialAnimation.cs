/*
 * Manages one special-animation control that is built from the first prefab of its list the first
 * time it is shown. The control gets the current clothes mesh and is reused on later shows. Before
 * that first show, the mesh update and the fade check do nothing and report false.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class SpecialAnimation
    {
        private AnimationControl animationControl;
        private AnimationManager animationManager;
        private SwitchPrefabListData prefabListData;

        public void Initialize(AnimationManager manager, SwitchPrefabListData prefabListData)
        {
            animationManager = manager;
            this.prefabListData = prefabListData;
            // A new Initialize drops the reference to any earlier control, so the next show builds
            // a fresh one.
            animationControl = null;
        }

        /// <summary>
        /// 全キャラの衣装メッシュを更新する
        /// </summary>
        public void SetAllCharaSpriteMesh()
        {
            // Nothing has been built yet, so there is no mesh to update.
            if (animationControl == null)
            {
                return;
            }
            animationControl.ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
        }
        
        /// <summary>
        /// スペシャルアニメを生成or表示
        /// </summary>
        public void ShowSpecialAnimation()
        {
            if (animationControl == null)
            {
                GameObject prefab = prefabListData.LoadPrefab(0);
                animationControl = animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Chara, 0);

                animationControl.ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
            }

            // An already built control is simply shown again, keeping any mesh applied since.
            animationControl.Show(AnimationManager.CharaAnimationSpeed);
        }

        public void HideSpecialAnimation()
        {
            animationControl.Hide(AnimationManager.CharaAnimationSpeed);
        }
        
        public bool IsFadeAnimation()
        {
            if (animationControl == null)
            {
                // Before the first show, there is no fade to report.
                return false;
            }

            return animationControl.IsFadeAnimation;
        }
    }
}
