/*
 * Shared state and touch math for rearranging. It holds the current EditSelectType as a
 * ReactiveProperty, the RearrangingData settings, and a looping fade on the selected frame. The
 * gesture streams built on UpdateAsObservable emit every frame while exactly two touches are down,
 * giving either their distance or the angle between them, and a stop stream emits every frame
 * otherwise. CalcScalingValue and CalcRotationEulerAngle turn the difference between two such
 * values into a clamped scale or a snapped rotation. The single-touch helpers convert the first
 * touch to world space and check touch phases.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace TelvaBex.PandaInu
{
    public class RearrangingSystemSupporter : MonoBehaviour
    {
        /// <summary>タップ位置保存</summary>
        public class TapPositions
        {
            /// <summary>
            /// Both positions are in screen pixels, taken from Input touches 0 and 1.
            /// </summary>
            public Vector3 firstPosition = Vector3.zero;
            public Vector3 secondPosition = Vector3.zero;
        };

        /// <summary>配置選択タイプ</summary>
        public enum EditSelectType
        {
            Chara,
            Friend,
            BackGround,
            /// <summary>
            /// None is declared last, so a value left at its zero default, such as the newly
            /// created selectType, starts as Chara.
            /// </summary>
            None
        }

        /// <summary>フェードアニメーションの速度</summary>
        [SerializeField]
        float fadeAnimationSpeed = 0.75f;

        /// <summary>配置可能データ</summary>
        [SerializeField]
        RearrangingData rearrangingData = new RearrangingData();

        /// <summary>タップしたターゲットのポジション</summary>
        Vector3 targetPosition = Vector3.zero;

        /// <summary>配置が選択中</summary>
        bool isPlaceMove = false;

        /// <summary>選択種類</summary>
        ReactiveProperty<EditSelectType> selectType = new ReactiveProperty<EditSelectType>();
        #region Public Propety
        /// <summary>
        /// 本機能のデータ
        /// </summary>
        public RearrangingData RearrangingData { get => rearrangingData; }

        /// <summary>
        /// オブジェクトを選んで移動している
        /// </summary>
        public bool IsPlaceMove { get => isPlaceMove; set => isPlaceMove = value; }

        /// <summary>
        /// The setter replaces the whole property, so subscriptions made on the previous instance
        /// receive none of the new instance's values.
        /// </summary>
        public ReactiveProperty<EditSelectType> SelectType { get => selectType; set => selectType = value; }
        #endregion

        /// <summary>
        /// The fade currently running, killed before a new one starts.
        /// </summary>
        Sequence selectFrameSequence = null;

        /// <summary>
        /// The Image the last fade ran on, so its alpha can be restored after the fade is killed.
        /// </summary>
        Image preSelectFrame = null;

        #region Public Method
        /// <summary>
        /// タップ時のワールド座標に登録
        /// </summary>
        /// <param name="pos">配置物のポジション</param>
        public void SetTransformTargetObject(Vector3 pos)
        {
            targetPosition = pos;
        }

        /// <summary>
        /// セレクトフレームをフェードアニメを出すか消す
        /// </summary>
        /// <param name="isSelect">表示非表示</param>
        /// <param name="selectFrame">セレクトフレーム</param>
        public void SelectFrameFadeAnimation(bool isSelect, Image selectFrame)
        {
            // 過去のアニメーションのキル
            if(selectFrameSequence!=null && preSelectFrame!=null)
            {
                // Killing a fade midway could leave the frame partly transparent, so its alpha is
                // reset to 1. After a deselect call the sequence is null and this step is skipped,
                // because alpha was already restored.
                selectFrameSequence.Kill();
                selectFrameSequence = null;
                var selectFrameColor = preSelectFrame.color;
                selectFrameColor.a = 1;
                preSelectFrame.color = selectFrameColor;
            }

            if (isSelect)
            {
                // Each loop fades alpha 1→0 and then 0→1, and SetLoops(-1) repeats it without end.
                // With the default 0.75, one cycle takes 1.5 seconds.
                selectFrameSequence = DOTween.Sequence();
                selectFrameSequence.SetEase(Ease.Linear);
                selectFrameSequence.SetLoops(-1);
                selectFrameSequence.Append(selectFrame.DOFade(0, fadeAnimationSpeed));
                selectFrameSequence.Append(selectFrame.DOFade(1, fadeAnimationSpeed));
            }

            // The frame is remembered even when isSelect is false, so the next call restores this
            // frame.
            preSelectFrame = selectFrame;
        }

        /// <summary>
        /// 検出したスケールの取得
        /// </summary>
        /// <returns>スケール</returns>
        public IObservable<float> GetObservableScaling()
        {
            // The distance is in screen pixels. For example, touches at (100,200) and (400,600)
            // give 500.
            return this.UpdateAsObservable()
                .Where(_ => CanChangeTransform())
                .Select(_ =>
                {
                    TapPositions tapPosition = GetTapPositions();

                    float distance = (tapPosition.secondPosition - tapPosition.firstPosition).magnitude;

                    return distance;
                });
        }

        /// <summary>
        /// 検出した回転の取得
        /// </summary>
        /// <returns>回転</returns>
        public IObservable<float> GetObservableRotation()
        {
            return this.UpdateAsObservable()
                .Where(_ => CanChangeTransform())
                 .Select(_ =>
                 {
                     TapPositions tapPosition = GetTapPositions();

                     float deltaX = tapPosition.secondPosition.x - tapPosition.firstPosition.x;
                     
                     // Atan2 gives the angle of the line from the first touch to the second, in
                     // degrees from -180 to 180.
                     return Mathf.Atan2(tapPosition.secondPosition.y - tapPosition.firstPosition.y, deltaX) * Mathf.Rad2Deg;
                });
        }

        /// <summary>
        /// トランスフォームを変形したときの終了検知
        /// </summary>
        /// <returns>終了検知</returns>
        public IObservable<Unit> GetStopObservaleTransform()
        {
            // This emits on every frame with zero, one, or three or more touches, not just once
            // when a gesture ends.
            return this.UpdateAsObservable()
                .Where(_ => CanStopObservableTransform());
        }

        /// <summary>
        /// スケール変更に数値を変換
        /// </summary>
        /// <param name="value1">指の距離１つ目</param>
        /// <param name="value2">指の距離２つ目</param>
        /// <param name="targetScale">対象のスケール</param>
        /// <returns>スケール</returns>
        public Vector3 CalcScalingValue(float value1, float value2, Vector3 targetScale, EditSelectType editSelect)
        {
            // Differences inside ±scaleBuffer leave the scale unchanged. For example, value1 100
            // and value2 110 give 10, and if that exceeds the buffer, every axis grows by
            // deltaTime × scaleSpeed × 10.
            float scaleValue = value2 - value1;
            // スケール設置
            if(scaleValue > rearrangingData.scaleBuffer)
            {
                targetScale += Time.deltaTime * Vector3.one * rearrangingData.scaleSpeed * scaleValue;
            }
            else if ( scaleValue < -rearrangingData.scaleBuffer)
            {
                targetScale += Time.deltaTime * Vector3.one * rearrangingData.scaleSpeed * scaleValue;
            }

            // Only x is compared, and a clamp resets all three axes to the same limit. For
            // example, x 0.2 against a min of 0.5 gives (0.5,0.5,0.5).
            float minScale = 0;
            float maxScale = 0;

            // The room uses its own limits; characters and friends share minScale and maxScale.
            if(editSelect == EditSelectType.BackGround)
            {
                minScale = rearrangingData.roomMinScale;
                maxScale = rearrangingData.roomMaxScale;
            }
            else
            {
                minScale = rearrangingData.minScale;
                maxScale = rearrangingData.maxScale;
            }

            if (targetScale.x < minScale)
            {
                targetScale = minScale * Vector3.one;
            }

            if (targetScale.x > maxScale)
            {
                targetScale = maxScale * Vector3.one;
            }

            return targetScale;
        }

        /// <summary>
        /// 回転変更に数値を変換
        /// </summary>
        /// <param name="value1">指の角度１つ目</param>
        /// <param name="value2">指の角度２つ目</param>
        /// <param name="rotationTarget">回転の対象</param>
        /// <returns>回転</returns>
        public Vector3 CalcRotationEulerAngle(float value1, float value2, Transform rotationTarget)
        {
            // オイラー角を登録しておく
            Vector3 angle = Vector3.zero;

            // 回転の差分を登録
            float diff = value2 - value1;

            // 回転の差分が９０度超すことはないので無視
            if (diff > 90f || diff < -90f) return rotationTarget.transform.rotation.eulerAngles;

            // 回転データを更新
            angle.z = rearrangingData.rotateSpeed * diff;
            // The rotation is applied only to read the resulting Euler angles. Rotate(-angle)
            // undoes it before the return, so the transform itself is left unchanged.
            rotationTarget.transform.Rotate(angle);

            // 処理の最終的に補正を加えた差分のオイラー角
            Vector3 resultEuler = rotationTarget.transform.rotation.eulerAngles;

            // For example, with autoSetAngle 45, maxCount is 8, and i runs from 0 to 8 inclusive,
            // checking 0, 45, …, 360. The 360 candidate catches z values just below 360.
            float maxCount = 360f / SingletonMonoBehaviour<GameData>.Instance.Storage.autoSetAngle;
            for (int i = 0; i <= maxCount; i++)
            {
                // Candidates are multiples of autoSetAngle. A z value within rotationShakeWidth of
                // one snaps exactly onto it.
                var snapAngle = i * SingletonMonoBehaviour<GameData>.Instance.Storage.autoSetAngle;
                // The bounds are strict. For example, with rotationShakeWidth 5, z 43 snaps to 45,
                // while z 40 is unchanged.
                if (resultEuler.z < snapAngle + SingletonMonoBehaviour<GameData>.Instance.Storage.rotationShakeWidth
                    && resultEuler.z > snapAngle - SingletonMonoBehaviour<GameData>.Instance.Storage.rotationShakeWidth)
                {
                    resultEuler.z = snapAngle;
                    break;
                }
            }

            // The callers apply the returned Euler as the target's rotation.
            rotationTarget.transform.Rotate(-angle);

            return resultEuler;
        }

        /// <summary>
        /// タップしたワールド座標を取得
        /// </summary>
        /// <returns>タップしたワールト座標</returns>
        public Vector3 TapWorldPosition()
        {
            // Needs at least one active touch, because only touch 0 is read.
            Vector3 pos = Input.GetTouch(0).position;
            // The depth is the camera's distance from z = 0, so for a camera facing along the z
            // axis the point lands on that plane.
            pos.z = Mathf.Abs(Camera.main.transform.position.z);
            return Camera.main.ScreenToWorldPoint(pos);
        }

        /// <summary>
        /// タップしたそのフレームか
        /// </summary>
        /// <returns>タップ開始したか</returns>
        public bool IsTouchStart(int touchNumber)
        {
            // Returns false before GetTouch when the index is out of range.
            if (Input.touchCount <= touchNumber) return false;

            if (Input.GetTouch(touchNumber).phase == TouchPhase.Began)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// オジェクト移動可能か
        /// </summary>
        /// <returns>可否</returns>
        public bool CanPlaceMoving()
        {
            // Moving needs exactly one touch, while two touches go to the scaling and rotation
            // streams instead.
            if (Input.touchCount == 1)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// 2点のタップ位置を取得
        /// </summary>
        /// <returns>タップ位置</returns>
        TapPositions GetTapPositions()
        {
            // Reads touches 0 and 1, so it is only called from streams already filtered to two
            // touches.
            return new TapPositions
            {
                firstPosition = Input.GetTouch(0).position,
                secondPosition = Input.GetTouch(1).position
            };
        }

        /// <summary>
        /// スケール変換可能か
        /// </summary>
        /// <returns>回転変更可能か</returns>
        bool CanChangeTransform()
        {
            // Exactly two touches; three or more count as no gesture.
            if (Input.touchCount == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// トランスフォーム変換終了可能か
        /// </summary>
        /// <returns>回転変更可能か</returns>
        bool CanStopObservableTransform()
        {
            // The exact complement of CanChangeTransform, so on any frame only one of the gesture
            // and stop streams emits.
            if (Input.touchCount != 2)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
