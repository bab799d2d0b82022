/*
 * Singleton that captures a screenshot in a coroutine. It deletes earlier ss-*.png files in
 * persistentDataPath, requests a timestamped capture and waits for the file. It then records the
 * file's path, or an empty string if none appeared. StartScreenShot runs the coroutine and invokes
 * the callback when it completes.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using UniRx;

namespace TelvaBex.PandaInu
{
	public class ScreenShotManager : SingletonMonoBehaviour<ScreenShotManager>
	{
		private const float captureTimeout = 5.0f;
		private const float delayTime = 0.1f; //スクリーンショットと認識する最低処理時間

		//まだ撮影処理中です。
		private bool isScreenShot = false;
		//最新のスクリーンショットのパス
		private string lastScreenShotPath = "";

		/*  アクセス用  */

		//最新のスクリーンショットのパス
		public string ScreenShotPath => lastScreenShotPath;

		public void StartScreenShot(System.Action action)
		{
			// Requests made while a capture is running are dropped without calling their callback.
			if (isScreenShot)
			{
				return;
			}
			// With publishEveryYield false, the observable emits once, when ScreenShot completes,
			// so the callback runs once; AddTo disposes the subscription when this object is
			// destroyed.
			Observable.FromCoroutine(ScreenShot, false) //スクリーンショット終了後
				.Subscribe(_ => 
				{
					Debug.Log("screen shot finish");
					action.Invoke();
						
				}).AddTo(this);
		}

		IEnumerator ScreenShot()
		{
			isScreenShot = true;

			//保存先
			var captureRootPath = Application.persistentDataPath;

			//前回生成した分を削除しておく
			try
			{
				var files = Directory.GetFiles(captureRootPath, "ss-*.png");
				Debug.Log(string.Format("DeleteFiles: {0}", files.Length));
				foreach (var file in files)
				{
					File.Delete(file);
					Debug.Log(" - " + file);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.ToString());
			}

			yield return null; // 削除の実行を待つために1フレーム待つ

			//スクリーンショット取得開始時間
			var startTime = Time.realtimeSinceStartup;

			string timeStamp = System.DateTime.Now.ToString("yyyyMMdd-HHmmss");
			string fileName = string.Format("ss-{0}.png", timeStamp);

			ScreenCapture.CaptureScreenshot(fileName);

			//保存場所
			var filePath = Path.Combine(captureRootPath, fileName);

			//ScreenCapture.CaptureScreenshot()が非同期処理なので終了するまで待つ
			Debug.Log("FilePath: " + filePath);
			// Polls once per frame until the file appears or five seconds of real time pass; on
			// timeout the loop breaks and the path is checked again below.
			while (!File.Exists(filePath))
			{
				if (Time.realtimeSinceStartup - startTime > captureTimeout) //ひたすらループで待つのもあれなので時間で区切る
				{
					Debug.Log("Timeout");
					break;
				}
				yield return null; // WaitForEndOfFrame()~CaptureScreenshot()は無限ループしても止まるので1フレーム待つ
			}

			//finish
			var ellapsedTime = Time.realtimeSinceStartup - startTime;

			//保存が終わったことを確認しても、その時点ですぐにカメラ画像として取得するとエラーになる。（終わった気がしているだけだった）
			//なので、保存が終わったあとにほんの少し遅らせます。
			if (ellapsedTime < delayTime)
			{
				Debug.Log(string.Format("Delay: {0:f2} s", (delayTime - ellapsedTime)));
				// For example, if the file appears after 0.03 s, this waits a further 0.07 s of
				// unscaled time.
				yield return new WaitForSecondsRealtime(delayTime - ellapsedTime);
			}
			//画像の保存場所を返す
			lastScreenShotPath = File.Exists(filePath) ? filePath : "";
			Debug.Log("LastFilePath: " + lastScreenShotPath);
			isScreenShot = false;
		}
	}
}
