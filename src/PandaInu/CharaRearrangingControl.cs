/*
 * Edits where a character sits in the scene. It copies the saved placement into a working copy,
 * spawns a scene point and a list node, and lets the user drag, pinch-scale and rotate the point
 * while the shared supporter's SelectType is Chara and edit mode is on. Initialize must run first,
 * since the other members use the point, node and working copy it creates. Gestures update the
 * working copy and the point's transform together, and SaveCharaRearranging hands the copy to
 * GameData. When another part selects Friend, edit mode ends through the SelectType stream.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    public class CharaRearrangingControl : MonoBehaviour
    {
        //-------------------serialized field
        [SerializeField]
        private RearrangingSystemSupporter supporter;
        [SerializeField]
        private GameObject charaPointPrefab;
        [SerializeField]
        private GameObject charaNodePrefab;
        [SerializeField]
        private Transform content;
        [SerializeField]
        private UnityEngine.UI.Image umekichiUnVisibleCover;
        //---------------- private field---------------
        private CharaPlacementData charaplaceDataTemp;
        private CharacterPoint charaPoint;
        private RearrangingCharaNode charaNode;
        /// <summary>
        /// Combined with SelectType in CanCharaEdit, this gates every gesture.
        /// </summary>
        private bool isEdit;
        //----------------public field-------------------
        public bool IsChara02Enabled {
            // Reads the working copy, not GameData, so it reflects toggles that are not yet saved.
            // Before Initialize it logs an error and returns false.
            get
            {
                if (charaplaceDataTemp == null)
                {
                    Debug.LogError("not initialize CharaRearrangingControl");
                    return false;
                }
                return charaplaceDataTemp.IsChara02Enabled;
            }
        }

        public void Initialize(Transform targetTransform)
        {
            // A new object is filled field by field instead of keeping GameData's instance, so
            // edits go to this separate object until save.
            charaplaceDataTemp = new CharaPlacementData();
            charaplaceDataTemp.Scale = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.Scale;
            charaplaceDataTemp.EulerAngle = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.EulerAngle;
            charaplaceDataTemp.Position = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.Position;
            charaplaceDataTemp.IsChara02Enabled = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled;
            // The cover is on exactly when the chara-02 flag is off, and OnClickVisibleCharaButton
            // keeps the same pairing.
            umekichiUnVisibleCover.enabled = !charaplaceDataTemp.IsChara02Enabled;
            var pointObject = Instantiate(charaPointPrefab, targetTransform);
            charaPoint = pointObject.GetComponent<CharacterPoint>();
            charaPoint.SetEnebleCharaSprite(charaplaceDataTemp.IsChara02Enabled);
            // The tap area and frame start off, and the CharaSelect call at the end of this method
            // switches them on.
            charaPoint.SetEnableTapPoint(false);
            charaPoint.SetEnebleSelectFrame(false);
            charaPoint.SetTargetTransform(charaplaceDataTemp.Position, charaplaceDataTemp.EulerAngle, charaplaceDataTemp.Scale);
            charaPoint.SetPivotPosition();

            var nodeObject = Instantiate(charaNodePrefab, content);
            charaNode = nodeObject.GetComponent<RearrangingCharaNode>();
            charaNode.SetEnableSelectFrame(true);
            charaNode.SetEnableUmekitiImage(charaplaceDataTemp.IsChara02Enabled);
            // Tapping the list node toggles selection through CharaSelect.
            charaNode.OnClickSelectButton(() =>
            {
                CharaSelect();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot((int)SEPlayer.Variation.Default,
                    "tap");
            });
            SetObservableCharaMoving();
            SetObservableCharaScaling();
            SetObservableCharaRotation();
            SetObservableSelectCancel();
            // Starts in the selected state: if SelectType was not Chara it becomes Chara and
            // isEdit becomes true. If it already was Chara, this call deselects instead.
            CharaSelect();
        }
        /// <summary>
        /// Position is shifted by the point's rotate-pivot difference, then handed to GameData
        /// together with the point's current sorting layer.
        /// </summary>
        public void SaveCharaRearranging()
        {
            Vector3 pivotDifference = charaPoint.GetRotatePivotDifferencePosition();
            charaplaceDataTemp.Position += pivotDifference;
            charaplaceDataTemp.SortingLayerNumber = charaPoint.GetSortingLayerNumber();
            SingletonMonoBehaviour<GameData>.Instance.SaveCharaPlacementData(charaplaceDataTemp);
        }
        /// <summary>
        /// Frame and tap point follow isSelect only in edit mode, and the node frame fade is
        /// replayed only in edit mode too.
        /// </summary>
        public void TabChange(bool isSelect)
        {
            SetSelectFrameVisible(isSelect);
            if (isEdit)
            {
                supporter.SelectFrameFadeAnimation(true, charaNode.SelectFrame);
            }
        }
        /// <summary>
        /// Does nothing outside edit mode. When it runs, it also sets SelectType to Chara even if
        /// isVisible is false.
        /// </summary>
        public void SetSelectFrameVisible(bool isVisible)
        {
            if (!isEdit)
            {
                return;
            }
            charaPoint.SetEnableTapPoint(isVisible);
            charaPoint.SetEnebleSelectFrame(isVisible);
            supporter.SelectType.Value = RearrangingSystemSupporter.EditSelectType.Chara;

        }
        /// <summary>
        /// Ignored unless editing. It moves both the point and the working copy to the Storage
        /// defaults, leaves the chara-02 flag as it is, and gives the supporter the new target
        /// position.
        /// </summary>
        public void ResetPlace()
        {
            if (!isEdit)
            {
                return;
            }
            charaPoint.SetTargetTransform(SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultPosition, SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultEulerAngle, SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultScale);
            charaPoint.SetPivotPosition();
            charaplaceDataTemp.Position = SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultPosition;
            charaplaceDataTemp.EulerAngle = SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultEulerAngle;
            charaplaceDataTemp.Scale = SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultScale;
            supporter.SetTransformTargetObject(SingletonMonoBehaviour<GameData>.Instance.Storage.charaDefaultPosition);
        }

        /// <summary>
        /// Not gated by isEdit. It flips the flag in the working copy and mirrors it to the cover,
        /// the point's sprite and the node image.
        /// </summary>
        public void OnClickVisibleCharaButton()
        {
            charaplaceDataTemp.IsChara02Enabled = !charaplaceDataTemp.IsChara02Enabled;
            umekichiUnVisibleCover.enabled = !charaplaceDataTemp.IsChara02Enabled;
            charaPoint.SetEnebleCharaSprite(charaplaceDataTemp.IsChara02Enabled);
            charaNode.SetEnableUmekitiImage(charaplaceDataTemp.IsChara02Enabled);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot((int)SEPlayer.Variation.Default,
                "tap");
        }

        //------------------private method--------------
        private void CharaSelect()
        {
            // Toggle: if SelectType was Chara it becomes None and edit mode ends, otherwise it
            // becomes Chara and edit mode starts. The frame, tap point and node fade follow the
            // new state.
            var wasSelected = supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Chara;
            supporter.SelectType.Value = wasSelected ? RearrangingSystemSupporter.EditSelectType.None : RearrangingSystemSupporter.EditSelectType.Chara;
            isEdit = !wasSelected;
            charaPoint.SetEnebleSelectFrame(!wasSelected);
            charaPoint.SetEnableTapPoint(!wasSelected);
            supporter.SelectFrameFadeAnimation(isEdit, charaNode.SelectFrame);
        }
        private void SetObservableSelectCancel()
        {
            // When Friend is selected, edit mode ends and the point's frame and tap area hide,
            // while SelectType stays as set. AddTo ties the subscription to this component's
            // lifetime.
            supporter.SelectType.Where(_ => supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Friend).Subscribe(_ =>
            {
                isEdit = false;
                charaPoint.SetEnebleSelectFrame(false);
                charaPoint.SetEnableTapPoint(false);
            }).AddTo(this);
        }

        private void SetObservableCharaMoving()
        {
            // The trigger is added at runtime to the spawned point. tapPosition is captured by the
            // lambdas below and shared between the pointer-down and drag handlers.
            var observableTriggerBtn = charaPoint.gameObject.AddComponent<ObservableEventTrigger>();
            Vector3 tapPosition = Vector3.zero;
            // A press starts a move only if none is in progress: it raises the supporter's
            // IsPlaceMove and records the tap's world position.
            observableTriggerBtn.OnPointerDownAsObservable()
                .Where(_ => CanCharaEdit())
                .Where(_ => !supporter.IsPlaceMove)
                .Subscribe(_ =>
                {
                    supporter.IsPlaceMove = true;
                    tapPosition = supporter.TapWorldPosition();
                }).AddTo(this);

            observableTriggerBtn.OnDragAsObservable()
                .Where(_ => CanCharaEdit())
                .Where(_ => supporter.IsPlaceMove)
                .Where(_ => supporter.CanPlaceMoving())
                .Subscribe(_ =>
                {
                    //--move
                    // The offset is measured from the working copy's position, which updates only
                    // on pointer up. So each drag is relative to where it began.
                    var pos = charaplaceDataTemp.Position + (supporter.TapWorldPosition() - tapPosition);
                    // The position is clamped before it is applied, and the working copy is not
                    // updated until the move is committed.
                    charaPoint.transform.position = FitScreenRange(pos);
                }).AddTo(this);

            // Releasing the pointer commits the move through SetUpPlacePosition.
            observableTriggerBtn.OnPointerUpAsObservable()
             .Where(_ => CanCharaEdit())
             .Where(_ => supporter.IsPlaceMove).
             Subscribe(_ =>
             {
                 SetUpPlacePosition();
             }).AddTo(this);
        }
        private void SetObservableCharaScaling()
        {
            var scaling = supporter.GetObservableScaling();
            var stop = supporter.GetStopObservaleTransform();
            // On each frame where editing is allowed and supporter.IsTouchStart(1) holds, any
            // pending move is committed and a new scale subscription starts.
            this.UpdateAsObservable()
            .Where(_ => CanCharaEdit())
            .Where(_ => supporter.IsTouchStart(1))
            .Subscribe(_ =>
            {
                SetUpPlacePosition();
                // Zip with Skip(1) pairs each value with the next one, so values a, b, c give (a,
                // b) and (b, c). TakeUntil(stop) ends the pairing when the supporter's stop stream
                // fires.
                Observable.Zip(scaling, scaling.Skip(1)).TakeUntil(stop).Subscribe(length =>
                {
                    var scale = supporter.CalcScalingValue(length[0], length[1], charaPoint.TargetScale, RearrangingSystemSupporter.EditSelectType.Chara);
                    charaPoint.TargetScale = scale;
                    charaplaceDataTemp.Scale = scale;
                    // Re-clamped because FitScreenRange's allowed range depends on TargetScale.
                    charaPoint.transform.position = FitScreenRange(charaPoint.transform.position);
                });
            }).AddTo(this);
        }
        private void SetObservableCharaRotation()
        {
            var rotate = supporter.GetObservableRotation();
            var stop = supporter.GetStopObservaleTransform();
            this.UpdateAsObservable()
              .Where(_ => CanCharaEdit())
            .Where(_ => supporter.IsTouchStart(1))
            .Subscribe(_ =>
            {
                SetUpPlacePosition();
                // Uses the same consecutive-pair pattern as scaling, here on rotation readings.
                Observable.Zip(rotate, rotate.Skip(1)).TakeUntil(stop).Subscribe(degree =>
               {
                   var eulerAngle = supporter.CalcRotationEulerAngle(degree[0], degree[1], charaPoint.TargetTransform);
                   charaPoint.TargetRotation = Quaternion.Euler(eulerAngle);
                   // Stored from the quaternion's eulerAngles, so the copy holds Unity's 0–360
                   // degree form.
                   charaplaceDataTemp.EulerAngle = charaPoint.TargetRotation.eulerAngles;
               });
            }).AddTo(this);
        }

        /// <summary>
        /// Commits an in-progress move: clears IsPlaceMove, copies the point's position into the
        /// working copy and informs the supporter. With no move pending it has no effect.
        /// </summary>
        private void SetUpPlacePosition()
        {
            if (!supporter.IsPlaceMove)
            {
                return;
            }
            supporter.IsPlaceMove = false;
            charaplaceDataTemp.Position = charaPoint.transform.position;
            supporter.SetTransformTargetObject(charaPoint.transform.position);
        }

        /// <summary>
        /// size is scale x times tap-area x, and range is size/2 minus size times screenOverRate.
        /// Example: scale 1 and tap area 2 give size 2; a rate of 0.25 gives range 1 − 0.5 = 0.5,
        /// so x may pass each side's edge point by 0.5. The vertical limits are also lowered by
        /// size/2.
        /// </summary>
        private Vector3 FitScreenRange(Vector3 pos)
        {
            float size = charaPoint.TargetScale.x * charaPoint.GetTapAreaScale().x;
            var range = size / 2.0f - size * supporter.RearrangingData.screenOverRate;

            // The pivot difference is added before the checks and removed after, so the clamp
            // applies to the pivot-adjusted point while the result stays in transform terms.
            pos += charaPoint.GetPivotDifferencePosition();
            if (pos.x < ScreenOverPoint.Instance.LeftUpPosition.x - range)
            {
                pos.x = ScreenOverPoint.Instance.LeftUpPosition.x - range;
            }
            if (pos.x > ScreenOverPoint.Instance.RightDownPosition.x + range)
            {
                pos.x = ScreenOverPoint.Instance.RightDownPosition.x + range;
            }
            if (pos.y > ScreenOverPoint.Instance.LeftUpPosition.y - size / 2.0f + range)
            {
                pos.y = ScreenOverPoint.Instance.LeftUpPosition.y - size / 2.0f + range;
            }
            if (pos.y < ScreenOverPoint.Instance.RightDownPosition.y - size / 2.0f - range)
            {
                pos.y = ScreenOverPoint.Instance.RightDownPosition.y - size / 2.0f - range;
            }

            pos -= charaPoint.GetPivotDifferencePosition();
            return pos;
        }


        private bool CanCharaEdit()
        {
            // SelectType alone is not enough, because SetSelectFrameVisible can set it to Chara
            // without starting edit mode.
            return supporter.SelectType.Value == RearrangingSystemSupporter.EditSelectType.Chara && isEdit;
        }
    }
}
