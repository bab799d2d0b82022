/*
 * Turns game events into a pair of strings, a fixed content key and a formatted message, and
 * passes each pair to FirebaseAnalyticsTracker.LogEventSelectContent. Every method is static and
 * keeps no state, so calls can come in any order. Counts are zero-padded to three digits, play
 * time is sorted into minute buckets, and purchase keys carry the runtime platform name. The
 * public name constants are values that callers pass back in, for example ClothesMenuControl
 * passing AdRewardNameClothes.
 */
using UnityEngine;

namespace TelvaBex.PandaInu {
    public class AnalyticsTracker
    {
        /// <summary>
        /// SNS names for callers to pass as snsName to SendClickSNSButton.
        /// </summary>
        public static readonly string TwitterName = "Twitter";
        public static readonly string InstagramName = "Instagram";

        /// <summary>
        /// Reward names for callers to pass to SendWatchingAdMovie.
        /// </summary>
        public static readonly string AdRewardNameBoost = "Boost";
        public static readonly string AdRewardNameClothes = "Clothes";
        public static readonly string AdRewardNameFriend = "Friend";


        /// <summary>
        /// Content keys sent as the first argument; they are private, so only the methods below
        /// choose them.
        /// </summary>
        private static readonly string ContentTotalLoginCount = "TotalLoginCount";
        private static readonly string ContentContinuityLoginCount = "ContinuityLoginCount";
        private static readonly string LoginCount = "LoginCount";
        private static readonly string ContentPlayTime = "PlayTime";
        private static readonly string NotTotalLoginCount = "NotTotalLoginCount";
        private static readonly string ClickSNSButton = "ClickSNSButton";
        private static readonly string OpenFriendNumber = "OpenFriendNumber";
        private static readonly string OpenClothesNumber = "OpenClothesNumber";
        private static readonly string WatchingAdMovie = "WatchingAdMovie";

        private static readonly string PurchaseFailed = "PurchaseFailed";
        private static readonly string PurchaseSuccess = "Purchase";

        /// <summary>
        /// The "000" format pads to at least three digits: 7 gives "007" and 42 gives "042", while
        /// 1234 keeps all four digits.
        /// </summary>
        public static void SendTotalLoginCount(int count)
        {
            //3文字の数字、固定
            var message = count.ToString("000");

            FirebaseAnalyticsTracker.LogEventSelectContent(ContentTotalLoginCount, message);
        }

        public static void SendContinuityLoginCount(int count)
        {
            //3文字の数字、固定
            var message = count.ToString("000");

            FirebaseAnalyticsTracker.LogEventSelectContent(ContentContinuityLoginCount, message);
        }

        /// <summary>
        /// Sends the key as both content and message; no count is attached.
        /// </summary>
        public static void SendLoginCount()
        {
            FirebaseAnalyticsTracker.LogEventSelectContent(LoginCount, LoginCount);
        }

        /// <summary>
        /// time is compared against minutes times 60, so it is read as seconds. For example, 250
        /// gives "5 minutes or less", 3600 gives "60 minutes or less", and 3700 gives "60 minutes
        /// over". Zero or negative values fall in the first bucket. A NaN time fails every
        /// comparison and leaves the message empty.
        /// </summary>
        public static void SendPlayTime(float time)
        {
            var timeTable = new[] { 1, 5, 10, 20, 30, 60 };
            string message = string.Empty;

            if (time > timeTable[timeTable.Length - 1] * 60)
            {
                message = string.Format("{0} minutes over", timeTable[timeTable.Length - 1]);
            }
            else
            {
                for (int i = 0; i < timeTable.Length; i++)
                {
                    if (time <= timeTable[i] * 60)
                    {
                        message = string.Format("{0} minutes or less", timeTable[i]);
                        break;
                    }
                }
            }

            FirebaseAnalyticsTracker.LogEventSelectContent(ContentPlayTime, message);
        }

        /// <summary>
        /// Unlike the other count senders, this one does not pad the number.
        /// </summary>
        public static void SendNotTotalLoginCount(int count)
        {
            var message = string.Format("{0}", count);

            FirebaseAnalyticsTracker.LogEventSelectContent(NotTotalLoginCount, message);
        }

        public static void SendClickSNSButton(string snsName, bool bonus)
        {
            // With bonus false the message ends in a bare space, such as "Twitter " as opposed to
            // "Twitter Bonus".
            string bonusText = bonus ? "Bonus" : "";
            var message = snsName + " " + bonusText;

            FirebaseAnalyticsTracker.LogEventSelectContent(ClickSNSButton, message);
        }

        /// <summary>
        /// The {0:000} format pads the same way as ToString("000"), so 3 becomes "003".
        /// </summary>
        public static void SendOpenFriend(int number)
        {
            //イベント起こした友達ナンバーのみ送る
            var message = string.Format("{0:000}", number);
            FirebaseAnalyticsTracker.LogEventSelectContent(OpenFriendNumber, message);
        }

        public static void SendOpenClothes(int number)
        {
            //イベント起こした服ナンバーのみ送る
            var message = string.Format("{0:000}", number);
            FirebaseAnalyticsTracker.LogEventSelectContent(OpenClothesNumber, message);
        }

        public static void SendWatchingAdMovie(string rewardName)
        {
            FirebaseAnalyticsTracker.LogEventSelectContent(WatchingAdMovie, rewardName);
        }

        public static void SendPurchaseSuccess(string itemName)
        {
            //何プラットフォームで購入したかわかるように、プラットフォーム名表示
            var platformName = Application.platform.ToString();
            // The key is "Purchase" joined to the RuntimePlatform enum name, such as
            // "PurchaseAndroid", so each platform logs under its own key with the item name as the
            // message.
            FirebaseAnalyticsTracker.LogEventSelectContent(PurchaseSuccess + platformName, itemName);
        }

        public static void SendPurchaseFailed(string itemName, int reason)
        {
            //アイテムのプロダクトIDと失敗理由を送ってやる
            var message = string.Format("{0} : {1}", itemName, reason);

            FirebaseAnalyticsTracker.LogEventSelectContent(PurchaseFailed, message);
        }
    }
}
