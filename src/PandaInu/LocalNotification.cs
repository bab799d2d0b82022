/*
 * Schedules local notifications when the app is paused and cancels them all when it resumes, as
 * long as notifications are permitted and enabled in the settings. On pause it registers at most
 * one clothes notification and at most one friend notification, each for the first index whose
 * wait exceeds three minutes. It also registers three fixed reminders with randomly picked
 * localized messages.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class LocalNotification : MonoBehaviour
    {
        static readonly int DaySeconds = 86400;
        static readonly int HourSeconds = 3600;
        static readonly int MinutesSeconds = 60;
        static readonly string OpenClothesTextKey = "notification_open_clothes";
        static readonly string OpenFriendTextKey = "notification_open_friend";

        private void Start()
        {
            UniLocalNotification.Initialize();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if(UniLocalNotification.IsLocalNotificationPermitted() == false) { return; }
            if (SingletonMonoBehaviour<GameData>.Instance.SettingData.EnableNotification == false) { return; }

            if (pauseStatus)
            {
                string title = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText("notification_title");
                // Random.Range with int arguments excludes the maximum, so each key gets a suffix
                // from 1 to 5. The second and third messages are drawn separately and may be the
                // same.
                string firstMessage = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(string.Format("notification_cleaning_{0}", Random.Range(1, 6)));
                string secondMessage = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(string.Format("notification_not_started_{0}", Random.Range(1, 6)));
                string thirdMessage = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(string.Format("notification_not_started_{0}", Random.Range(1, 6)));
                var clothesDatas = SingletonMonoBehaviour<GameData>.Instance.ClothesDataArray;
                for (int i = 0; i < clothesDatas.Length; i++)
                {
                    // The wait time is truncated to whole seconds and passed directly to Register
                    // as the delay.
                    int time = (int)SingletonMonoBehaviour<GameData>.Instance.GetDeliveryWaitTime(i);

                    // 短時間で通知が行われないように制限
                    if (time > MinutesSeconds * 3)
                    {
                        string name = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(string.Format("clothes_data_name_{0}", i + 1));
                        string message = string.Format(SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(OpenClothesTextKey), name);
                        UniLocalNotification.Register(time, message, title);
                        // Stops at the first qualifying item, so only the lowest-indexed one with
                        // a long enough wait is notified, not the one that finishes soonest.
                        break;
                    }
                }
                var friendDatas = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray;
                for (int i = 0; i < friendDatas.Length; i++)
                {
                    int time = (int)SingletonMonoBehaviour<GameData>.Instance.GetMakeWaitTime(i);

                    // 短時間で通知が行われないように制限
                    if (time > MinutesSeconds * 3)
                    {
                        string name = SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(string.Format("friend_data_name_{0}", i + 1));
                        string message = string.Format(SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(OpenFriendTextKey), name);
                        UniLocalNotification.Register(time, message, title);
                        break;
                    }
                }
                // Fixed reminders at 3 hours, 1 day and 3 days, registered on every pause that
                // passes the checks.
                UniLocalNotification.Register(HourSeconds * 3, firstMessage, title);
                UniLocalNotification.Register(DaySeconds, secondMessage, title);
                UniLocalNotification.Register(DaySeconds * 3, thirdMessage, title);
            }
            else
            {
                // Resuming clears every scheduled notification, so each pause schedules a fresh
                // set.
                UniLocalNotification.CancelAll();
            }
        }
    }
}
