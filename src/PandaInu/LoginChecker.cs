/*
 * Updates the login counters in the save data from the calendar-day gap between the stored
 * previous login and now.
 */
using System;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class LoginChecker
    {
        public static void UpdateLoginData(SaveData savedata, DateTime now)
        {
            // A stored tick value of 0 is taken to mean no earlier login has been recorded.
            if(savedata.prevLoginDateTime == 0L)
            {
                // 初期値の場合、初回のログイン
                savedata.totalLocalLoginCount = 1;
                savedata.continuityLocalLoginCount = 1;
                // 次回のログインチェック用に保存
                savedata.prevLoginDateTime = now.Ticks;

                return;
            }

            // Rebuilds the previous login from its stored ticks; only the date parts are compared
            // below, so the time of day is ignored.
            var prevDate = new DateTime(savedata.prevLoginDateTime);

            // 前回のログイン日と、今日の差を取る
            TimeSpan difference = now.Date - prevDate.Date;

            // 日付が変わっていたら
            if(difference.Days >= 1)
            {
                // If the gap is under one day, nothing changes, including when now is earlier than
                // the stored date. For example, a previous login on the 10th and now on the 11th
                // gives Days 1, and the streak goes up by one. Now on the 13th gives Days 3, and
                // the streak resets to 1.
                AnalyticsTracker.SendNotTotalLoginCount(difference.Days);

                // 総ログイン数は連続ログイン数に関わらず加算
                savedata.totalLocalLoginCount++;

                var newContinuity = savedata.continuityLocalLoginCount;

                // 連続ログイン数は、1日空いていたら継続、それ以上空いていたらリセット
                newContinuity = (difference.Days != 1) ? 1 : newContinuity + 1;

                savedata.continuityLocalLoginCount = newContinuity;

                // 次回のログインチェック用に保存
                savedata.prevLoginDateTime = now.Ticks;
            }
        }
    }
}
