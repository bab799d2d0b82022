using UnityEngine;
using System.Collections;
using System.IO;

namespace TelvaBex
{
    public class RunSocialWorker : MonoBehaviour
    {
        bool	isRunning;

        public void Run()
        {
            // A random number from 1 to 9999 makes repeat names less likely; an older file with the
            // same name is deleted before the capture.
            string fileName = "screenshot" + UnityEngine.Random.Range(1,10000) + ".png";

            StartCoroutine(CaptureScreenshotAndSend(fileName));
        }

        IEnumerator CaptureScreenshotAndSend( string fileName )
        {
            // Ignores a new request while one share is still in progress.
            if( isRunning )
            {
                yield break;
            }
            isRunning	=	true;

            string   filePath = Path.Combine(Application.persistentDataPath, fileName);
            File.Delete(filePath);

            // With a bare file name the screenshot is written under persistentDataPath on mobile,
            // which is where filePath points.
            ScreenCapture.CaptureScreenshot(fileName);
            // Waits until the file appears; a capture that never produces a file leaves isRunning
            // stuck at true.
            while(!File.Exists(filePath)){
                yield return null;
            }

            string text = "#ポプテピピック ";
            string url  = "http://www.studio-games.example/game";

            SWorker.SocialWorker.CreateChooser(text + url, filePath);

            isRunning = false;
        }
    }
}
