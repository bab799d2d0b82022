/*
 * Serializable container for all saved game state: volumes, play time, login counts, collections
 * of game records, and timers and flags. The constructor sets the defaults for a new game.
 * ApplyData pulls the live volumes and asks the game-data singleton to write its state in before
 * saving. The conversion helpers round-trip the object through JsonUtility as indented JSON,
 * either AES-encrypted to Base64 through Cryptography or as UTF-8 bytes. SaveLoadManager writes
 * the encrypted form and reads either the encrypted or the plain form.
 */
using UnityEngine;

namespace TelvaBex
{
    /// <summary>
    /// Marked Serializable so that JsonUtility writes and reads these public fields by name.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        #region Public fields

        [SerializeField] public string version;
        [SerializeField] public float bgmVolume;
        [SerializeField] public float seVolume;
        /// <summary>
        /// Increased by SaveLoadManager by the ElapsedTimeManager reading on each pause to the
        /// background.
        /// </summary>
        [SerializeField] public double playTime;
        [SerializeField] public long startDateTime;
        [SerializeField] public long prevLoginDateTime;
        [SerializeField] public int totalLocalLoginCount;
        [SerializeField] public int continuityLocalLoginCount;
        [SerializeField] public System.Collections.Generic.List<PandaInu.SaveClothesData> saveClothesData;
        [SerializeField] public System.Collections.Generic.List<PandaInu.SaveFriendData> saveFriendData;
        [SerializeField] public System.Collections.Generic.List<PandaInu.StoryData> storyData;
        [SerializeField] public System.Collections.Generic.List<PandaInu.SaveWordBallData> wordBallData;
        [SerializeField] public System.Collections.Generic.List<PandaInu.FriendPlacementData> friendPlacementData;
        [SerializeField] public System.Collections.Generic.List<PandaInu.SaveAnimationData> saveCharaAnimationData;
        [SerializeField] public System.Collections.Generic.List<PandaInu.SaveAnimationData> saveFriendAnimationData;
        [SerializeField] public PandaInu.SaveRecordData recordData;
        [SerializeField] public PandaInu.SettingData settingData;
        [SerializeField] public PandaInu.CharaPlacementData charaPlacementData;
        [SerializeField] public PandaInu.RoomPlacementData roomPlacementData;
        [SerializeField] public int currentClothesArrayIndex;
        [SerializeField] public string currentHoldProduction;
        [SerializeField] public int WordBallDataNum;
        [SerializeField] public double nextAdShowTime;
        [SerializeField] public int showedTutorialIndex;
        [SerializeField] public double enterBackgroundTime;
        [SerializeField] public System.Collections.Generic.List<PandaInu.GameDataStorage.AddOnState> addOnStates;
        [SerializeField] public bool isDisableReviewDialog;
        [SerializeField] public string roomTextureFilePath;
        [SerializeField] public bool isFirestBoostMode;
        [SerializeField] public int tapWordBallRemainNum;
        [SerializeField] public double tapWordBallRecoveryStartTime;
        [SerializeField] public bool isActiveDreamAppear;
        [SerializeField] public bool isActiveDreamWaitTap;
        [SerializeField] public double dreamWaitTapStartTime;
        [SerializeField] public double dreamAppearElapsedTime;
        [SerializeField] public double dreamAppearTime;
        [SerializeField] public double boostElapsedTime;
        [SerializeField] public double adBoostElapsedTime;
        [SerializeField] public bool isActiveBoost;
        [SerializeField] public bool isActiveAdBoost;
        [SerializeField] public double clothesTapLastTime;
        [SerializeField] public int tapWordBallCountForDream;
        [SerializeField] public bool isActiveDreamTapAppear;
        [SerializeField] public int adRewardBoostCount;
        [SerializeField] public string languageType;
        [SerializeField] public PandaInu.DebugData debugData;

        #endregion // Public fields

        #region Public methods

        /// <summary>
        /// Defaults for a new game. SaveLoadManager creates one when no save is stored and after
        /// Delete.
        /// </summary>
        public SaveData()
        {
            version = "0.0.1";
            bgmVolume = 1.0f;
            seVolume = 1.0f;
            playTime = 0;
            startDateTime = 0;
            prevLoginDateTime = 0;
            totalLocalLoginCount = 0;
            continuityLocalLoginCount = 0;
            saveClothesData = new System.Collections.Generic.List<TelvaBex.PandaInu.SaveClothesData>();
            saveFriendData = new System.Collections.Generic.List<PandaInu.SaveFriendData>();
            storyData = new System.Collections.Generic.List<PandaInu.StoryData>();
            wordBallData = new System.Collections.Generic.List<PandaInu.SaveWordBallData>();
            friendPlacementData = new System.Collections.Generic.List<PandaInu.FriendPlacementData>();
            saveCharaAnimationData = new System.Collections.Generic.List<PandaInu.SaveAnimationData>();
            saveFriendAnimationData = new System.Collections.Generic.List<PandaInu.SaveAnimationData>();
            // The four nested data objects start null here, unlike the lists, which start empty.
            recordData = null;
            settingData = null;
            charaPlacementData = null;
            roomPlacementData = null;
            currentClothesArrayIndex = 0;
            currentHoldProduction = "0";
            WordBallDataNum = 0;
            // nextAdShowTime and tapWordBallRemainNum are the only fields with a default of -1;
            // all other numeric fields start at 0, except the two volumes at 1.0 and
            // adRewardBoostCount at 1.
            nextAdShowTime = -1;
            showedTutorialIndex = 0;
            enterBackgroundTime = 0;
            addOnStates = new System.Collections.Generic.List<PandaInu.GameDataStorage.AddOnState>();
            isDisableReviewDialog = false;
            roomTextureFilePath = string.Empty;
            isFirestBoostMode = false;
            tapWordBallRemainNum = -1;
            isActiveDreamAppear = false;
            isActiveDreamWaitTap = false;
            dreamAppearElapsedTime = 0;
            boostElapsedTime = 0;
            adBoostElapsedTime = 0;
            isActiveBoost = false;
            isActiveAdBoost = false;
            clothesTapLastTime = 0;
            tapWordBallCountForDream = 0;
            isActiveDreamTapAppear = false;
            dreamAppearTime = 0;
            dreamWaitTapStartTime = 0;
            tapWordBallRecoveryStartTime = 0;
            // Starts at 1, not 0.
            adRewardBoostCount = 1;
            languageType = string.Empty;
            debugData = null;
        }

        /// <summary>
        /// SaveLoadManager.Save calls this before serializing, so the JSON holds the current master
        /// volumes from the BGM and SE players and the state the game data writes in.
        /// </summary>
        public void ApplyData()
        {
            bgmVolume = BGMPlayer.Instance.MasterVolume;
            seVolume = SEPlayer.Instance.SEMasterVolume;

            // When the game-data singleton does not exist yet, only the volumes are refreshed and
            // every other field keeps its last value.
            if(!PandaInu.GameData.IsNullInstance){
                PandaInu.GameData.Instance.ApplySaveGameData();
            }
        }

        public override string ToString()
        {
            // Resolves to the static ToString(object) overload, because the instance override
            // takes no parameters.
            return ToString(this);
        }

        public string ToEncryptString(out string password)
        {
            // The instance conversions serialize to JSON first and then encrypt or encode that
            // string.
            return ToEncryptString(ToString(), out password);
        }

        public byte[] ToBytes()
        {
            return ToBytes(ToString());
        }

        public static string ToString(object obj)
        {
            // The second argument turns on pretty printing, so the stored JSON is indented.
            return JsonUtility.ToJson(obj, true);
        }

        public static SaveData FromString(string str)
        {
            // Fields are matched to JSON keys by name; this is also the path the decrypted and
            // byte forms end in.
            return JsonUtility.FromJson<SaveData>(str);
        }

        /// <summary>
        /// Returns the Base64 ciphertext; password receives the IV, which SaveToLocal stores with
        /// it and loading passes back to the decrypt call.
        /// </summary>
        public static string ToEncryptString(string str, out string password)
        {
            string base64 = "";
            Cryptography.EncryptAesBase64(str, out password, out base64);
            return base64;
        }

        public static SaveData FromEncryptString(string encryptStr, string password)
        {
            string data = "";
            // The decrypted JSON comes back through data and then goes through the same parsing as
            // a plain save.
            Cryptography.DecryptAesBase64(encryptStr, password, out data);
            return FromString(data);
        }

        public static byte[] ToBytes(string str)
        {
            // UTF-8 on both sides lets non-ASCII text, such as the Japanese strings used in the
            // game, survive the round trip through bytes.
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        public static SaveData FromBytes(byte[] bytes)
        {
            return FromString(System.Text.Encoding.UTF8.GetString(bytes));
        }
        #endregion // Public methods
    } // class SaveData
} // namespace TelvaBex
