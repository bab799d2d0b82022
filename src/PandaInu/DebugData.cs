using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    [Serializable]
    public class DebugData
    {
        /// <summary>
        /// Elapsed time in seconds.
        /// </summary>
        [SerializeField] private double elapsedTime;

        /// <summary> 起動するまでの経過時間を秒で返してくれる </summary>
        public double ElapsedTime
        {
            get
            {
                return this.elapsedTime;
            }
            set
            {
                this.elapsedTime = value;
            }
        }

        /// <summary> 服の起動時間リスト(置換する時用) </summary>
        public double[] OpenTimeClothes
        {
            get
            {
                return this.openTimeClothes;
            }
            set
            {
                this.openTimeClothes = value;
            }
        }

        /// <summary> 友達の起動時間リスト(置換する時用) </summary>
        public double[] OpenTimeFriend
        {
            get
            {
                return this.openTimeFriend;
            }
            set
            {
                this.openTimeFriend = value;
            }
        }


        /// <summary> アンロックと服, Details : 服のロックを解除した時にしか使わない </summary>
        [SerializeField] private double[] openTimeClothes = new double[10];
        /// <summary> anddetail:友達 </summary>
        [SerializeField] private double[] openTimeFriend = new double[10];
    }
}
