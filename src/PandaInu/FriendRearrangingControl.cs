/*
 * Lets the player place friend characters into a fixed number of scene slots, working on a copy of
 * GameData's placement array until SaveFriendRearranging writes it back. Initialized must run
 * first: it copies the data, spawns one CharacterPoint per slot and one RearrangingFriendNode per
 * friend up to friendValidMax, and wires the UniRx subscriptions for dragging, pinch scaling,
 * rotation and cancelling. Tapping a list node either selects the slot that already holds that
 * friend or puts the friend into the first free slot. editType holds the selected slot index. The
 * supporter's SelectType and IsPlaceMove are shared state that gate every gesture, and each edit
 * updates both the CharacterPoint and the copied data.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class FriendRearrangingControl : MonoBehaviour
    {
        /// <summary>
        /// 配置交換モーダルがフレンドキャラ被ったときのためにprivateにしている
        /// </summary>
        [SerializeField]
        private FriendIconDataList friendIconDataLists = default;
        /// <summary>
        /// friendData is indexed by friend number; a friend without an animation prefab gets a
        /// marker icon on its node and is refused by OnClickSelectButton.
        /// </summary>
        [SerializeField]
        private AnimationPrefabData animationPrefabData = default;


        /// <summary>
        /// Shared with the character-editing side: SelectType decides which side gestures act on,
        /// and IsPlaceMove marks a drag that has started but not yet been committed.
        /// </summary>
        [SerializeField]
        private RearrangingSystemSupporter supporter = default;

        [SerializeField]
        private GameObject friendPointPrefab = default;

        [SerializeField]
        private GameObject friendNodePrefab = default;

        [SerializeField]
        private Transform content = default;

        // ポップアップ表示系
        [SerializeField]
        private GameObject upperLimitPopUp = default;
        [SerializeField]
        private Transform upperLimitParent = default;
        /// <summary>
        /// 編集中のフレンドタイプ
        /// </summary>
        public enum EditType
        {
            /// <summary>
            /// Values are cast to and from slot indices of frienfPlaceDataTemp, so First to Third
            /// address slots 0 to 2, and None means no slot is being edited.
            /// </summary>
            First = 0,
            Second = 1,
            Third = 2,
            None = 3,
        }


        /// <summary>
        /// One CharacterPoint per placement slot, at the same index as frienfPlaceDataTemp.
        /// </summary>
        private List<CharacterPoint> friendPoints = new List<CharacterPoint>();
        /// <summary>
        /// One node per friend number, so friendNodes[n] is the list entry of friend n.
        /// </summary>
        private List<RearrangingFriendNode> friendNodes = new List<RearrangingFriendNode>();

        /// <summary>
        /// 編集保存前のデータ
        /// </summary>
        private FriendPlacementData[] frienfPlaceDataTemp = default;
        /// <summary>
        /// 編集中のフレンドタイプ
        /// </summary>
        private EditType editType = EditType.None;
        /// <summary>
        /// ポップアップ表示中かどうか
        /// </summary>
        private bool isPopUpAnimation = false;

        /// <summary>
        /// キャラクター配置データから表示するビューの作成
        /// </summary>
        public void Initialized(Transform targetTransform)
        {

            FriendPlacementData[] placementDataArray = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray;

            // キャラクター配置データから表示するビュー作成
            frienfPlaceDataTemp = new FriendPlacementData[placementDataArray.Length];
            for (int placeDataIndex = 0; placeDataIndex < placementDataArray.Length; placeDataIndex++)
            {
                // Each slot is a new FriendPlacementData with its fields copied, so edits change
                // these objects and not the ones GameData holds until SaveFriendPlacementData is
                // called.
                frienfPlaceDataTemp[placeDataIndex] = new FriendPlacementData();
                frienfPlaceDataTemp[placeDataIndex].FriendNumber = 
                    placementDataArray[placeDataIndex].FriendNumber;
                frienfPlaceDataTemp[placeDataIndex].IsUse =
                    placementDataArray[placeDataIndex].IsUse;
                frienfPlaceDataTemp[placeDataIndex].Position =
                    placementDataArray[placeDataIndex].Position;
                frienfPlaceDataTemp[placeDataIndex].EulerAngle =
                    placementDataArray[placeDataIndex].EulerAngle;
                frienfPlaceDataTemp[placeDataIndex].Scale =
                    placementDataArray[placeDataIndex].Scale;
            }

            // Spawns the scene point for every slot; empty slots keep their point but hide both
            // the sprite and the tap area.
            for (int tapPointIndex = 0; tapPointIndex < frienfPlaceDataTemp.Length; tapPointIndex++)
            {
                // タップ位置
                var targetPoint = Instantiate(friendPointPrefab, targetTransform);

                // タップ用当たり判定のクラス取得
                var characterPoint = targetPoint.GetComponent<CharacterPoint>();

                // クラスリストに追加
                friendPoints.Add(characterPoint);

                // 移動用処理
                SetObservableFriendMoving(targetPoint, tapPointIndex);

                // 表示非表示の処理
                if (!frienfPlaceDataTemp[tapPointIndex].IsUse)
                {
                    // 配置してないフレンドは非表示
                    friendPoints[tapPointIndex].SetEnebleCharaSprite(false);
                    friendPoints[tapPointIndex].SetEnableTapPoint(false);
                }
                else
                {
                    // The FriendNumber of a used slot indexes the icon list directly.
                    Sprite targetSprite = friendIconDataLists.list[frienfPlaceDataTemp[tapPointIndex].FriendNumber].icon;

                    friendPoints[tapPointIndex].SetCharaSprite(targetSprite);
                    friendPoints[tapPointIndex].SetEnebleCharaSprite(true);
                    friendPoints[tapPointIndex].SetEnableTapPoint(true);
                    friendPoints[tapPointIndex].SetTargetTransform
                        (frienfPlaceDataTemp[tapPointIndex].Position,
                        frienfPlaceDataTemp[tapPointIndex].EulerAngle,
                        frienfPlaceDataTemp[tapPointIndex].Scale);
                    friendPoints[tapPointIndex].SetPivotPosition();
                }
            }

            // 持っているフレンドのみを表示する
            var haveFriendDataArray = SingletonMonoBehaviour<GameData>.Instance.FriendDataArray;

            // FriendDataArray, the icon list and animationPrefabData.friendData are all indexed by
            // the same friend number, 0 to friendValidMax - 1.
            for (int friendIndex = 0; friendIndex < SingletonMonoBehaviour<GameData>.Instance.Storage.friendValidMax; friendIndex++)
            {
                // Copied into a loop-local variable because a for-loop variable is shared across
                // iterations, and each click closure needs its own number.
                var friendNumber = friendIndex;

                var node = Instantiate(friendNodePrefab, content)
                    .GetComponent<RearrangingFriendNode>();

                Sprite sprite = haveFriendDataArray[friendIndex].Have.Value ?
                friendIconDataLists.list[friendIndex].icon :
                friendIconDataLists.list[friendIndex].shadowIcon;

                // アニメーションプレハブがない場合は専用アイコン表示
                if (!animationPrefabData.friendData[friendIndex].IsExistPrefab())
                {
                    node.SetEnablePrefabCheckIcon(true);
                }

                node.SetEnableSelectFrame(false);
                node.SetFriendImage(sprite);

                node.SetOnClickSelectButton(() => OnClickSelectButton(friendNumber));
                // Only owned friends get a usable button at first; SetNotSelectCover, called at
                // the end, sets the final button and cover state.
                node.SetEnableSelectButton(SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[friendNumber].Have.Value);

                friendNodes.Add(node);
            }

            // すでに配置されているフレンドの枠を表示する
            for (int i = 0; i < frienfPlaceDataTemp.Length; i++)
            {
                var placementData = frienfPlaceDataTemp[i];
                // A negative FriendNumber is treated as an empty slot; a filled slot lights the
                // select frame of its friend's list node.
                if (placementData.FriendNumber < 0)
                {
                    continue;
                }
                else
                {
                    friendNodes[placementData.FriendNumber].SetEnableSelectFrame(true);
                }
            }


            // 未取得フレンド隠す
            SetNotSelectCover();
            // キャラクター選択時にフレンドの選択を解除する
            SetObservableSelectCancel();
            // スケール変更
            SetObservableFriendScaling();
            // 回転変更
            SetObservableFriendRotation();
        }

        /// <summary>
        /// フレンドの配置を保存 
        /// </summary>
        public void SaveFriendRearranging()
        {
            // A used slot adds the point's pivot offset to its stored position; an unused slot is
            // reset to the default position for that slot index.
            for (int editIndex = 0; editIndex < frienfPlaceDataTemp.Length; editIndex++)
            {
                if (frienfPlaceDataTemp[editIndex].IsUse)
                {
                    Vector3 pivotDifference = friendPoints[editIndex].GetRotatePivotDifferencePosition();
                    frienfPlaceDataTemp[editIndex].Position += pivotDifference;
                }
                else
                {
                    frienfPlaceDataTemp[editIndex].Position =
                        SingletonMonoBehaviour<GameData>.Instance.Storage.friendDefaultPosition[editIndex];
                }

                // 表示順保存
                frienfPlaceDataTemp[editIndex].SortingLayerNumber =
                    friendPoints[editIndex].GetSortingLayerNumber();
            }
            // The whole copied array is handed over, including slots that were emptied during
            // editing.
            SingletonMonoBehaviour<GameData>.Instance.
                SaveFriendPlacementData(frienfPlaceDataTemp);
        }

        /// <summary>
        /// タブの切り替え
        /// </summary>
        /// <param name="isSelect"></param>
        public void TabChange(bool isSelect)
        {
            // Shows or hides the selected slot's frame and tap area; when a slot is selected,
            // SelectType also returns to Friend and the list frame of that slot's friend fades in.
            SetSelectFrameVisible(isSelect);
            if (editType != EditType.None)
            {
                supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.Friend;

                supporter.SelectFrameFadeAnimation(true, friendNodes[frienfPlaceDataTemp[(int)editType].FriendNumber].SelectFrame);
            }
        }

        /// <summary>
        /// 選択フレームの表示非表示制御
        /// </summary>
        public void SetSelectFrameVisible(bool isVisible)
        {
            // With nothing selected there is no point to update.
            if (editType == EditType.None)
            {
                return;
            }


            int editIndex = (int)editType;
            // 選択枠の表示非表示
            friendPoints[editIndex].SetEnebleSelectFrame(isVisible);
            // 当たり判定の有効化無効化
            friendPoints[editIndex].SetEnableTapPoint(isVisible);
        }

        /// <summary>
        /// 編集中フレンドを初期化
        /// </summary>
        public void ResetPlace()
        {
            if (editType == EditType.None)
            {
                return;
            }

            var editIndex = (int)editType;

            var targetFriendData = frienfPlaceDataTemp[editIndex];

            // Position, angle and scale all return to the defaults stored for this slot index.
            targetFriendData.Position = SingletonMonoBehaviour<GameData>.Instance.
                Storage.friendDefaultPosition[editIndex];

            targetFriendData.EulerAngle = SingletonMonoBehaviour<GameData>.Instance.
                Storage.friendDefaultEulerAngles[editIndex];

            targetFriendData.Scale = SingletonMonoBehaviour<GameData>.Instance.
                Storage.frinedDefaultScale[editIndex];

            // Must run before SetFriendPlaceData, which replaces FriendNumber with
            // defaultFriendNumber; after that call the slot's friend number is no longer known.
            friendNodes[targetFriendData.FriendNumber].SetEnableSelectFrame(false);

            // Passing a null sprite, number -1 and false empties the slot, hides its point and
            // refreshes the list covers.
            SetFriendPlaceData(
                targetFriendData, 
                friendPoints[editIndex], 
                null, -1, false);


            supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.None;
            editType = EditType.None;
        }

        /// <summary>
        /// キャラクター選択時にフレンドの選択を解除する処理
        /// </summary>
        private void SetObservableSelectCancel()
        {
            // Whenever the supporter switches to character editing, the friend selection is
            // dropped; SelectFriendChara(-1) also disables every tap point.
            supporter.SelectType.
                Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Chara).
                Subscribe(_ => SelectFriendChara(-1)).
                AddTo(this);
        }

        /// <summary>
        /// 表示されているキャラクタータップ位置を掴んで移動する処理
        /// </summary>
        private void SetObservableFriendMoving(GameObject targetPoint, int number)
        {
            // prePosition is captured by all three handlers below, so the grab point recorded on
            // pointer down is the one the drag measures from.
            var eventTrigger = targetPoint.gameObject.AddComponent<ObservableEventTrigger>();
            var prePosition = Vector3.zero;

            // 掴んだ瞬間
            eventTrigger.OnPointerDownAsObservable().
                Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Friend).
                Where(_ => !supporter.IsPlaceMove).
                Subscribe(_ =>
                {
                    // Setting IsPlaceMove here lets only one grab start at a time and enables the
                    // drag and release handlers.
                    supporter.IsPlaceMove = true;
                    prePosition = supporter.TapWorldPosition();
                }).
                AddTo(this);

            // 掴んでる時
            eventTrigger.OnDragAsObservable().
                Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Friend).
                Where(_ => supporter.IsPlaceMove).
                Where(_ => supporter.CanPlaceMoving()).
                Where(_ => number == (int)editType).
                Subscribe(_ =>
                {
                    // The stored Position is not changed while dragging, so the offset is always
                    // taken from the grab point. Example: stored (1,0,0), grabbed at (2,2,0),
                    // finger now at (3,2.5,0) gives dp (1,0.5,0) and a position of (2,0.5,0).
                    var dp = supporter.TapWorldPosition() - prePosition;
                    var targetObject = friendPoints[number].transform;
                    targetObject.position = frienfPlaceDataTemp[number].Position + dp;
                }).
                AddTo(this);

            // 離した時
            eventTrigger.OnPointerUpAsObservable().
                Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Friend).
                Where(_ => supporter.IsPlaceMove).
                Where(_ => number == (int)editType).
                Subscribe(_ => SetUpPlacePosition(number)).
                AddTo(this);
        }

        /// <summary>
        /// キャラクタースケール変更
        /// </summary>
        private void SetObservableFriendScaling()
        {
            // Each frame where a slot is selected and supporter.IsTouchStart(1) is true starts a
            // new scaling gesture that ends when the stop observable fires.
            var scaling = supporter.GetObservableScaling();
            var stop = supporter.GetStopObservaleTransform();

            this.UpdateAsObservable().
                Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Friend).
                Where(_ => editType != EditType.None).
                Where(_ => supporter.IsTouchStart(1)).
                Select(_ => (int)editType).
                Subscribe(editNumber =>
                {
                    // Commits any drag in progress first, so the position is saved before the
                    // gesture takes over.
                    SetUpPlacePosition(editNumber);

                    // Zipping the stream with itself skipped by one yields [previous, current]
                    // pairs, so each change is computed from two consecutive values.
                    Observable.Zip(scaling, scaling.Skip(1)).
                    TakeUntil(stop).
                    Subscribe(length =>
                    {
                        // Clearing IsPlaceMove makes the drag handler ignore movement while the
                        // pinch is running.
                        supporter.IsPlaceMove = false;
                        var scale = supporter.CalcScalingValue(
                            length[0],
                            length[1],
                            friendPoints[editNumber].TargetScale,
                            RearrangingSystemSupporter.EditSelectType.Friend);
                        // Written to both the point and the copied data so that a later save keeps
                        // the new scale.
                        friendPoints[editNumber].TargetScale = scale;
                        frienfPlaceDataTemp[editNumber].Scale = scale;
                    });
                }).
                AddTo(this);
        }


        /// <summary>
        /// キャラクター回転変更
        /// </summary>
        private void SetObservableFriendRotation()
        {
            // Same pattern as scaling: a new inner subscription per gesture, fed with consecutive
            // rotation values and ended by the stop observable.
            var rotate = supporter.GetObservableRotation();
            var stop = supporter.GetStopObservaleTransform();

            this.UpdateAsObservable().
                Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Friend).
                Where(_ => editType != EditType.None).
                Where(_ => supporter.IsTouchStart(1)).
                Select(_ => (int)editType).
                Subscribe(editNumber =>
                {
                    SetUpPlacePosition(editNumber);

                    Observable.Zip(rotate, rotate.Skip(1)).
                    TakeUntil(stop).
                    Subscribe(degree =>
                    {
                        // Clearing IsPlaceMove keeps the drag handler from moving the point during
                        // the rotation.
                        supporter.IsPlaceMove = false;
                        var eulerAngle = supporter.CalcRotationEulerAngle(
                            degree[0],
                            degree[1],
                            friendPoints[editNumber].TargetTransform);
                        // The angles are read back from the quaternion, so what is stored is the
                        // normalised form of eulerAngle.
                        friendPoints[editNumber].TargetRotation = Quaternion.Euler(eulerAngle);
                        frienfPlaceDataTemp[editNumber].EulerAngle =
                            friendPoints[editNumber].TargetRotation.eulerAngles;
                    });
                }).
                AddTo(this);
        }

        /// <summary>
        /// 移動後の位置を配置データに反映
        /// </summary>
        /// <param name="number"></param>
        private void SetUpPlacePosition(int number)
        {
            // Called from pointer up and at the start of scale and rotate gestures; the
            // IsPlaceMove check lets a drag be committed only once.
            if (!supporter.IsPlaceMove)
            {
                return;
            }
            supporter.IsPlaceMove = false;

            var target = friendPoints[number].transform;
            // Takes the position the drag handler last set on the transform as the new stored
            // position.
            frienfPlaceDataTemp[number].Position = target.position;
            supporter.SetTransformTargetObject(target.position);
        }

        /// <summary>
        /// フレンドモーダルの要素を押したときにキャラクター更新する
        /// </summary>
        /// <param name="buttomNumber"></param>
        private void OnClickSelectButton(int buttomNumber)
        {
            // Friends without an animation prefab cannot be placed, so the click stops here.
            if (!animationPrefabData.friendData[buttomNumber].IsExistPrefab())
            {
                Debug.LogError($"not found friendData{buttomNumber} to AnimationPrefabData");
                return;
            }

            // Linear search over the slots for this friend number.
            bool isPlaced = false;
            for (int placeDataIndex = 0; placeDataIndex < frienfPlaceDataTemp.Length; placeDataIndex++)
            {
                if (frienfPlaceDataTemp[placeDataIndex].FriendNumber == buttomNumber)
                {
                    isPlaced = true;
                    break;
                }
            }

            if (isPlaced)
            {
                // 配置済みフレンドの選択
                var type = GetPlacedDataSameEditType(buttomNumber);
                // Clicking the node of the friend whose slot is already selected deselects it
                // instead.
                bool isReclick = editType == type;
                var index = (int)type;

                // 再クリックかどうか
                if (isReclick)
                {
                    // 再クリック
                    supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.None;
                    SelectFriendChara(-1);
                }
                else
                {
                    // 再クリック以外
                    supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.Friend;
                    // index is the slot holding this friend, so its point gets selected.
                    SelectFriendChara(index);
                }

                // アニメるかどうか
                supporter.SelectFrameFadeAnimation(!isReclick, friendNodes[buttomNumber].SelectFrame);
            }
            else
            {
                // フレンドタイプ取得
                var type = GetPlaceDataFreeEditType();
                // An unplaced friend goes into the first slot whose IsUse is false; when every
                // slot is used, type is None and the limit popup is shown instead.
                var typeIndex = (int)type;
                if (type != EditType.None)
                {
                    supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.Friend;
                    var placeData = frienfPlaceDataTemp[typeIndex];
                    var icon = friendIconDataLists.list[buttomNumber].icon;
                    friendNodes[buttomNumber].SetEnableSelectFrame(true);
                    // The sprite, friend number and enabled state are set on the slot before it is
                    // selected, so SelectFriendChara sees a filled point.
                    SetFriendPlaceData(placeData, friendPoints[typeIndex], icon, buttomNumber, true);
                    SelectFriendChara(typeIndex);
                    supporter.SelectFrameFadeAnimation(true, friendNodes[buttomNumber].SelectFrame);
                }
                else
                {
                    CreateUpperLimitPopUp();
                }
            }
            // タップ音を再生
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "tap");
        }
        /// <summary>
        /// 登録数上限ポップアップ
        /// </summary>
        private void CreateUpperLimitPopUp()
        {
            // Only one popup runs at a time; taps during its animation are ignored.
            if (isPopUpAnimation == true)
            {
                return;
            }
            isPopUpAnimation = true;

            var popUpObject = Instantiate(upperLimitPopUp, upperLimitParent);
            var sequence = DOTween.Sequence();
            sequence.SetEase(Ease.Linear);
            // Timeline: snap to 0, grow to 1.1 over 0.2s, settle to 1 over 0.1s, hold for 0.5s by
            // scaling to the same value, then shrink to 0 over 0.2s, 1.0s in all.
            sequence.Append(popUpObject.transform.DOScale(Vector3.zero, 0))
                .Append(popUpObject.transform.DOScale(Vector3.one * 1.1f, 0.2f))
                .Append(popUpObject.transform.DOScale(Vector3.one, 0.1f))
                .Append(popUpObject.transform.DOScale(Vector3.one, 0.5f))
                .Append(popUpObject.transform.DOScale(Vector3.zero, 0.2f))
                .OnComplete(() =>
                {
                    // Clearing the flag after destroying the popup allows the next one to appear.
                    Destroy(popUpObject);
                    isPopUpAnimation = false;
                    sequence.Complete();
                });
        }

        /// <summary>
        /// 未所持フレンドと配置済みフレンドにはCoverを被せる
        /// </summary>
        private void SetNotSelectCover()
        {
            // 配置中フレンド表示有効配置済み以外のフレンド表示無効の処理
            var freeEditType = GetPlaceDataFreeEditType();

            // With every slot used, all nodes are covered except those of placed friends; owned
            // friends stay clickable, and clicking an unplaced one brings up the limit popup.
            if (freeEditType == EditType.None)
            {
                for (int haveFriendIndex = 0; haveFriendIndex < friendNodes.Count; haveFriendIndex++)
                {
                    if (SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[haveFriendIndex].Have.Value)
                    {
                        friendNodes[haveFriendIndex].SetEnableNotSelectCover(true);
                        friendNodes[haveFriendIndex].SetEnableSelectButton(true);
                    }
                    else
                    {
                        friendNodes[haveFriendIndex].SetEnableNotSelectCover(true);
                        friendNodes[haveFriendIndex].SetEnableSelectButton(false);
                    }

                    for (int placeDataIndex = 0; placeDataIndex < frienfPlaceDataTemp.Length; placeDataIndex++)
                    {
                        if (frienfPlaceDataTemp[placeDataIndex].FriendNumber == haveFriendIndex)
                        {
                            friendNodes[haveFriendIndex].SetEnableNotSelectCover(false);
                            friendNodes[haveFriendIndex].SetEnableSelectButton(true);
                            break;
                        }
                    }
                }
            }
            else
            {
                // With a free slot, owned friends are uncovered and clickable, and unowned friends
                // are covered and disabled.
                for (int haveFriendIndex = 0; haveFriendIndex < friendNodes.Count; haveFriendIndex++)
                {
                    if (SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[haveFriendIndex].Have.Value)
                    {
                        friendNodes[haveFriendIndex].SetEnableNotSelectCover(false);
                        friendNodes[haveFriendIndex].SetEnableSelectButton(true);
                    }
                    else
                    {
                        friendNodes[haveFriendIndex].SetEnableNotSelectCover(true);
                        friendNodes[haveFriendIndex].SetEnableSelectButton(false);
                    }
                }
            }
        }

        /// <summary>
        /// フレンド配置設定
        /// </summary>
        /// <param name="placeData"></param>
        /// <param name="friendPoint"></param>
        /// <param name="friendSprite"></param>
        /// <param name="friendNumber"></param>
        /// <param name="enable"></param>
        private void SetFriendPlaceData(FriendPlacementData placeData, CharacterPoint friendPoint, Sprite friendSprite, int friendNumber, bool enable)
        {
            // enable true puts friendNumber into the slot; false empties it by writing
            // defaultFriendNumber.
            placeData.IsUse = enable;
            placeData.FriendNumber = enable ? friendNumber : SingletonMonoBehaviour<GameData>.Instance.Storage.defaultFriendNumber;

            friendPoint.SetCharaSprite(friendSprite);
            friendPoint.SetEnebleCharaSprite(enable);
            friendPoint.SetEnebleSelectFrame(enable);
            friendPoint.SetEnableTapPoint(enable);
            // The transform is taken from placeData, so callers must set position, angle and scale
            // before this call, as ResetPlace does.
            friendPoint.SetTargetTransform(placeData.Position, placeData.EulerAngle, placeData.Scale);
            friendPoint.SetPivotPosition();

            // Filling or emptying a slot can change whether a free slot exists, so the list covers
            // are recomputed.
            SetNotSelectCover();
        }

        /// <summary>
        /// フレンドモーダルから選択中の枠を設定
        /// </summary>
        /// <param name="index"></param>
        private void SelectFriendChara(int index)
        {
            // Hides the frame of the slot selected before.
            if (editType != EditType.None)
            {
                friendPoints[(int)editType].SetEnebleSelectFrame(false);
            }

            // 選択中キャラクター表示解除のためここ
            if (index == -1)
            {
                // Clearing the selection also disables every tap point, so no slot can be grabbed
                // until one is selected again.
                editType = EditType.None;
                for (int friendPointIndex = 0; friendPointIndex < friendPoints.Count; friendPointIndex++)
                {
                    friendPoints[friendPointIndex].SetEnableTapPoint(false);
                }
            }
            else
            {
                // タップ用の当たり判定の有効化無効化
                for (int friendPointIndex = 0; friendPointIndex < friendPoints.Count; friendPointIndex++)
                {
                    // Only the selected slot's point stays tappable, so drags can start on that
                    // character alone.
                    bool isSelected = friendPointIndex == index;
                    friendPoints[friendPointIndex].SetEnableTapPoint(isSelected);
                }

                supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.Friend;

                // 選択枠の表示非表示
                friendPoints[index].SetEnebleSelectFrame(true);

                // The index maps straight onto EditType through the shared numbering.
                editType = (EditType)index;
                // Points the supporter's transform target at the selected character's current
                // position.
                supporter.SetTransformTargetObject(friendPoints[index].transform.position);
            }
        }

        /// <summary>
        /// 未配置のエディットタイプを返す
        /// </summary>
        /// <returns></returns>
        private EditType GetPlaceDataFreeEditType()
        {
            // Returns the first slot whose IsUse is false, or None when all are used.
            for (int placeDataIndex = 0; placeDataIndex < frienfPlaceDataTemp.Length; placeDataIndex++)
            {
                if (frienfPlaceDataTemp[placeDataIndex].IsUse)
                {
                    continue;
                }

                return (EditType)placeDataIndex;
            }
            return EditType.None;
        }

        /// <summary>
        /// 指定したフレンドの配置データのエディットタイプを返す
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private EditType GetPlacedDataSameEditType(int number)
        {
            // Returns the first slot holding this friend number, or None when no slot holds it.
            for (int placeDataIndex = 0; placeDataIndex < frienfPlaceDataTemp.Length; placeDataIndex++)
            {
                if (frienfPlaceDataTemp[placeDataIndex].FriendNumber != number)
                {
                    continue;
                }
                return (EditType)placeDataIndex;
            }
            return EditType.None;
        }
    }
}
