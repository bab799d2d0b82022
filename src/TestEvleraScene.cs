namespace TelvaBex
{
	using UniRx;
	using UniRx.Triggers;
	using UnityEngine;
	using UnityEngine.UI;

    public class TestEvleraScene : MonoBehaviour
    {
        [SerializeField]
        SampleExcelDataList sampleExcelDataList;
        [SerializeField]
        Text text;
        [SerializeField]
        Text elapsedTimeText;

        bool isHightSpeed;
        bool isLowSpeed;

        SaveLoadManager saveLoadManager;
        public SaveLoadManager GetSaveLoadManager()
        {
            if (!saveLoadManager)
            {
                saveLoadManager = GameObject.Find("GameManager").GetComponent<SaveLoadManager>();
            }
            return saveLoadManager;
        }


        public void PlaySE(string fileNames)
        {
            var tmpFileNames = fileNames.Split(',');
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, tmpFileNames[Random.Range(0, tmpFileNames.Length)]);
		}
        public void PlayLoopSE(string fileName)
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoop(0, fileName, 1f, 1f);
        }
        public void StopLoopSE()
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.StopLoopPlay(0, 1f);
        }

        public void PlayBGM(string fileName)
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1f, 1f, 1f, true);
        }
        public void PlayBGMCross(string fileName)
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1f, 1f, 0f, true);
        }
        public void StopBGM()
        {
            SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(1f);
        }


        public void Pause()
        {
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
        }
        public void UnPause()
        {
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
        }

        public void HightSpeed()
        {
            if(isHightSpeed)
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveTimeScale(1.5f);
            }
            else
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.AddTimeScale(1.5f);
            }
            isHightSpeed = !isHightSpeed;
        }
        public void LowSpeed()
        {
            if (isLowSpeed)
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveTimeScale(0.7f);
            }
            else
            {
                SingletonMonoBehaviour<TimeScaleManager>.Instance.AddTimeScale(0.7f);
            }
            isLowSpeed = !isLowSpeed;
        }

        public void Review()
        {
#if UNITY_ANDROID
            SingletonMonoBehaviour<ReviewRequestController>.Instance.ExecuteReview();
#endif
        }

        void Start()
        {
            LocalLoginCheck.UpdateLoginData(GetSaveLoadManager().GetSaveData, System.DateTime.Now);
            GetSaveLoadManager().Save();

            if (text == null)
            {
                return;
            }

            if (sampleExcelDataList == null)
            {
                return;
            }

            foreach (var exceldata in sampleExcelDataList.list)
            {
                text.text += exceldata.stringValue;
                text.text += "\n";
            }
        }

        private void Update()
		{
            if (elapsedTimeText)
            {
                var prevLoginDateTime = new System.DateTime(GetSaveLoadManager().GetSaveData.prevLoginDateTime);

				elapsedTimeText.text = "今回の経過時間\n" + SingletonMonoBehaviour<ElapsedTimeManager>.Instance.GetTime();
                elapsedTimeText.text += "\n";
                elapsedTimeText.text += "保存された経過時間\n" + GetSaveLoadManager().GetSaveData.playTime;
                elapsedTimeText.text += "\n";
                elapsedTimeText.text += "PrevLoginDateTime\n" + prevLoginDateTime + "\nTotalLogin " + GetSaveLoadManager().GetSaveData.totalLocalLoginCount + "\nContinuityLogin " + GetSaveLoadManager().GetSaveData.continuityLocalLoginCount;
			}

		}

        
	}
}
