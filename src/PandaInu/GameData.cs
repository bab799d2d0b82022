/*
 * Keeps the game's runtime model in one singleton, turning the scene's SaveData into live objects
 * in Awake and back into SaveData whenever ApplySaveGameData runs. Loading goes through
 * LoadGameData: it fills the scalars, records and add-on states first, then items, word balls,
 * placements and animations, and finally clamps the clothes index. Clear reuses the same path.
 * BigInteger values travel through the save as invariant-culture strings. Placement objects are
 * copied through JsonUtility when they come in, so callers never share an instance with the stored
 * state. Live word balls are tracked per scene and copied into a fixed-size buffer only when a
 * save is written.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using BigInteger = System.Numerics.BigInteger;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// The game's model: holds the tuning asset and the runtime state (clothes, companions,
    /// stories, records, settings, placements, add-ons and counters), loads it in Awake from the
    /// SaveData of the scene's SaveLoadManager and writes it back in ApplySaveGameData. The
    /// SaveLoadManager must have run its Awake first, and Storage must be set by the scene.
    /// </summary>
    public partial class GameData : SingletonMonoBehaviour<GameData>
    {
        #region SerializeField
        /// <summary>
        /// Tuning asset that LoadGameData reads sizes and defaults from (wordBallDataMax,
        /// installationFriendPlaceNum, default positions and rooms), so it must be assigned before
        /// Awake runs.
        /// </summary>
        [SerializeField]
        private GameDataStorage storage;
        #endregion SerializeField

        #region Field
        /// <summary>
        /// Filled lazily by GetSaveLoadManager on first use and reused afterwards.
        /// </summary>
        private SaveLoadManager saveLoadManager;

        /// <summary>
        /// Created once; loading and the debug resets only change their values, since rows and
        /// animations subscribe to these objects.
        /// </summary>
        private ClothesData[] clothesDataArray;
        private FriendData[] friendDataArray;
        private StoryData[] storyDataArray;
        /// <summary>
        /// Index into clothesDataArray; LoadGameData only ever sets it to an in-range value,
        /// falling back to 0.
        /// </summary>
        private ReactiveProperty<int> currentClothesArrayIndex = new ReactiveProperty<int>();
        private ReactiveProperty<bool> isMenuDataMode = new ReactiveProperty<bool>();
        private ReactiveProperty<bool> isShowWordBallAmount = new ReactiveProperty<bool>();
        private ReactiveProperty<bool> isShowArea = new ReactiveProperty<bool>();

        /// <summary>
        /// Live WordBall components of the loaded scenes; OnSceneUnloaded prunes them and
        /// CaptureWordBalls reads them when saving.
        /// </summary>
        private List<WordBall> wordBalls = new List<WordBall>();
        /// <summary>
        /// Fixed-capacity buffer that LoadWordBallData sizes to storage.wordBallDataMax with an
        /// object in every slot; only the first wordBallDataNum entries are meaningful, and
        /// CaptureWordBalls reuses the slots in place.
        /// </summary>
        private WordBallData[] wordBallDataArray = new WordBallData[0];
        /// <summary>
        /// Number of valid entries at the front of wordBallDataArray; after loading or capturing it
        /// always lies between 0 and the buffer length.
        /// </summary>
        private int wordBallDataNum;

        /// <summary>
        /// Never null, even before Awake: the music and sound players read it from their own Awake.
        /// </summary>
        private SettingData settingData = new SettingData();
        /// <summary>
        /// Replaced on every load by ToRecordData, so holders of an older reference keep the
        /// previous object.
        /// </summary>
        private RecordData recordData = new RecordData();
        private DebugData debugData = new DebugData();
        private CharaPlacementData charaPlacementData = new CharaPlacementData();
        /// <summary>
        /// Resized on load to storage.installationFriendPlaceNum, one slot per friend place.
        /// </summary>
        private FriendPlacementData[] friendPlacementDataArray = new FriendPlacementData[0];
        private RoomPlacementData roomPlacementData = new RoomPlacementData();
        private CharaAnimationData[] charaAnimationDataArray = new CharaAnimationData[0];
        private CharaAnimationData[] friendAnimationDataArray = new CharaAnimationData[0];
        /// <summary>
        /// One entry per GameDataStorage.AddOn value, indexed by the enum's int value; LoadGameData
        /// overwrites every slot.
        /// </summary>
        private GameDataStorage.AddOnState[] addOnStates = new GameDataStorage.AddOnState[(int)GameDataStorage.AddOn.Num];
        #endregion Field

        #region Property
        public GameDataStorage Storage { get { return storage; } }

        /// <summary>
        /// Seconds (Utility.GetTime) when the app last went to the background; the resume
        /// catch-up credits hearts for the time since then.
        /// </summary>
        public double EnterBackgroundTime { get; set; }

        /// <summary>
        /// Saved as an invariant-culture decimal string and read back with ParseBigInteger, so a
        /// missing or empty value loads as zero.
        /// </summary>
        public BigInteger CurrentHoldProduction { get; set; }
        public List<WordBall> WordBalls { get { return wordBalls; } }
        public int WordBallDataNum { get { return wordBallDataNum; } }
        public WordBallData[] WordBallDataArray { get { return wordBallDataArray; } }

        public ClothesData[] ClothesDataArray { get { return clothesDataArray; } }
        public ReactiveProperty<int> CurrentClothesArrayIndex { get { return currentClothesArrayIndex; } }
        public ReactiveProperty<bool> IsMenuDataMode { get { return isMenuDataMode; } }
        public FriendData[] FriendDataArray { get { return friendDataArray; } }
        public StoryData[] StoryDataArray { get { return storyDataArray; } }

        public CharaPlacementData CharaPlacementDataArray { get { return charaPlacementData; } }
        public FriendPlacementData[] FriendPlacementDataArray { get { return friendPlacementDataArray; } }
        public RoomPlacementData RoomPlacementData { get { return roomPlacementData; } }
        /// <summary>
        /// Set only by LoadRoomTexture in this class; stays null when no photo is loaded or the
        /// request fails.
        /// </summary>
        public Sprite RoomSprite { get; set; }
        public Texture2D RoomTexture { get; set; }
        /// <summary>
        /// A file URI of the picked photo, used while RoomPlacementData's number is negative.
        /// </summary>
        public string RoomTextureFilePath { get; set; }
        public bool IsLoadRoomTexture { get; set; }
        public CharaAnimationData[] CharaAnimationDataArray { get { return charaAnimationDataArray; } }
        public CharaAnimationData[] FriendAnimationDataArray { get { return friendAnimationDataArray; } }

        /// <summary>
        /// Round-trips through the save, while SessionTapCount and WordBallEmptyCount are never
        /// saved and are zeroed by Clear.
        /// </summary>
        public int ShowedTutorialIndex { get; set; }
        public int SessionTapCount { get; set; }
        public int WordBallEmptyCount { get; set; }
        public bool IsDisableReviewDialog { get; set; }
        public RecordData RecordData { get { return recordData; } }
        public SettingData SettingData { get { return settingData; } }
        #endregion Property

        #region Method
        /// <summary>
        /// Needs a SaveLoadManager in the loaded scenes: while none is found the cache stays null
        /// and every call searches again.
        /// </summary>
        public SaveLoadManager GetSaveLoadManager()
        {
            if (saveLoadManager == null)
            {
                saveLoadManager = (SaveLoadManager)FindObjectOfType(typeof(SaveLoadManager));
            }

            return saveLoadManager;
        }

        public SaveData GetSaveData()
        {
            // Returns the manager's live SaveData object, so ApplySaveGameData writes straight
            // into what gets saved.
            return GetSaveLoadManager().GetSaveData;
        }

        /// <summary>
        /// Writes the runtime state into the live SaveData; SaveData.ApplyData calls this right
        /// before the save is written, on every pause as well, so it needs no Home scene.
        /// </summary>
        public void ApplySaveGameData()
        {
            SaveData saveData = GetSaveData();

            // Invariant culture keeps the text parseable on any device locale; a hold of 12345 is
            // stored as "12345".
            saveData.currentHoldProduction = CurrentHoldProduction.ToString(CultureInfo.InvariantCulture);
            saveData.enterBackgroundTime = EnterBackgroundTime;
            saveData.nextAdShowTime = nextAdShowTime;
            saveData.showedTutorialIndex = ShowedTutorialIndex;
            saveData.isDisableReviewDialog = IsDisableReviewDialog;
            saveData.isFirestBoostMode = IsFirstBoostMode;
            saveData.roomTextureFilePath = RoomTextureFilePath;
            saveData.currentClothesArrayIndex = currentClothesArrayIndex.Value;
            // These four objects are assigned by reference, so the SaveData and the model share
            // them until LoadGameData or a Save…PlacementData call replaces the model's reference.
            saveData.settingData = settingData;
            saveData.debugData = debugData;
            saveData.charaPlacementData = charaPlacementData;
            saveData.roomPlacementData = roomPlacementData;
            // The lists are new, but their elements are the same objects the arrays hold.
            saveData.friendPlacementData = new List<FriendPlacementData>(friendPlacementDataArray);
            saveData.addOnStates = new List<GameDataStorage.AddOnState>(addOnStates);
            saveData.storyData = new List<StoryData>(storyDataArray);
            saveData.recordData = ToSaveRecordData(recordData);
            saveData.saveCharaAnimationData = ToSaveAnimationData(charaAnimationDataArray);
            saveData.saveFriendAnimationData = ToSaveAnimationData(friendAnimationDataArray);

            // One entry per clothes in array order; reactive values are unwrapped into plain
            // fields.
            saveData.saveClothesData = new List<SaveClothesData>();
            foreach (ClothesData data in clothesDataArray)
            {
                saveData.saveClothesData.Add(new SaveClothesData
                {
                    Have = data.Have.Value,
                    Level = data.Level.Value,
                    LastSelectTime = data.LastSelectTime,
                    LevelUpStartTime = data.LevelUpStartTime,
                    LevelUpDeliveryTime = data.LevelUpDeliveryTime,
                });
            }

            saveData.saveFriendData = new List<SaveFriendData>();
            foreach (FriendData data in friendDataArray)
            {
                saveData.saveFriendData.Add(new SaveFriendData
                {
                    Have = data.Have.Value,
                    Level = data.Level.Value,
                    LevelUpStartTime = data.LevelUpStartTime,
                    LevelUpCreateTime = data.LevelUpCreateTime,
                });
            }

            // Without live balls (no Home scene, or Home not yet filled) the loaded balls are kept.
            if (wordBalls.Count > 0)
            {
                // Rewrites wordBallDataNum and the front of the buffer from the balls still in the
                // room.
                CaptureWordBalls();
            }
            // Only the first wordBallDataNum slots are written; with a capacity of 20 and 3
            // captured balls, the save gets 3 entries and the 17 other slots are dropped.
            saveData.WordBallDataNum = wordBallDataNum;
            saveData.wordBallData = new List<SaveWordBallData>();
            for (int i = 0; i < wordBallDataNum; i++)
            {
                WordBallData data = wordBallDataArray[i];
                saveData.wordBallData.Add(new SaveWordBallData
                {
                    ProductionType = data.ProductionType,
                    Production = data.Production.ToString(CultureInfo.InvariantCulture),
                    TextureIndex = data.TextureIndex,
                });
            }

            // Rules and language write their own parts into the same SaveData after GameData's
            // fields are set.
            SingletonMonoBehaviour<GameRulesData>.Instance.GameRulesDataSave(saveData);
            SingletonMonoBehaviour<LocalizeRepository>.Instance.LocalizeRepositorySave(saveData);
        }

        /// <summary>
        /// Drops the session state and re-reads GameData's own state from the save, as the scene
        /// change after a language switch needs. The live language and rules are left as they are.
        /// </summary>
        public void Clear()
        {
            // Emptying the pool means a later ApplySaveGameData keeps the buffer LoadGameData
            // refills here instead of capturing balls from the old scene.
            wordBalls.Clear();
            SessionTapCount = 0;
            WordBallEmptyCount = 0;
            ClearBoostInducement();
            // Reads whatever the live SaveData holds, which is the state ApplySaveGameData last
            // wrote.
            LoadGameData(GetSaveData());
        }

        /// <summary>
        /// A copy is stored, so the caller can keep editing its object without changing the model.
        /// </summary>
        public void SaveCharaPlacementData(CharaPlacementData data)
        {
            charaPlacementData = Copy(data);
        }

        public void SaveFriendPlacementData(FriendPlacementData[] dataArray)
        {
            // The new array's length follows the argument, not installationFriendPlaceNum.
            var copies = new FriendPlacementData[dataArray.Length];
            for (int i = 0; i < dataArray.Length; i++)
            {
                copies[i] = Copy(dataArray[i]);
            }
            friendPlacementDataArray = copies;
        }

        public void SaveRoomPlacementData(RoomPlacementData data)
        {
            roomPlacementData = Copy(data);
        }
        #endregion Method

        #region PrivateMethod
        /// <summary>
        /// Loads after base.Awake has settled the singleton, so the rules data, the companions and
        /// the rooms find everything ready before their Start.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // A duplicate instance stops here, before it subscribes, loads or touches the players.
            if (instance != this) { return; }

            // Paired with the removal in OnDestroy; on a duplicate that removal finds no handler
            // and does nothing.
            SceneManager.sceneUnloaded += OnSceneUnloaded;

            SaveData saveData = GetSaveData();
            // Must come before the photo check, which reads RoomTextureFilePath and
            // roomPlacementData set by this load.
            LoadGameData(saveData);

            // A photo background is rebuilt from its file, as the layout editor built it.
            if (roomPlacementData.RoomPlacementNumber < 0 && !string.IsNullOrEmpty(RoomTextureFilePath))
            {
                // Runs as a coroutine, so RoomSprite is set some frames later and readers in their
                // Start may still see null.
                StartCoroutine(LoadRoomTexture(RoomTextureFilePath));
            }

            // Rules, language and both volumes are read from the same SaveData that GameData just
            // loaded.
            SingletonMonoBehaviour<GameRulesData>.Instance.GameRulesDataLoad(saveData);
            SingletonMonoBehaviour<LocalizeRepository>.Instance.LocalizeRepositoryLoad(saveData);
            SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume = saveData.bgmVolume;
            SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume = saveData.seVolume;

            // The login counters are updated from the current local time before they are sent.
            LoginChecker.UpdateLoginData(saveData, System.DateTime.Now);
            AnalyticsTracker.SendTotalLoginCount(saveData.totalLocalLoginCount);
            AnalyticsTracker.SendContinuityLoginCount(saveData.continuityLocalLoginCount);
            AnalyticsTracker.SendLoginCount();
        }

        private void OnDestroy()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        /// <summary>
        /// The balls belong to the Home scene: they leave the pool with it.
        /// </summary>
        private void OnSceneUnloaded(Scene scene)
        {
            // The null check comes first because Unity reports destroyed components as null, and
            // reading gameObject on them would fail; balls are matched to the unloaded scene by
            // name.
            wordBalls.RemoveAll(wordBall => wordBall == null || wordBall.gameObject.scene.name == scene.name);
        }

        /// <summary>
        /// Sets the whole model from a SaveData; a new SaveData (empty lists, nulls) gives a new
        /// game with the defaults of Storage.
        /// </summary>
        private void LoadGameData(SaveData saveData)
        {
            // A single timestamp, so every default below is measured from the same instant.
            double now = Utility.GetTime();

            CurrentHoldProduction = ParseBigInteger(saveData.currentHoldProduction);
            // 0 marks a save that was never backgrounded; using now means the first start credits
            // no catch-up time.
            EnterBackgroundTime = saveData.enterBackgroundTime == 0 ? now : saveData.enterBackgroundTime;
            // A new save holds -1: the first ad boost is offered adRewardBoostFirstTime from now.
            nextAdShowTime = saveData.nextAdShowTime < 0 ? now + storage.adRewardBoostFirstTime : saveData.nextAdShowTime;
            ShowedTutorialIndex = saveData.showedTutorialIndex;
            IsDisableReviewDialog = saveData.isDisableReviewDialog;
            IsFirstBoostMode = saveData.isFirestBoostMode;
            // Null becomes an empty string, so Awake's IsNullOrEmpty check and the next save see
            // only one form.
            RoomTextureFilePath = saveData.roomTextureFilePath ?? string.Empty;
            settingData = saveData.settingData ?? new SettingData();
            debugData = saveData.debugData ?? new DebugData { ElapsedTime = now };
            recordData = ToRecordData(saveData.recordData);

            for (int i = 0; i < addOnStates.Length; i++)
            {
                // A null or shorter list gives NotPurchased for the missing slots, and saved
                // entries beyond AddOn.Num are ignored.
                addOnStates[i] = GetAt(saveData.addOnStates, i, GameDataStorage.AddOnState.NotPurchased);
            }

            // The add-on states are filled above first because LoadAnimationData unlocks packs
            // from them.
            LoadItemData(saveData);
            LoadWordBallData(saveData);
            LoadPlacementData(saveData);
            LoadAnimationData(saveData);

            int clothesIndex = saveData.currentClothesArrayIndex;
            // A saved 7 with 5 clothes, or a saved -1, becomes 0; UniRx's ReactiveProperty
            // notifies subscribers only when the value actually changes.
            currentClothesArrayIndex.Value = clothesIndex >= 0 && clothesIndex < clothesDataArray.Length ? clothesIndex : 0;
            CheckNewIcon();
        }

        private void LoadWordBallData(SaveData saveData)
        {
            // Each load allocates a fresh buffer with an object in every slot, so CaptureWordBalls
            // can write any slot without allocating.
            wordBallDataArray = new WordBallData[storage.wordBallDataMax];
            int savedCount = saveData.wordBallData == null ? 0 : saveData.wordBallData.Count;
            // Capped by the saved count and the capacity; a saved 12 with 10 list entries and
            // capacity 8 gives Clamp(12, 0, 8) = 8, and a negative count gives 0.
            wordBallDataNum = Mathf.Clamp(saveData.WordBallDataNum, 0, Mathf.Min(savedCount, wordBallDataArray.Length));
            for (int i = 0; i < wordBallDataArray.Length; i++)
            {
                wordBallDataArray[i] = new WordBallData();
                if (i < wordBallDataNum)
                {
                    SaveWordBallData saved = saveData.wordBallData[i];
                    wordBallDataArray[i].ProductionType = saved.ProductionType;
                    wordBallDataArray[i].Production = ParseBigInteger(saved.Production);
                    wordBallDataArray[i].TextureIndex = saved.TextureIndex;
                }
            }
        }

        /// <summary>
        /// Keeps the balls still lying in the room (None or CanGather) for the next start.
        /// </summary>
        private void CaptureWordBalls()
        {
            wordBallDataNum = 0;
            foreach (WordBall wordBall in wordBalls)
            {
                // Destroyed balls are skipped, and once the buffer is full the remaining balls are
                // left out instead of overflowing it.
                if (wordBall == null || wordBallDataNum >= wordBallDataArray.Length) { continue; }
                if (wordBall.WordBallStatus != WordBall.Status.None && wordBall.WordBallStatus != WordBall.Status.CanGather) { continue; }

                // The slot is overwritten in place; slots at or past the new count keep old values
                // but are never saved.
                WordBallData data = wordBallDataArray[wordBallDataNum++];
                // The enum is stored as its int value, the form SaveWordBallData holds.
                data.ProductionType = (int)wordBall.ProductionType;
                data.Production = wordBall.Production;
                data.TextureIndex = wordBall.TextureIndex;
            }
        }

        private void LoadPlacementData(SaveData saveData)
        {
            // The saved object is copied, so the model does not share it with the SaveData it came
            // from.
            if (saveData.charaPlacementData != null)
            {
                charaPlacementData = Copy(saveData.charaPlacementData);
            }
            else
            {
                charaPlacementData = new CharaPlacementData
                {
                    Position = storage.charaDefaultPosition,
                    EulerAngle = storage.charaDefaultEulerAngle,
                    Scale = storage.charaDefaultScale,
                    IsChara02Enabled = storage.defaultChara02Enabled,
                };
            }

            // The length comes from storage, not from the save: extra saved entries are dropped
            // and missing ones get defaults. The friend default arrays are indexed by i, so each
            // needs at least installationFriendPlaceNum entries.
            friendPlacementDataArray = new FriendPlacementData[storage.installationFriendPlaceNum];
            for (int i = 0; i < friendPlacementDataArray.Length; i++)
            {
                FriendPlacementData saved = GetAt(saveData.friendPlacementData, i, null);
                friendPlacementDataArray[i] = saved != null ? Copy(saved) : new FriendPlacementData
                {
                    FriendNumber = storage.defaultFriendNumber,
                    IsUse = false,
                    Position = storage.friendDefaultPosition[i],
                    EulerAngle = storage.friendDefaultEulerAngles[i],
                    Scale = storage.frinedDefaultScale[i],
                };
            }

            if (saveData.roomPlacementData != null)
            {
                roomPlacementData = Copy(saveData.roomPlacementData);
            }
            else
            {
                roomPlacementData = new RoomPlacementData
                {
                    RoomPlacementNumber = storage.defaultRoomNumber,
                    Position = storage.roomDefaultPosition,
                    EulerAngle = storage.roomDefaultEulerAngle,
                    Scale = storage.roomDefaultScale,
                };
            }
        }

        /// <summary>
        /// Builds the unlock table of every idle animation from the prefab data, then applies the
        /// saved unlocks and the animation packs the add-on states own.
        /// </summary>
        private void LoadAnimationData(SaveData saveData)
        {
            // The prefab data decides which animations exist; saved entries can only add unlocks
            // to them.
            charaAnimationDataArray = ToCharaAnimationData(storage.animationPrefabData.charaData, saveData.saveCharaAnimationData);
            friendAnimationDataArray = ToCharaAnimationData(storage.animationPrefabData.friendData, saveData.saveFriendAnimationData);

            for (int i = 0; i < addOnStates.Length; i++)
            {
                // Any state other than NotPurchased counts as owned and unlocks its pack.
                if (addOnStates[i] != GameDataStorage.AddOnState.NotPurchased)
                {
                    UnlockAnimationPack((GameDataStorage.AddOn)i);
                }
            }
        }

        /// <summary>
        /// Builds one table per prefab entry, in the prefab array's order; saved entries are
        /// matched by prefab name alone, and names with no prefab are ignored.
        /// </summary>
        private static CharaAnimationData[] ToCharaAnimationData(CharaPrefabData[] prefabDataArray, List<SaveAnimationData> savedList)
        {
            var result = new CharaAnimationData[prefabDataArray.Length];
            for (int i = 0; i < prefabDataArray.Length; i++)
            {
                CharaIdlePrefabData[] idlePrefabData = prefabDataArray[i].charaIdlePrefabData;
                var animationData = new AnimationData[idlePrefabData.Length];
                for (int j = 0; j < idlePrefabData.Length; j++)
                {
                    CharaIdlePrefabData prefabData = idlePrefabData[j];
                    // The assigned prefab's name wins; the stored string is used only when no
                    // prefab asset is set.
                    string prefabName = prefabData.idlePrefabs != null ? prefabData.idlePrefabs.name : prefabData.prefabName;
                    // A prefab with unlock false and a saved { PrefabName same, Unlock true }
                    // comes out unlocked; a saved false cannot lock an animation the prefab
                    // unlocks.
                    bool savedUnlock = savedList != null && savedList.Exists(saved => saved.PrefabName == prefabName && saved.Unlock);
                    animationData[j] = new AnimationData
                    {
                        PrefabName = prefabName,
                        SwitchingRation = prefabData.switchingRatio,
                        Unlock = prefabData.unlock || savedUnlock,
                    };
                }
                result[i] = new CharaAnimationData { AnimationData = animationData };
            }

            return result;
        }

        /// <summary>
        /// Flattens every character's table into one list, so the character link is lost; loading
        /// matches by name across the whole list, so equal names share one unlock.
        /// </summary>
        private static List<SaveAnimationData> ToSaveAnimationData(CharaAnimationData[] dataArray)
        {
            var result = new List<SaveAnimationData>();
            foreach (CharaAnimationData data in dataArray)
            {
                foreach (AnimationData animationData in data.AnimationData)
                {
                    result.Add(new SaveAnimationData { PrefabName = animationData.PrefabName, Unlock = animationData.Unlock });
                }
            }

            return result;
        }

        private static RecordData ToRecordData(SaveRecordData saved)
        {
            // A new save has no record yet: the care starts today.
            if (saved == null)
            {
                // Ticks of the local clock at first load.
                return new RecordData { StartDate = System.DateTime.Now.Ticks };
            }

            // Any null or empty string inside the record parses as zero.
            return new RecordData
            {
                TapCount = ParseBigInteger(saved.TapCount),
                TapProduction = ParseBigInteger(saved.TapProduction),
                TotalProduction = ParseBigInteger(saved.TotalProduction),
                BestHoldProduction = ParseBigInteger(saved.BestHoldProduction),
                TapPointPerOne = ParseBigInteger(saved.TapPointPerOne),
                AutoPointPerOne = ParseBigInteger(saved.AutoPointPerOne),
                StartDate = saved.StartDate,
            };
        }

        private static SaveRecordData ToSaveRecordData(RecordData data)
        {
            // Mirror of ToRecordData: every BigInteger is written as an invariant-culture string,
            // and StartDate is kept as ticks.
            return new SaveRecordData
            {
                TapCount = data.TapCount.ToString(CultureInfo.InvariantCulture),
                TapProduction = data.TapProduction.ToString(CultureInfo.InvariantCulture),
                TotalProduction = data.TotalProduction.ToString(CultureInfo.InvariantCulture),
                BestHoldProduction = data.BestHoldProduction.ToString(CultureInfo.InvariantCulture),
                TapPointPerOne = data.TapPointPerOne.ToString(CultureInfo.InvariantCulture),
                AutoPointPerOne = data.AutoPointPerOne.ToString(CultureInfo.InvariantCulture),
                StartDate = data.StartDate,
            };
        }

        /// <summary>
        /// Reads the photo file as RoomRearrangingControl.LoadRoomTexture does; on failure the
        /// sprite stays null and RoomControl falls back to the first preset room.
        /// </summary>
        private IEnumerator LoadRoomTexture(string filePath)
        {
            // The using block disposes the request when the coroutine ends, including through
            // yield break.
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(filePath))
            {
                yield return www.SendWebRequest();

                // On failure it returns early, leaving RoomTexture and RoomSprite as they were.
                if (www.isHttpError || www.isNetworkError)
                {
                    Debug.LogError($"isHttpError = {www.isHttpError} : isNetworkError = {www.isNetworkError}");
                    yield break;
                }

                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                RoomTexture = texture;
                // The sprite covers the whole texture and takes its pivot from storage.
                RoomSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), storage.roomTexturePivot);
            }
        }

        private static BigInteger ParseBigInteger(string text)
        {
            // Null or empty text reads as zero; any other text must be a plain integer, or
            // BigInteger.Parse throws a FormatException.
            return string.IsNullOrEmpty(text) ? BigInteger.Zero : BigInteger.Parse(text, CultureInfo.InvariantCulture);
        }

        private static T GetAt<T>(List<T> list, int index, T fallback)
        {
            // Callers pass indexes counting up from 0, so only the upper bound is checked; a null
            // or short list gives the fallback.
            return list != null && index < list.Count ? list[index] : fallback;
        }

        /// <summary>
        /// A field-by-field copy through the serializer, so edits on either side stay apart.
        /// </summary>
        private static T Copy<T>(T source)
        {
            // JsonUtility copies only the fields it serializes (public or SerializeField), and the
            // result is a new instance.
            return JsonUtility.FromJson<T>(JsonUtility.ToJson(source, false));
        }
        #endregion PrivateMethod
    }
}
