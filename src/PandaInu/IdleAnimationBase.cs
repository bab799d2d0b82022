/*
 * Holds the state and helpers that the idle animation classes share: the per-character slots, the
 * animation manager, the prefab data and the random delay range. Subclasses call Initialize first
 * and then fill the slots. They override SetNextAnimationTime and SetNextAnimation to schedule and
 * perform switches. Show and HideWithActive restart a character's timer, and Hide cancels it.
 * LotteryNextAnimationNumber picks an unlocked animation with probability proportional to its
 * weight.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class IdleAnimationBase
    {
        protected IdleAnimationData[] idleAnimationData;
        protected AnimationManager animationManager;
        protected CharaPrefabData[] charaData;
        protected float timerMin;
        protected float timerMax;

        public virtual void Initialize(AnimationInitializeData initializeData, CharaPrefabData[] data)
        {
            // The manager is set only once; later calls keep the first one.
            if (animationManager == null)
            {
                animationManager = initializeData.animationManager;
            }

            timerMin = initializeData.animationChangeTimeMin;
            timerMax = initializeData.animationChangeTimeMax;

            charaData = data;
            // The slot array is recreated empty, so every slot is null until the subclass fills
            // it.
            idleAnimationData = new IdleAnimationData[charaData.Length];
        }

        /// <summary>
        /// アニメーションが始まるタイミングで呼ぶ
        /// </summary>
        public void AnimationDisposableClear()
        {
            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                // Every pending switch timer is disposed; no switch happens until a timer is
                // scheduled again.
                idleAnimationData[i].ChangeAnimationDisposable.Clear();
            }
        }

        /// <summary>
        /// フェードアニメーションが流れているか
        /// </summary>
        public bool IsFadeAnimation()
        {
            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                // Checks the shown variant of each slot and returns true at the first one that is
                // fading.
                if (idleAnimationData[i].animationControls[idleAnimationData[i].AnimationNumber].IsFadeAnimation)
                {
                    return true;
                }
            }
            return false;
        }

        #region Hide/Show

        public void AllHide()
        {
            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                Hide(i);
            }
        }

        public void AllShow()
        {
            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                Show(i);
            }
        }

        public void Show(int index)
        {
            int animationNumber = idleAnimationData[index].AnimationNumber;
            idleAnimationData[index].animationControls[animationNumber].Show(AnimationManager.CharaAnimationSpeed);
            
            // Showing restarts the timer, which also resumes switching after a filtered tick has
            // stopped it.
            SetNextAnimationTime(index);
        }

        public void Hide(int index)
        {
            // The timer is stopped first so a hidden character does not switch back into view.
            idleAnimationData[index].ChangeAnimationDisposable.Clear();
            
            int animationNumber = idleAnimationData[index].AnimationNumber;
            idleAnimationData[index].animationControls[animationNumber].Hide(AnimationManager.CharaAnimationSpeed);
        }

        public void HideWithActive(int index)
        {
            int animationNumber = idleAnimationData[index].AnimationNumber;
            
            idleAnimationData[index].animationControls[animationNumber].HideWithActive();
            // Unlike Hide, this restarts the timer, so switching continues while the character is
            // hidden.
            SetNextAnimationTime(index);
        }

        #endregion

        public virtual void SetNextAnimationTime(int charaIndex, float nextAnimationTime = -1f, int nextAnimationNumber = -1)
        {
        }

        protected virtual void SetNextAnimation(IdleAnimationData idle, int targetNumber, int nextAnimationNumber)
        {
        }

        protected TimeSpan GetRandomTime(float animationTime)
        {
            float randomTime = UnityEngine.Random.Range(timerMin, timerMax);
            // Any value at or below -1 means a random delay. Example: with a range of 5 to 10, the
            // default -1 gives a delay between 5 and 10 seconds, while 2.5 gives exactly 2.5
            // seconds.
            return TimeSpan.FromSeconds(animationTime <= -1 ? randomTime : animationTime);
        }

        /// <summary>
        /// 再生するアニメーションを抽選で決める
        /// </summary>
        protected int LotteryNextAnimationNumber(AnimationData[] animationData, int length)
        {
            //アニメーションの出現しやすさの合計
            int sumSwitchingRation = 0;
            // Only the first length entries take part, so length must not exceed the array. If the
            // total weight is zero, no entry passes the check below and the fallback returns 0.
            for (int i = 0; i < length; i++)
            {
                if (animationData[i].Unlock)
                {
                    sumSwitchingRation += animationData[i].SwitchingRation;
                }
            }

            //抽選
            int drawing = UnityEngine.Random.Range(0, sumSwitchingRation);
            // Example: weights 3 (unlocked), 5 (locked) and 2 (unlocked) sum to 5. A draw of 0 to
            // 2 picks index 0. A draw of 3 or 4 becomes 0 or 1 after subtracting 3, which picks
            // index 2.
            for (int i = 0; i < length; i++)
            {
                if (animationData[i].Unlock)
                {
                    if (drawing < animationData[i].SwitchingRation)
                    {
                        return i;
                    }
                    else
                    {
                        drawing -= animationData[i].SwitchingRation;
                    }
                }
            }

            //ここには入ってこない
            return 0;
        }
    }
}
