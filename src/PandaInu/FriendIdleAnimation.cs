/*
 * Runs the idle animations of friend characters, which only appear when a friend placement names
 * them. The number of the placement holding a friend is passed as its position, so every variant
 * of that friend is built at that placement's spot. CreateFriendCharacter puts a new friend into
 * the first free placement. FriendCharacterRemake destroys every friend control and rebuilds
 * variant 0 for each placement in use. Switch timers here have no tap or special-animation filter,
 * so friends keep cycling through their variants.
 */
using UniRx;
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class FriendIdleAnimation : IdleAnimationBase
    {
        public override void Initialize(AnimationInitializeData initializeData, CharaPrefabData[] data)
        {
            base.Initialize(initializeData, data);

            // Only characters named by an in-use placement get a control and a timer; all other
            // slots keep null controls.
            for (int i = 0; i < charaData.Length; i++)
            {
                idleAnimationData[i] = new IdleAnimationData();
                idleAnimationData[i].animationControls = new AnimationControl[charaData[i].charaIdlePrefabData.Length];

                FriendPlacementData[] placements = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray;
                for (int j = 0; j < placements.Length; j++)
                {
                    if (placements[j].IsUse)
                    {
                        int friendNumber = placements[j].FriendNumber;

                        if (friendNumber == i)
                        {
                            GameObject prefab = charaData[friendNumber].LoadPrefab(0);

                            // The placement index j is passed as the position, so the friend
                            // appears at that placement.
                            idleAnimationData[friendNumber].animationControls[0] =
                                animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Friend, j);

                            idleAnimationData[friendNumber].animationControls[0].Show(AnimationManager.CharaAnimationSpeed);
                            SetNextAnimationTime(friendNumber);
                            // Stopping at the first match creates each character at most once,
                            // even if several placements name it.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// フレンドキャラが作成されていない時は作成
        /// </summary>
        public void CreateFriendCharacter(int createCharacterIndex)
        {
            //リストにだけ存在しているキャラや、存在しないキャラ
            if (createCharacterIndex >= charaData.Length)
            {
                // An index past the prefab data has no slot to fill.
                return;
            }

            if (!charaData[createCharacterIndex].IsExistPrefab())
            {
                return;
            }

            FriendPlacementData[] placements = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray;
            // Any placement that names this character, whether in use or not, counts as already
            // placed.
            for (int i = 0; i < placements.Length; i++)
            {
                if (createCharacterIndex == placements[i].FriendNumber)
                {
                    return;
                }
            }
            
            // The first free placement is used; when every placement is in use, nothing is
            // created.
            for (int i = 0; i < placements.Length; i++)
            {
                //置き場が空いていれば生成
                if (placements[i].IsUse == false)
                {
                    GameObject prefab = charaData[createCharacterIndex].LoadPrefab(0);

                    idleAnimationData[createCharacterIndex].animationControls[0] =
                        animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Friend, i);

                    idleAnimationData[createCharacterIndex].animationControls[0].Show(AnimationManager.CharaAnimationSpeed);
                    SetNextAnimationTime(createCharacterIndex);

                    // The placement is marked only after the character is shown, and later calls
                    // then treat it as placed.
                    placements[i].FriendNumber = createCharacterIndex;
                    placements[i].IsUse = true;
                    
                    return;
                }
            }
        }
        
        /// <summary>
        /// フレンドキャラをすべて外見から削除し、再度生成する
        /// (フレンドキャラの外見が変わる可能性がある場合に使用)
        /// </summary>
        public void FriendCharacterRemake()
        {
            //外見を消す
            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                // Every variant built so far is destroyed, not only the one currently shown.
                for (int j = 0; j < idleAnimationData[i].animationControls.Length; j++)
                {
                    AnimationControl animationControl = idleAnimationData[i].animationControls[j];
                    if (animationControl == null)
                    {
                        continue;
                    }
                    
                    animationControl.Destroy();
                    idleAnimationData[i].animationControls[j] = null;
                    // The number returns to 0 because only variant 0 is rebuilt below.
                    idleAnimationData[i].AnimationNumber = 0;                    
                }
            }

            for (int i = 0; i < idleAnimationData.Length; i++)
            {
                // Timers are cleared after the controls are gone, so no pending switch runs
                // against a destroyed control.
                idleAnimationData[i].ChangeAnimationDisposable.Clear();
            }
            
            //外見を配置
            FriendPlacementData[] placements = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray;
            // Friends not named by an in-use placement stay empty after the rebuild.
            for (int i = 0; i < placements.Length; i++)
            {
                if (placements[i].IsUse)
                {
                    int friendNumber = placements[i].FriendNumber;
                    
                    //外見生成
                    GameObject prefab = charaData[friendNumber].LoadPrefab(0);

                    idleAnimationData[friendNumber].animationControls[0] =
                        animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Friend, i);

                    idleAnimationData[friendNumber].animationControls[0].Show(AnimationManager.CharaAnimationSpeed);
                    SetNextAnimationTime(friendNumber);
                }
            }
        }

        /// <summary>
        /// 次のアニメーションへの切り替え開始
        /// nextAnimationTimeにマイナスの値が入力されていた場合は
        /// ランダムなアニメーション再生時間を引く
        /// </summary>
        public override void SetNextAnimationTime(int charaIndex, float nextAnimationTime = -1f, int nextAnimationNumber = -1)
        {
            IdleAnimationData idle = idleAnimationData[charaIndex];

            //リストのクリア
            idle.ChangeAnimationDisposable.Clear();
            // Unlike the main characters, there is no tap or special-animation filter, so each
            // tick switches and reschedules.
            Observable
                .Timer(GetRandomTime(nextAnimationTime))
                .Subscribe(_ =>
                {
                    SetNextAnimation(idle, charaIndex, nextAnimationNumber);
                    SetNextAnimationTime(charaIndex);
                })
                .AddTo(idle.ChangeAnimationDisposable);
        }

        /// <summary>
        /// 再生するアニメーションの抽選
        /// </summary>
        protected override void SetNextAnimation(IdleAnimationData idle, int targetNumber, int nextAnimationNumber)
        {
            int drawingNumber = 0;

            if (nextAnimationNumber < 0)
            {
                AnimationData[] animationDataArr =
                    SingletonMonoBehaviour<GameData>.Instance.FriendAnimationDataArray[targetNumber].AnimationData;
                // Friends draw over their whole animation data array.
                drawingNumber = LotteryNextAnimationNumber(animationDataArr, animationDataArr.Length);
            }
            else
            {
                drawingNumber = nextAnimationNumber;
            }

            // A repeated draw keeps the current variant and does nothing else.
            if (drawingNumber == idle.AnimationNumber)
            {
                return;
            }

            idle.animationControls[idle.AnimationNumber].Hide(AnimationManager.CharaAnimationSpeed);

            if (idle.animationControls[drawingNumber] == null)
            {
                GameObject prefab = charaData[targetNumber].LoadPrefab(drawingNumber);

                // The placement holding this friend is looked up again so the new variant appears
                // at the same spot as variant 0; this lookup does not check IsUse.
                FriendPlacementData[] placements = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray;
                for (int i = 0; i < placements.Length; i++)
                {
                    int friendNumber = placements[i].FriendNumber;
                    
                    if (targetNumber == friendNumber)
                    {
                        idle.animationControls[drawingNumber] = animationManager.CreateCharacter(prefab, AnimationManager.ParentType.Friend, i);
                        idle.animationControls[drawingNumber].ChangeSpriteMesh(SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex.Value);
                        break;
                    }
                }
            }
            
            idle.animationControls[drawingNumber].Show(AnimationManager.CharaAnimationSpeed);

            idle.AnimationNumber = drawingNumber;
        }
    }
}
