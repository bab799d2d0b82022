/*
 * Public methods for UI event hooks that forward to the BGMPlayer and EveryPlayController
 * singletons: start and stop background music by file name, and start, stop and share a recording.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex
{
    public class TestEveryplay : MonoBehaviour
    {

        public void PlayBGM(string fileName)
        {
            BGMPlayer.Instance.Play(fileName, 1f, 1f, 1f, true);
        }

        public void StopBGM()
        {
            BGMPlayer.Instance.Stop(1f);
        }

        public void Record()
        {
            EveryPlayController.Instance.Record();
        }

        public void StopRecord()
        {
            EveryPlayController.Instance.StopRecord();
        }

        public void ShowSharingModal()
        {
            EveryPlayController.Instance.ShowSharingModal();
        }
    }

}
