// Plain stand-in for the maker's Everyplay gameplay-recording wrapper: prints "[recording] ..." for each call.
using System;

namespace TelvaBex
{
    /// <summary>
    /// Records the game screen and offers the last recording for sharing.
    /// </summary>
    public class EveryPlayController : SingletonMonoBehaviour<EveryPlayController>
    {
        private bool isRecording;
        private bool hasRecording;

        public void Record()
        {
            if (!isRecording)
            {
                isRecording = true;
                Console.WriteLine("[recording] started");
            }
        }

        public void StopRecord()
        {
            if (isRecording)
            {
                isRecording = false;
                hasRecording = true;
                Console.WriteLine("[recording] stopped");
            }
        }

        /// <summary>
        /// Opens the sharing screen for the last finished recording; nothing without one.
        /// </summary>
        public void ShowSharingModal()
        {
            Console.WriteLine(hasRecording ? "[recording] sharing screen shown" : "[recording] nothing recorded to share");
        }
    }
}
