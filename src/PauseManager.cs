/*
 * Reference-counts pause requests. The first Pause adds a zero time-scale entry to
 * TimeScaleManager, and the UnPause that brings the count back to zero removes it, so nested
 * pauses only resume once all have been released.
 */
using UnityEngine;

namespace TelvaBex
{
    public class PauseManager : SingletonMonoBehaviour<PauseManager>
    {
        private int pauseCount = 0;

        /// <summary>
        /// 初期化
        /// </summary>
        public void SetupParam()
        {
            pauseCount = 0;
        }

        /// <summary>
        /// Timescaleを０にする
        /// </summary>
        public void Pause()
        {
            if (pauseCount == 0)
            {
                TimeScaleManager.Instance.AddTimeScale(0f);
            }
            pauseCount++;
        }

        /// <summary>
        /// Timescaleを元に戻す
        /// </summary>
        public void UnPause(bool isForce = false)
        {
            if (pauseCount == 0)
            {
                return;
            }
            pauseCount -- ;

            // isForce removes the zero entry and clears the count even while other pauses are
            // outstanding; an UnPause at zero returns early, so the count cannot go negative.
            if (isForce || pauseCount <= 0)
            {
                TimeScaleManager.Instance.RemoveTimeScale(0f);
                pauseCount = 0;
            }
        }

        /// <summary> 
        /// ポーズ中か判定する
        /// </summary>
        public bool IsPause()
        {
            if (pauseCount > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary> 
        /// ポーズ中か判定する 複数個あるかチェックする
        /// </summary>
        public bool PauseCheck()
        {
            // True only when more than one pause is outstanding.
            if (pauseCount > 1)
            {
                return true;
            }
            return false;
        }
    }
}
