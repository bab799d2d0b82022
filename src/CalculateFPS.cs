/*
 * Counts frames over successive 0.5-second windows of real time and exposes the last window's
 * rate, in frames per second, through Current. Start and resuming from a pause each open a fresh
 * window.
 */
using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// fpsを計算するコンポーネント.
    /// 
    /// 指定単位時間で計測したfpsを取得できる.
    /// </summary>
    public class CalculateFPS : MonoBehaviour
    {
        #region Inner Classes
        #endregion

        #region Constant
        const float FpsMeasurePeriod = 0.5f;
        #endregion

        #region Member Field
        int fpsAccumulator = 0;
        float fpsNextPeriod = 0;
        int currentFps = 0;
        #endregion

        #region Public
        public int Current { get { return currentFps; } }
        #endregion

        #region Inherited from MonoBehaviour
        void Start()
        {
            fpsNextPeriod = Time.realtimeSinceStartup + FpsMeasurePeriod;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                // On resume, the frames counted before the pause are dropped and the window
                // restarts from now.
                fpsNextPeriod = Time.realtimeSinceStartup + FpsMeasurePeriod;
                fpsAccumulator = 0;
            }
        }

        void Update()
        {
            fpsAccumulator++;
            if (Time.realtimeSinceStartup > fpsNextPeriod)
            {
                // Scales the count to one second; e.g. 31 frames in 0.5 s gives 62. Current stays
                // 0 until the first window closes.
                currentFps = (int)(fpsAccumulator / FpsMeasurePeriod);
                fpsAccumulator = 0;
                // Advancing from the old deadline keeps the windows aligned; after a long stall,
                // several following frames each close a lagging window with a tiny count until it
                // catches up.
                fpsNextPeriod += FpsMeasurePeriod;
            }
        }
        #endregion

        #region Private
        #endregion
    }
}
