/*
 * Places a character and keeps it drawn in the right order. The root transform holds the world
 * position, while the child `transformTarget` gets the rotation, a uniform scale and a local
 * offset along its rotated up axis. The selection frame copies that rotation and offset and sizes
 * itself from the same scale. Whenever the root's y position or the child's y scale changes,
 * `SetSortingOrder` recomputes the sorting group's order from a y value that includes the pivot
 * difference.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UniRx;

namespace TelvaBex.PandaInu
{
    // パンダのキャラクターのポイント
    public class CharacterPoint : MonoBehaviour
    {
        // キャラクターのトランスフォームplayerPointの子に入れる物
        [SerializeField] private Transform transformTarget;
        // Spriteのレンダラ
        [SerializeField] private SpriteRenderer charaSprite;
        // 色を変更するスプライト
        [SerializeField] private SpriteRenderer[] changeColorSprites;
        // 選択された時のフレーム
        [SerializeField] private SpriteRenderer selectFrame;
        // タップで選択するエリア
        [SerializeField] private GameObject tapPoint;
        // キャラクターの画像のソート
        [SerializeField] private SortingGroup sortingGroup;

        // 回転するときの支点
        [SerializeField] private float pivotMoveRate = 5f;

        // 左右を向く角度
        private static readonly float AutoSetAngle = 90f;

        // 切り替え時の震える幅
        private static readonly float ShakeWidth = 2.5f;

        /// <summary>
        /// Multiplier from scale to frame size: a scale x of 1.5 gives a 15 by 15 frame.
        /// </summary>
        private int spriteDigit = 10;

        public Transform TargetTransform
        {
            get { return this.transformTarget; }
        }

        public Vector3 TargetScale
        {
            get { return this.transformTarget.transform.localScale; }
            set 
            {
                // Only `value.x` is used, so the scale stays uniform: setting (2, 3, 1) yields (2,
                // 2, 2).
                this.transformTarget.localScale = Vector3.one * value.x;
                this.selectFrame.size = Vector2.one * value.x * this.spriteDigit;
            } 
        }
        public Quaternion TargetRotation
        {
            get { return this.transformTarget.transform.rotation; }
            set 
            { 
                this.transformTarget.rotation = value;
                this.selectFrame.transform.rotation = value;
            }
        }

        public int GetSortingLayerNumber()
        {
            return this.sortingGroup.sortingOrder;
        }

        /// <summary>
        /// Position, rotation and scale are applied in that order, but the pivot offset is not
        /// recomputed here; call `SetPivotPosition` afterwards if the offset should follow the new
        /// rotation and scale.
        /// </summary>
        public void SetTargetTransform(Vector3 pos, Vector3 eulerAngle, Vector3 scale)
        {
            this.transform.position = pos;
            this.TargetRotation = Quaternion.Euler(eulerAngle);
            this.TargetScale = scale;
        }

        public void SetPivotPosition()
        {
            // The offset is the rotated up vector times `pivotMoveRate` times the scale: with rate
            // 5 and scale 2 it is (0, 10, 0) unrotated, and (-10, 0, 0) after a 90° turn about z.
            var dif = TargetRotation * Vector3.up * pivotMoveRate * TargetScale.x;
            this.transformTarget.localPosition = dif;
            this.selectFrame.transform.localPosition = dif;
        }

        public Vector3 GetTapAreaScale()
        {
            return this.tapPoint.transform.localScale;
        }

        // 回転中心点の位置の差
        public Vector3 GetRotatePivotDifferencePosition()
        {
            var difRot = this.TargetRotation * Vector3.up * pivotMoveRate * TargetScale.x;
            // Right after `SetPivotPosition` this is zero; it is nonzero only if rotation, scale
            // or local position changed since then.
            return this.transformTarget.localPosition - difRot;
        }

        // 左右2つ目への画像差
        public Vector3 GetPivotDifferencePosition()
        {
            // The subtraction uses the unrotated up vector: after `SetPivotPosition` with a 90° z
            // turn, scale 1 and rate 5, the result is (-5, 0, 0) - (0, 5, 0) = (-5, -5, 0).
            return this.transformTarget.localPosition - Vector3.up * pivotMoveRate * TargetScale.x;
        }

        // 画像表示
        public void SetEnebleCharaSprite(bool enable)
        {
            this.charaSprite.enabled = enable;
        }

        // 画像変更
        public void SetCharaSprite(Sprite sprite)
        {
            this.charaSprite.sprite = sprite;
        }

        // 画像の色変更
        public void SetCharaSpriteColor(Color color)
        {
            for(int i = 0; i < this.changeColorSprites.Length; i++)
            {
                this.changeColorSprites[i].color = color;
            }
        }

        // 選択中表示
        public void SetEnebleSelectFrame(bool enable)
        {
            this.selectFrame.enabled = enable;
        }

        // タップエリア処理
        public void SetEnableTapPoint(bool enable)
        {
            this.tapPoint.SetActive(enable);
        }

        private void Start()
        {
            // Both watchers are polled each frame and disposed with this component; a change in
            // rotation or in the local offset alone does not trigger a recompute.
            this.transform.ObserveEveryValueChanged(x => x.position.y)
                .Subscribe(_ => SetSortingOrder())
                .AddTo(this);

            this.transformTarget.ObserveEveryValueChanged(x => x.localScale.y)
                .Subscribe(_ => SetSortingOrder())
                .AddTo(this);
        }

        private void SetSortingOrder()
        {
            // Sorting uses the world y shifted by the pivot difference rather than the root's y
            // alone.
            var dif = this.transform.position + GetPivotDifferencePosition();
            this.sortingGroup.sortingOrder = Utility.CalcSortingOrder(dif.y);
        }
    }
}
