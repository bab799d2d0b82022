/*
 * Shares a screenshot to Twitter or Instagram through SocialWorker, from either the home screen or
 * the record screen. Each post method calls hideAction with false and asks ScreenShotManager for a
 * capture. In the capture callback it calls hideAction with true, posts the saved screenshot, and
 * then reports the share. SNSShare sends the analytics event and, when GameData's boost inducement
 * is the SNS type, starts a normal boost.
 */
using SWorker;
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class PostSNSManager : SingletonMonoBehaviour<PostSNSManager>
    {
        static readonly string SNSTextHomeKey = "snsTextHome";
        static readonly string SNSTextRecordKey = "snsTextRecord";

        /// <summary>
        /// The Twitter text is the localized home template, formatted with the current held
        /// production as argument 0.
        /// </summary>
        public void PostTwitterHome(Action<bool> hideAction)
        {
            hideAction(false);
            // The post and the share report run only inside the capture callback, after the
            // screenshot path is available.
            SingletonMonoBehaviour<ScreenShotManager>.Instance.StartScreenShot(() =>
            {
                hideAction(true);
                SocialWorker.PostTwitter
                    (
                    string.Format
                        (
                        SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SNSTextHomeKey),
                        SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction
                        ),
                     SingletonMonoBehaviour<ScreenShotManager>.Instance.ScreenShotPath
                     );
                SNSShare(AnalyticsTracker.TwitterName);
            });
        }
        public void PostInstagramHome(Action<bool> hideAction)
        {
            hideAction(false);
            SingletonMonoBehaviour<ScreenShotManager>.Instance.StartScreenShot(() =>
            {
                hideAction(true);
                string text = string.Format
                    (
                        SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SNSTextHomeKey),
                        SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction
                    );
                // PostInstagram is given only the screenshot path, with null as its second
                // argument.
                SocialWorker.PostInstagram
                    (
                        SingletonMonoBehaviour<ScreenShotManager>.Instance.ScreenShotPath,
                        null
                    );
                SNSShare(AnalyticsTracker.InstagramName);
            });
        }

        /// <summary>
        /// Same flow as PostTwitterHome, but with the record text key.
        /// </summary>
        public void PostTwitterRecord(Action<bool> hideAction)
        {
            hideAction(false);
            SingletonMonoBehaviour<ScreenShotManager>.Instance.StartScreenShot(() =>
            {
                hideAction(true);
                SocialWorker.PostTwitter
                    (
                        string.Format(
                            SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SNSTextRecordKey),
                            SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction
                        ),
                        SingletonMonoBehaviour<ScreenShotManager>.Instance.ScreenShotPath
                    );
                SNSShare(AnalyticsTracker.TwitterName);
            });
        }

        /// <summary>
        /// Same flow as PostInstagramHome, with the record text key.
        /// </summary>
        public void PostInstagramRecord(Action<bool> hideAction, Action<SocialWorkerResult> resultAction = null)
        {
            hideAction(false);
            SingletonMonoBehaviour<ScreenShotManager>.Instance.StartScreenShot(() =>
            {
                hideAction(true);
                string text = string.Format
                    (
                    SingletonMonoBehaviour<LocalizeRepository>.Instance.GetLocalizeText(SNSTextRecordKey),
                    SingletonMonoBehaviour<GameData>.Instance.CurrentHoldProduction
                    );
                SocialWorker.PostInstagram
                    (
                        SingletonMonoBehaviour<ScreenShotManager>.Instance.ScreenShotPath,
                        null
                    );
                SNSShare(AnalyticsTracker.InstagramName);
            });
        }

        private void SNSShare(string snsName)
        {
            // BoostStart does nothing if a boost is already running; the analytics flag is set
            // from the inducement type alone.
            if (SingletonMonoBehaviour<GameData>.Instance.BoostInducement == GameDataStorage.BoostInducementType.SNS)
            {
                SingletonMonoBehaviour<GameRulesData>.Instance.BoostStart();
                AnalyticsTracker.SendClickSNSButton(snsName, true);
            }
            else
            {
                AnalyticsTracker.SendClickSNSButton(snsName, false);
            }
        }
    }
}
