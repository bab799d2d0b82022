using UnityEngine;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// Clothes, companions and stories: buying or making them (pay once, then wait on the wall
    /// clock), finishing the wait, levelling up with hearts, and the new-item flags.
    /// </summary>
    public partial class GameData
    {
        #region Field
        /// <summary>
        /// Wait in seconds while a debug flag asks for instant deliveries or companions.
        /// </summary>
        private static readonly double DebugWaitTime = 1.0;
        #endregion Field

        #region Method
        public void ClothesSelect(int index)
        {
            clothesDataArray[index].LastSelectTime = Utility.GetTime();
            currentClothesArrayIndex.Value = index;
        }

        public bool IsCanLevelUpClothes(int index)
        {
            ClothesData data = clothesDataArray[index];
            return CurrentHoldProduction >= data.LevelUpEffectedAmount && data.Level.Value < storage.clothesLevelMax;
        }

        /// <summary>
        /// Orders clothes not yet owned: pays the price now and starts the delivery wait; the
        /// LevelUpClothes that ends the delivery charges nothing.
        /// </summary>
        public void MakeClothes(int index)
        {
            ClothesData data = clothesDataArray[index];
            if (data.Have.Value || IsDeliveryClothes(index) || !IsCanLevelUpClothes(index)) { return; }

            CurrentHoldProduction -= data.LevelUpEffectedAmount;
            data.LevelUpStartTime = Utility.GetTime();
            data.LevelUpDeliveryTime = DebugDeliverClothesInstantly ? DebugWaitTime : storage.clothesDeliveryWait;
        }

        /// <summary>
        /// A delivery is pending while its start time is set; both times are zero otherwise.
        /// </summary>
        public bool IsDeliveryClothes(int index)
        {
            return clothesDataArray[index].LevelUpStartTime > 0;
        }

        public bool IsDeliveryFinish(int index)
        {
            ClothesData data = clothesDataArray[index];
            return data.LevelUpStartTime > 0 && Utility.GetTime() >= data.LevelUpStartTime + data.LevelUpDeliveryTime;
        }

        public void DeliveryTimeSkip(int index)
        {
            ClothesData data = clothesDataArray[index];
            if (data.LevelUpStartTime > 0)
            {
                data.LevelUpStartTime = Utility.GetTime() - data.LevelUpDeliveryTime;
            }
        }

        public double GetDeliveryWaitTime(int index)
        {
            ClothesData data = clothesDataArray[index];
            if (data.LevelUpStartTime <= 0) { return 0; }

            return System.Math.Max(0, data.LevelUpStartTime + data.LevelUpDeliveryTime - Utility.GetTime());
        }

        /// <summary>
        /// Ends a pending delivery for free, or else pays a level-up from the held hearts; then
        /// raises the level by one up to clothesLevelMax. Level 0 to 1 makes the clothes owned.
        /// </summary>
        public void LevelUpClothes(int index)
        {
            ClothesData data = clothesDataArray[index];
            int level = data.Level.Value;
            if (IsDeliveryClothes(index))
            {
                data.LevelUpStartTime = 0;
                data.LevelUpDeliveryTime = 0;
            }
            else
            {
                if (!IsCanLevelUpClothes(index)) { return; }
                CurrentHoldProduction -= data.LevelUpEffectedAmount;
            }
            if (level >= storage.clothesLevelMax) { return; }

            SetClothesLevel(index, level + 1);
            if (level == 0)
            {
                AnalyticsTracker.SendOpenClothes(index + 1);
                RecordOpenTime(debugData.OpenTimeClothes, index);
            }
            CheckAdBoostLevel(level + 1, storage.clothesADBoostCheckLevel);
        }

        /// <summary>
        /// Sets the level of clothes, owned from level 1, and recomputes their production and
        /// price from the tables.
        /// </summary>
        public void SetClothesLevel(int index, int level)
        {
            ClothesData data = clothesDataArray[index];
            level = Mathf.Clamp(level, 0, storage.clothesLevelMax);
            UpdateClothesValues(index, level);
            data.Have.Value = level > 0;
            data.Level.Value = level;
        }

        public bool IsCanLevelUpFriend(int index)
        {
            FriendData data = friendDataArray[index];
            return CurrentHoldProduction >= data.LevelUpEffectedAmount && data.Level.Value < storage.friendLevelMax;
        }

        /// <summary>
        /// A companion is being made while its start time is set; both times are zero otherwise.
        /// </summary>
        public bool IsMakeFriend(int index)
        {
            return friendDataArray[index].LevelUpStartTime > 0;
        }

        public double GetMakeWaitTime(int index)
        {
            FriendData data = friendDataArray[index];
            if (data.LevelUpStartTime <= 0) { return 0; }

            return System.Math.Max(0, data.LevelUpStartTime + data.LevelUpCreateTime - Utility.GetTime());
        }

        /// <summary>
        /// Makes a companion not yet owned: pays the price now and starts the making wait; the
        /// LevelUpFriend that ends the wait charges nothing.
        /// </summary>
        public void MakeFriend(int index)
        {
            FriendData data = friendDataArray[index];
            if (data.Have.Value || IsMakeFriend(index) || !IsCanLevelUpFriend(index)) { return; }

            CurrentHoldProduction -= data.LevelUpEffectedAmount;
            data.LevelUpStartTime = Utility.GetTime();
            data.LevelUpCreateTime = DebugInstantlyFriendMake ? DebugWaitTime : storage.friendLevelUpWait;
        }

        public bool IsMakeFinish(int index)
        {
            FriendData data = friendDataArray[index];
            return data.LevelUpStartTime > 0 && Utility.GetTime() >= data.LevelUpStartTime + data.LevelUpCreateTime;
        }

        public void FriendMakeTimeSkip(int index)
        {
            FriendData data = friendDataArray[index];
            if (data.LevelUpStartTime > 0)
            {
                data.LevelUpStartTime = Utility.GetTime() - data.LevelUpCreateTime;
            }
        }

        /// <summary>
        /// The companion counterpart of LevelUpClothes; level 0 to 1 makes the companion owned,
        /// which brings it into the room and unlocks its story.
        /// </summary>
        public void LevelUpFriend(int index)
        {
            FriendData data = friendDataArray[index];
            int level = data.Level.Value;
            if (IsMakeFriend(index))
            {
                data.LevelUpStartTime = 0;
                data.LevelUpCreateTime = 0;
            }
            else
            {
                if (!IsCanLevelUpFriend(index)) { return; }
                CurrentHoldProduction -= data.LevelUpEffectedAmount;
            }
            if (level >= storage.friendLevelMax) { return; }

            SetFriendLevel(index, level + 1);
            if (level == 0)
            {
                AnalyticsTracker.SendOpenFriend(index + 1);
                RecordOpenTime(debugData.OpenTimeFriend, index);
            }
            CheckAdBoostLevel(level + 1, storage.friendADBoostCheckLevel);
        }

        /// <summary>
        /// New marks an item that is next in line, not owned, not on its way, and affordable.
        /// Runs every frame; a ReactiveProperty only emits when the flag changes.
        /// </summary>
        public void CheckNewIcon()
        {
            for (int i = 0; i < clothesDataArray.Length; i++)
            {
                ClothesData data = clothesDataArray[i];
                data.IsNew.Value = !data.Have.Value && (i == 0 || clothesDataArray[i - 1].Have.Value)
                    && !IsDeliveryClothes(i) && IsCanLevelUpClothes(i);
            }
            for (int i = 0; i < friendDataArray.Length; i++)
            {
                FriendData data = friendDataArray[i];
                data.IsNew.Value = !data.Have.Value && (i == 0 || friendDataArray[i - 1].Have.Value)
                    && !IsMakeFriend(i) && IsCanLevelUpFriend(i);
            }
        }

        public bool IsExistNewClothes()
        {
            foreach (ClothesData data in clothesDataArray)
            {
                if (data.IsNew.Value) { return true; }
            }

            return false;
        }

        public bool IsExistNewFriend()
        {
            foreach (FriendData data in friendDataArray)
            {
                if (data.IsNew.Value) { return true; }
            }

            return false;
        }

        public void OpenStory(int index)
        {
            storyDataArray[index].Have = true;
        }
        #endregion Method

        #region PrivateMethod
        private void SetFriendLevel(int index, int level)
        {
            FriendData data = friendDataArray[index];
            level = Mathf.Clamp(level, 0, storage.friendLevelMax);
            UpdateFriendValues(index, level);
            data.Have.Value = level > 0;
            data.Level.Value = level;
        }

        /// <summary>
        /// Companions load first, since their effect rates lower the prices of everything.
        /// A new game owns the first clothes at level 1.
        /// </summary>
        private void LoadItemData(SaveData saveData)
        {
            if (clothesDataArray == null)
            {
                clothesDataArray = new ClothesData[storage.clothesValidMax];
                for (int i = 0; i < clothesDataArray.Length; i++) { clothesDataArray[i] = new ClothesData(); }
                friendDataArray = new FriendData[storage.friendValidMax];
                for (int i = 0; i < friendDataArray.Length; i++) { friendDataArray[i] = new FriendData(); }
                storyDataArray = new StoryData[storage.storyValidMax];
                for (int i = 0; i < storyDataArray.Length; i++) { storyDataArray[i] = new StoryData(); }
            }

            for (int i = 0; i < friendDataArray.Length; i++)
            {
                SaveFriendData saved = GetAt(saveData.saveFriendData, i, null);
                FriendData data = friendDataArray[i];
                data.FriendEffect = i < storage.friendEffectTable.Length ? storage.friendEffectTable[i] : FriendData.Effect.None;
                data.LevelUpStartTime = saved != null ? Utility.TimeConsistency(saved.LevelUpStartTime) : 0;
                data.LevelUpCreateTime = saved != null ? saved.LevelUpCreateTime : 0;
                SetFriendLevel(i, saved != null ? saved.Level : 0);
            }

            for (int i = 0; i < clothesDataArray.Length; i++)
            {
                SaveClothesData saved = GetAt(saveData.saveClothesData, i, null);
                ClothesData data = clothesDataArray[i];
                data.LastSelectTime = saved != null ? saved.LastSelectTime : 0;
                data.LevelUpStartTime = saved != null ? Utility.TimeConsistency(saved.LevelUpStartTime) : 0;
                data.LevelUpDeliveryTime = saved != null ? saved.LevelUpDeliveryTime : 0;
                SetClothesLevel(i, saved != null ? saved.Level : (i == 0 ? 1 : 0));
            }

            for (int i = 0; i < storyDataArray.Length; i++)
            {
                StoryData saved = GetAt(saveData.storyData, i, null);
                storyDataArray[i].Have = saved != null && saved.Have;
            }
        }

        /// <summary>
        /// Stamps the first ownership for the debug play-time list, which has fewer slots than
        /// items.
        /// </summary>
        private static void RecordOpenTime(double[] openTimes, int index)
        {
            if (index < openTimes.Length)
            {
                openTimes[index] = Utility.GetTime();
            }
        }
        #endregion PrivateMethod
    }
}
