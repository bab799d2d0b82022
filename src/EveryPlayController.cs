// Plain stand-in for the maker's Everyplay gameplay-recording wrapper: prints "[recording] ..." for each call.
using System;

namespace TelvaBex
{
    /// <summary>
    /// Records the game screen and offers the recording for sharing.
    /// </summary>
    public class EveryPlayController : SingletonMonoBehaviour<EveryPlayController>
    {
        public void Record()
        {
            Console.WriteLine("[recording] started");
        }

        public void StopRecord()
        {
            Console.WriteLine("[recording] stopped");
        }

        public void ShowSharingModal()
        {
            Console.WriteLine("[recording] sharing screen shown");
        }
    }
}
