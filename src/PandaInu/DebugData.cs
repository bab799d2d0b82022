/*
 * Serializable holder of debug timing values: a time in seconds plus two ten-slot arrays of unlock
 * times, one for clothes and one for friends. Each value is reached through a plain get/set
 * property with no checks, so any value, null or array length is accepted.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// [Serializable] lets Unity store this class as a field of another serialized object,
    /// including the private [SerializeField] fields below.
    /// </summary>
    [Serializable]
    public class DebugData
    {
        /// <summary>
        /// Time of the first start, in seconds (Utility.GetTime).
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
                // Returns the stored array itself, so writes into it by a caller change the stored
                // times directly.
                return this.openTimeClothes;
            }
            set
            {
                // Keeps the caller's array reference rather than a copy, so later changes to that
                // array show through the getter; the serialized default has ten slots.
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


        /// <summary> 服のロックを解除した時刻 </summary>
        [SerializeField] private double[] openTimeClothes = new double[10];
        /// <summary> 友達のロックを解除した時刻 </summary>
        [SerializeField] private double[] openTimeFriend = new double[10];
    }
}
