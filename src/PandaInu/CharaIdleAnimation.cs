/*
 * Runs the idle animations of the main characters. Each character gets a slot holding one control
 * per prefab variant. Only variant 0 is built at start; the others are built the first time they
 * are drawn. A one-shot UniRx timer per character picks the next variant by weighted lottery,
 * swaps which control is shown, and then schedules the next timer. The Umekiti slot stays hidden
 * while the second-character placement flag is off, and drawing its last variant starts the
 * special animation instead of a normal switch.
 */
using System;
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class CharaIdleAnimation : IdleAnimationBase
    {
        public override void Initialize(AnimationInitializeData initializeData, CharaPrefabData[] data)
        {
            base.Initialize(initializeData, data);

            // Each slot's control array is sized by the character's prefab count, but only variant
            // 0 is instantiated here; later variants are created on demand in SetNextAnimation.
            for (int i = 0; i < charaData.Length; i++)
            {
                idleAnimationData[i] = new IdleAnimationData();
                idleAnimationData[i].animationControls = new AnimationControl[charaData[i].charaIdlePrefabData.Length];
                
                GameObject prefab = charaData[i].LoadPrefab(0);

                AnimationControl animationControl =
                    animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Chara, 0);
                idleAnimationData[i].animationControls[0] = animationControl;

                // The Umekiti control is still created when its placement flag is off, but it is
                // hidden with its object deactivated.
                if (!SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled && i == AnimationManager.UmekitiIndex)
                {
                    idleAnimationData[i].animationControls[0].HideWithActive();
                }
                else
                {
                    idleAnimationData[i].animationControls[0].Show(AnimationManager.CharaAnimationSpeed);
                }

                // Passing only the index gives a random delay followed by a drawn animation.
                SetNextAnimationTime(i);
            }
        }

        /// <summary>
        /// 全キャラの衣装メッシュを更新する
        /// </summary>
        public void SetAllCharaSpriteMesh()
        {
            // Variants that have never been drawn are still null and are skipped.
            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                var animationControlArr = idleAnimationData[i].animationControls;

                for (int j = 0; j < animationControlArr.Length; j++)
                {
                    if (animationControlArr[j] == null)
                    {
                        continue;
                    }
                    animationControlArr[j].ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
                }
            }
        }

        /// <summary>
        /// ボールを垂らす基の座標を取得
        /// </summary>
        public Transform GetWordPosition()
        {
            // The panda's current variant supplies the point, so the ball origin follows the last
            // switch.
            IdleAnimationData idle = idleAnimationData[AnimationManager.PandaIndex];
            int animationNumber = idle.AnimationNumber;
            return idle.animationControls[animationNumber].WorldBallStartPoint;
        }

        /// <summary>
        /// 現在のアニメーションのタグを取得
        /// </summary>
        public string GetAnimationTag(int charaIndex)
        {
            IdleAnimationData idle = idleAnimationData[charaIndex];
            int animationNumber = idle.AnimationNumber;
            return idle.animationControls[animationNumber].AnimationTag;
        }

        /// <summary>
        /// 次のアニメーションへの切り替え開始
        /// nextAnimationTimeにマイナスの値が入力されていた場合は
        /// ランダムなアニメーション再生時間を引く
        /// </summary>
        public override void SetNextAnimationTime(int charaIndex, float nextAnimationTime = -1f, int nextAnimationNumber = -1)
        {
            // Clearing disposes any pending timer for this character, so at most one switch is
            // queued per character.
            IdleAnimationData idle = idleAnimationData[charaIndex];
            
            //リストのクリア
            idle.ChangeAnimationDisposable.Clear();
            // The timer fires once. If a tap count or special animation is active at that moment,
            // the filters drop the tick and neither the switch nor the next schedule happens.
            // Switching for this character then stays paused until SetNextAnimationTime is called
            // again, for example through Show.
            Observable
                .Timer(GetRandomTime(nextAnimationTime))
                .Where(_ => !animationManager.IsTapTimeCount)
                .Where(_ => !animationManager.IsSpecialAnimations)
                .Subscribe(_ =>
                {
                    SetNextAnimation(idle, charaIndex, nextAnimationNumber);
                    // Rescheduling with default arguments means a forced time or number applies to
                    // one switch only.
                    SetNextAnimationTime(charaIndex);
                })
                .AddTo(idle.ChangeAnimationDisposable);
        }

        /// <summary>
        /// 再生するアニメーションの抽選
        /// </summary>
        protected override void SetNextAnimation(IdleAnimationData idle, int targetNumber, int nextAnimationNumber)
        {
            bool useUmekiti = targetNumber == AnimationManager.UmekitiIndex;
            int drawingNumber = 0;

            AnimationData[] animationDataArr =
                SingletonMonoBehaviour<GameData>.Instance.CharaAnimationDataArray[targetNumber].AnimationData;
            if (nextAnimationNumber < 0)
            {
                if (useUmekiti)
                {
                    // For Umekiti the draw covers every prefab variant, including the last one
                    // that triggers the special animation; other characters draw only from the
                    // first PandaIdleMaxNumber entries.
                    drawingNumber = LotteryNextAnimationNumber(animationDataArr, idle.animationControls.Length);
                }
                else
                {
                    drawingNumber = LotteryNextAnimationNumber(animationDataArr, AnimationManager.PandaIdleMaxNumber);
                }
            }
            else
            {
                drawingNumber = nextAnimationNumber;
            }

            // The lottery never returns a locked entry, so this check mainly rejects a forced
            // number that is still locked.
            if (!animationDataArr[drawingNumber].Unlock)
            {
                return;
            }

            // Redrawing the current variant keeps it playing; non-Umekiti characters still get a
            // word ball.
            if (drawingNumber == idle.AnimationNumber)
            {
                if (!useUmekiti)
                {
                    animationManager.StartExciteWordBall(idle.animationControls[drawingNumber].AnimationTag);
                }

                return;
            }

            // Example: with four Umekiti prefabs, a draw of 3 starts the special animation and the
            // current variant stays shown.
            if (drawingNumber >= idle.animationControls.Length - 1 && useUmekiti)
            {
                animationManager.StartSpecialAnimation();
                return;
            }

            idle.animationControls[idle.AnimationNumber].Hide(AnimationManager.CharaAnimationSpeed);

            if (idle.animationControls[drawingNumber] == null)
            {
                // A variant built on demand gets the current clothes mesh at once, so it matches
                // the controls built earlier.
                GameObject prefab = charaData[targetNumber].LoadPrefab(drawingNumber);
                idle.animationControls[drawingNumber] = animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Chara, 0);
                idle.animationControls[drawingNumber].ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
            }

            // While the placement flag is off, a switch keeps Umekiti hidden but still advances
            // its number.
            if (!SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled && useUmekiti)
            {
                idle.animationControls[drawingNumber].HideWithActive();
            }
            else
            {
                idle.animationControls[drawingNumber].Show(AnimationManager.CharaAnimationSpeed);
            }
            
            // The number is updated only after a real switch, so locked, repeated and special
            // draws leave it unchanged.
            idle.AnimationNumber = drawingNumber;

            if (!useUmekiti)
            {
                animationManager.StartExciteWordBall(idle.animationControls[drawingNumber].AnimationTag);
            }
        }
    }
}
