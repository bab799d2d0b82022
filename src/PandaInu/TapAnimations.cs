/*
 * Manages the tap animations, with one control per prefab in the list. The same index selects both
 * the prefab and the control slot. A control is built, and given the current clothes mesh, the
 * first time its index is shown, and it is reused after that. The position, speed and hide methods
 * index the array directly, so they expect that index to have been shown at least once.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class TapAnimations
    {
        private AnimationControl[] animationControls;
        private AnimationManager animationManager;
        private SwitchPrefabListData prefabListData;

        public void Initialize(AnimationManager manager, SwitchPrefabListData prefabListData)
        {
            animationManager = manager;
            this.prefabListData = prefabListData;
            // The slot count matches the prefab list, and every slot starts null.
            animationControls = new AnimationControl[prefabListData.prefabData.Length];
        }
        
        /// <summary>
        /// ボールを垂らす基の座標を取得
        /// </summary>
        public Transform GetWordPosition(int animationNumber)
        {
            // Reads the ball origin from the control that was built when this index was first
            // shown.
            return animationControls[animationNumber].WorldBallStartPoint;
        }

        /// <summary>
        /// #24:アニメーションの速度を変更する
        /// </summary>
        public void SetAnimationSpeed(float speed, int animationNumber)
        {
            animationControls[animationNumber].SetAnimationSpeed(speed);
        }

        /// <summary>
        /// 全キャラの衣装メッシュを更新する
        /// </summary>
        public void SetAllCharaSpriteMesh()
        {
            for (int i = 0; i < animationControls.Length; i++)
            {
                if (animationControls[i] == null)
                {
                    continue;
                }
                // Only controls that have already been built receive the new clothes mesh.
                animationControls[i].ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
            }
        }

        /// <summary>
        /// アニメーションを生成or表示
        /// </summary>
        public void ShowTapAnimation(int index)
        {
            // The first show of an index builds its control at the main character position with
            // the current clothes.
            if (animationControls[index] == null)
            {
                GameObject prefab = prefabListData.LoadPrefab(index);
                animationControls[index] = animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Chara, 0);

                animationControls[index].ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
            }

            animationControls[index].Show(AnimationManager.CharaAnimationSpeed);
        }

        public void HideTapAnimation(int index)
        {
            animationControls[index].Hide(AnimationManager.CharaAnimationSpeed);
        }
        
        public bool IsTapFadeAnimation(int tapNumber)
        {
            //TapAnimation未生成時
            if (animationControls[tapNumber] == null)
            {
                // An index that has never been shown has no control, so it reports no fade.
                return false;
            }

            return animationControls[tapNumber].IsFadeAnimation;
        }
    }
}
