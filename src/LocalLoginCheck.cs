/*
 * Updates login counters in the save data, with days rolling over at 05:00 rather than midnight. A
 * login on the next such day extends the consecutive count, a later one resets it to 1, and a
 * login on the same day changes neither count. The stored time is always replaced with now.
 */
using System;
using UnityEngine;

namespace TelvaBex
{
    public class LocalLoginCheck : MonoBehaviour
    {
        private static readonly int dayResetHour = 5;

        public static void UpdateLoginData(SaveData saveData, DateTime now)
        {
            // 初回起動
            if (saveData.prevLoginDateTime == 0) {
                saveData.totalLocalLoginCount = 1;
                saveData.continuityLocalLoginCount = 1;
            } else {
                var prevDt = new DateTime(saveData.prevLoginDateTime);

                // Times before 05:00 belong to the previous day; e.g. a previous login at 04:30
                // and now at 06:00 on the same date count as one day apart.
                var prevDay = prevDt.Hour >= dayResetHour ? prevDt.Date : prevDt.Date.AddDays(-1);
                var currentDay = now.Hour >= dayResetHour ? now.Date : now.Date.AddDays(-1);
                var diffDay = (int)(currentDay - prevDay).TotalDays;

                if (diffDay == 1) {
                    saveData.totalLocalLoginCount++;
                    saveData.continuityLocalLoginCount++;
                } else if (diffDay > 1) {
                    saveData.totalLocalLoginCount++;
                    saveData.continuityLocalLoginCount = 1;
                }
            }

            saveData.prevLoginDateTime = now.Ticks;
        }
    }
}
