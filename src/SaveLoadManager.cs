/*
 * Owns the single SaveData instance. Awake loads it from PlayerPrefs, Save refreshes and writes
 * it, and Delete removes the keys and replaces it with defaults. Going to the background records
 * the time, adds the elapsed play time, saves, and flushes the queued Firebase analytics; coming
 * back resets the elapsed-time start. Reads prefer the encrypted pair and fall back to a plain
 * JSON key.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using TelvaBex.PandaInu;

namespace TelvaBex
{
    public class SaveLoadManager : MonoBehaviour
    {
        #region Const / static / delegate
        /// <summary>
        /// Plain key is only read, as a fallback when no encrypted pair exists, and deleted with
        /// the save; saving always writes the encrypted pair.
        /// </summary>
        private const string PlayerPrefsKeyPlain = "PASD"; // plain
        /// <summary>
        /// The ciphertext and its companion value live under separate keys, and both must be
        /// non-empty for the encrypted path to be taken.
        /// </summary>
        private const string PlayerPrefsKeyEncrypt = "PASDE"; // encrypt = PlayerPrefsKeyPlain + "E"
        private const string PlayerPrefsKeyEncryptPass = "PASDEP"; // password = PlayerPrefsKeyEncrypt + "P"

        const uint MaxDisplayedSavedGames = 4;
        #endregion // Const / static / delegate

        #region Non-serialized fields
        SaveData saveData = null;
        #endregion // Non-serialized fields

        #region Public / publicUpdated proeprties
        /// <summary>
        /// Returns the live object, so changes made through it are written on the next Save.
        /// </summary>
        public SaveData GetSaveData { get { return this.saveData; } }
        #endregion // Public / publicUpdated proeprties

        #region Public methods
        public void Save()
        {
            // ApplyData runs first so the current volumes and game state are in the object before
            // it is encrypted and written.
            this.saveData.ApplyData();
            SaveToLocal();
        }

        public void Delete()
        {
            DeleteFromLocal();

            // After Delete the in-memory data holds fresh defaults, so a later Save writes
            // defaults rather than the old state.
            this.saveData = new SaveData();
        }
        #endregion // Public methods

        #region MonoBehaviour methods
        void Awake()
        {
            // ロードしてセーブデータを取得
            this.saveData = LoadFromLocal();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // pauseStatus が true となった際にエントリーされる
            if (pauseStatus)
            {
                // バックグラウンドに行ったタイミングで、セーブ
                GameData.Instance.EnterBackgroundTime = PandaInu.Utility.GetTime();

                GameRulesData.Instance.ApplicationPause();

                float elapsedTime = SingletonMonoBehaviour<ElapsedTimeManager>.Instance.GetTime();
                AnalyticsTracker.SendPlayTime(elapsedTime);
                // Example: with 120 already stored and a timer reading of 30, playTime becomes
                // 150. The reset that follows makes the next pause count only the time since now.
                saveData.playTime += elapsedTime;
                SingletonMonoBehaviour<ElapsedTimeManager>.Instance.ResetStartTime();
                Save();
                // Analyticsのデータも送信する
                FirebaseAnalyticsTracker.SendAnalytics();
            }
            else
            {
                GameRulesData.Instance.ApplicationUnPause();
                // Resetting on resume keeps the time spent in the background out of playTime.
                SingletonMonoBehaviour<ElapsedTimeManager>.Instance.ResetStartTime();
            }
        }
        #endregion // MonoBehaviour methods

        #region Private methods

        SaveData LoadFromLocal()
        {
            string saveDataPartsEncrypt = PlayerPrefs.GetString(PlayerPrefsKeyEncrypt, "");
            string saveDataPartsEncryptPass = PlayerPrefs.GetString(PlayerPrefsKeyEncryptPass, "");
            // If either encrypted key is missing, the plain key is tried; if that is empty too, a
            // default SaveData is returned.
            if (string.IsNullOrEmpty(saveDataPartsEncrypt) || string.IsNullOrEmpty(saveDataPartsEncryptPass))
            {
                string saveDataPartsPlain = PlayerPrefs.GetString(PlayerPrefsKeyPlain, "");
                if (!string.IsNullOrEmpty(saveDataPartsPlain))
                {
                    return SaveData.FromString(saveDataPartsPlain);
                }
                return new SaveData();
            }

            return SaveData.FromEncryptString(saveDataPartsEncrypt, saveDataPartsEncryptPass);
        }

        void SaveToLocal()
        {
            // 暗号化
            string encryptPass = "";
            string serializeStrEncrypt = saveData.ToEncryptString(out encryptPass);
            // ディスクに保存
            PlayerPrefs.SetString(PlayerPrefsKeyEncrypt, serializeStrEncrypt);
            PlayerPrefs.SetString(PlayerPrefsKeyEncryptPass, encryptPass);
            // Flushes PlayerPrefs to storage at once, so the data is kept even if the app is
            // killed while in the background.
            PlayerPrefs.Save();
        }

        void DeleteFromLocal()
        {
            // セーブデータを削除
            PlayerPrefs.DeleteKey(PlayerPrefsKeyPlain);
            // All three keys are removed, including the plain one that SaveToLocal never writes.
            PlayerPrefs.DeleteKey(PlayerPrefsKeyEncrypt);
            PlayerPrefs.DeleteKey(PlayerPrefsKeyEncryptPass);
            PlayerPrefs.Save();
        }
        #endregion // Private methods
    } // class SaveLoadManager
} // namespace TelvaBex
