using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// Measures the play time since the last reset, on the real-time clock.
    /// </summary>
    public class ElapsedTimeManager : SingletonMonoBehaviour<ElapsedTimeManager>
    {
        private float startTime;

        /// <summary>
        /// Seconds since the last ResetStartTime, or since start.
        /// </summary>
        public float GetTime()
        {
            return Time.realtimeSinceStartup - startTime;
        }

        public void ResetStartTime()
        {
            startTime = Time.realtimeSinceStartup;
        }
    }
}
