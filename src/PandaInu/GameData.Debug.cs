using UniRx;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// State and cheats for the debug panel, which exists only in debug builds.
    /// </summary>
    public partial class GameData
    {
        #region Property
        /// <summary>
        /// ElapsedTime is the first start's timestamp; OpenTime* hold first-ownership times.
        /// </summary>
        public DebugData GetDebugOnlyData { get { return debugData; } }
        public ReactiveProperty<bool> IsShowWordBallAmount { get { return isShowWordBallAmount; } }
        public ReactiveProperty<bool> IsShowArea { get { return isShowArea; } }
        /// <summary>
        /// Deliveries ordered while set take DebugWaitTime.
        /// </summary>
        public bool DebugDeliverClothesInstantly { get; set; }
        /// <summary>
        /// Companions made while set take DebugWaitTime.
        /// </summary>
        public bool DebugInstantlyFriendMake { get; set; }
        #endregion Property

        #region Method
        /// <summary>
        /// Back to a new game in place, keeping the data objects; add-ons stay, since they were
        /// bought.
        /// </summary>
        public void DebugGameDataReset()
        {
            var newSaveData = new SaveData();
            newSaveData.addOnStates.AddRange(addOnStates);
            LoadGameData(newSaveData);
            RoomSprite = null;
            RoomTexture = null;
            foreach (FriendData data in friendDataArray)
            {
                data.IsShowedNewDialog = false;
            }

            SingletonMonoBehaviour<GameRulesData>.Instance.GameRulesDataLoad(newSaveData);
        }

        /// <summary>
        /// Mode 1 (shared data): every companion and clothes at its maximum level, hearts at the
        /// cap. Mode 2 (local data): the records and hearts at their caps.
        /// </summary>
        public void SetMaxData(int mode)
        {
            if (mode == 1)
            {
                for (int i = 0; i < friendDataArray.Length; i++)
                {
                    SetFriendLevel(i, storage.friendLevelMax);
                }
                for (int i = 0; i < clothesDataArray.Length; i++)
                {
                    SetClothesLevel(i, storage.clothesLevelMax);
                }
            }
            else
            {
                recordData.TapCount = TapCountMax;
                recordData.TapProduction = ProductionCountMax;
                recordData.TotalProduction = ProductionCountMax;
                recordData.BestHoldProduction = ProductionCountMax;
            }
            CurrentHoldProduction = ProductionCountMax;
        }

        /// <summary>
        /// Owns clothes at once, without paying or waiting.
        /// </summary>
        public void DebugOpenClothes(int index)
        {
            ClothesData data = clothesDataArray[index];
            if (data.Have.Value) { return; }

            data.LevelUpStartTime = 0;
            data.LevelUpDeliveryTime = 0;
            SetClothesLevel(index, 1);
        }
        #endregion Method
    }
}
