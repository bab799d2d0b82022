/*
 * Collects time-scale requests from callers and applies the smallest one to Time.timeScale every
 * frame, or 1 when none remain, so a pause request of 0 overrides any slow-down or speed-up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex
{
    public class TimeScaleManager : SingletonMonoBehaviour<TimeScaleManager>
    {
        List<float> timeScaleList = new List<float>();

        /// <summary>
        /// 初期化
        /// </summary>
        public void SetupParam()
        {
            timeScaleList.Clear();
        }
        /// <summary>
        /// TimeScaleに反映する倍率値を追加
        /// </summary>
        public void AddTimeScale(float scale)
        {
            timeScaleList.Add(scale);
        }
        /// <summary>
        /// TimeScaleに反映していた倍率値を削除
        /// </summary>
        public void RemoveTimeScale(float scale)
        {
            // Removes only the first equal value, so each AddTimeScale needs its own matching
            // removal; e.g. two adds of 0.5 need two removals.
            timeScaleList.Remove(scale);
        }

        void Update()
        {
            if(timeScaleList.Count <= 0)
            {
                Time.timeScale = 1;
                return;
            }

            var scale = timeScaleList[0];
            for( var i = 1; i < timeScaleList.Count; i ++)
            {
                if(scale > timeScaleList[i])
                {
                    scale = timeScaleList[i];
                }
            }
            Time.timeScale = scale;
        }
    }

}
