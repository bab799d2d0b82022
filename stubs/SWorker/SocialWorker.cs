// Stand-in for the SWorker share sheet (SWorker.SocialWorker): prints "[share] <where>: text image=path" and answers success.
using System;

namespace SWorker
{
    /// <summary>
    /// Outcome of a share.
    /// </summary>
    public enum SocialWorkerResult
    {
        Success,
    }

    /// <summary>
    /// Hands a text and an image to another app; the user always completes the share.
    /// </summary>
    public static class SocialWorker
    {
        public static void PostTwitter(string message, string imagePath, Action<SocialWorkerResult> onResult = null)
        {
            Share("Twitter", message, imagePath, onResult);
        }

        public static void PostInstagram(string imagePath, Action<SocialWorkerResult> onResult = null)
        {
            Share("Instagram", null, imagePath, onResult);
        }

        public static void CreateChooser(string message, string imagePath, Action<SocialWorkerResult> onResult = null)
        {
            Share("chooser", message, imagePath, onResult);
        }

        private static void Share(string target, string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            Console.WriteLine("[share] " + target + ": " + (message == null ? "" : message + " ") + "image=" + imagePath);
            onResult?.Invoke(SocialWorkerResult.Success);
        }
    }
}
