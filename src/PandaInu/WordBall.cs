/*
 * Animates a collectible word ball through its life. It is launched from a tap, a dream or onto
 * the floor, becomes gatherable when the launch ends, then jumps to a gather target and hides
 * itself. Status tracks the phase from None through CanGather and Gathering to IsGathered, and
 * ResetWordBall returns a used ball to None and reactivates it. DOTween sequences drive the
 * movement, and their completion callbacks hand the ball back to the caller.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UniRx;
using TMPro;
using BigInteger = System.Numerics.BigInteger;

namespace TelvaBex.PandaInu
{
    public class WordBall : MonoBehaviour
    {
        [SerializeField] UnityEngine.Rendering.SortingGroup sortingGroup = null;
        [SerializeField] SpriteRenderer wordBallSprite = null;
        [SerializeField] SpriteRenderer flashSprite = null;
        [SerializeField] Animator animator = null;

        /// <summary>
        /// Created only by CreateDebugText; it stays null otherwise.
        /// </summary>
        TextMeshPro textMesh;

        /// <summary>
        /// Indexed by the production type's int value in SetProduction.
        /// </summary>
        Color[] debugTextColors = new Color[] { Color.white, Color.red, Color.green, Color.magenta, Color.blue };

        /// <summary>
        /// While this is false, CreateDebugText returns at once and textMesh stays null, so
        /// SetProduction only stores the values.
        /// </summary>
        public static readonly bool IsEnableDebugText = false;

        static readonly int DefaultOrderInLayer   = 1000;

        static readonly float RotateMin     = 0.0f;
        static readonly float RotateMax     = 180.0f;
        static readonly float JumpLength    = 0.24f;
        static readonly float EndAnimationTime = 0.25f;

        /// <summary>
        /// Set to CanGather when a launch ends, to Gathering when the gather starts and to
        /// IsGathered when it ends.
        /// </summary>
        Status status = Status.None;

        BigInteger production = 0;
        GameDataStorage.ProductionType productionType;

        int textureIndex = 0;

        public enum Status
        {
            None,
            CanGather,
            Gathering,
            IsGathered
        }

        public Status WordBallStatus
        {
            get { return status; }
            set { status = value; }
        }

        public BigInteger Production
        {
            get { return production; }
            set { production = value; }
        }

        public GameDataStorage.ProductionType ProductionType
        {
            get { return productionType; }
            set { productionType = value; }
        }

        public Vector2 Position { get { return transform.position; } set { transform.position = value; } }

        public int TextureIndex { get { return textureIndex; } set { textureIndex = value; } }

        public void SetOrderInLayer(int priority)
        {
            sortingGroup.sortingOrder = priority;
        }

        public void SetSprite(Sprite sprite)
        {
            wordBallSprite.sprite = sprite;
        }

        public void SetWordBallAnimation(bool enable)
        {
            animator.enabled = enable;
            flashSprite.enabled = enable;
        }

        /// <summary>
        /// Restores the defaults changed by the animations and by gathering, which deactivates the
        /// ball.
        /// </summary>
        public void ResetWordBall()
        {
            status = Status.None;
            transform.rotation = Quaternion.identity;
            sortingGroup.sortingOrder = DefaultOrderInLayer;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// タップ位置から発生する単語球              
        /// </summary>
        public void ActionAddedFromTarget(Vector2 fromPos, Vector2 toPos, Action<WordBall> action)
        {

            // 1 when the target lies left of the start, otherwise -1, including equal x.
            int sideFlag = (toPos.x < fromPos.x) ? 1 : -1;

            // 回転移動量
            float rotateAmount = UnityEngine.Random.Range(RotateMin, RotateMax);
            // Maps the random rotation onto 0 to 2; for example, 45 degrees gives 0.5, a 0.12
            // sideways jump offset and a 0.125 second settle time.
            float lerpValue = rotateAmount / (RotateMax / 2.0f);

            // ジャンプ移動距離
            Vector2 jumpPos = toPos + new Vector2(sideFlag * (JumpLength * lerpValue), 0.0f);

            // 終着回転値
            Vector3 rotate = Vector3.zero;
            rotate.z = sideFlag * rotateAmount;

            // Higher starts jump higher and longer; for example, a start at y 2 gives power 3 and
            // duration 1.14 seconds.
            float jumpPower = 2.0f;
            float duration = 1.0f;
            if (fromPos.y > 0.0f)
            {
                jumpPower += fromPos.y * 0.5f;
                duration = 1.0f + fromPos.y * 0.07f;
            }

            transform.position = fromPos;

            float animationTime = EndAnimationTime * lerpValue;

            // 放出アニメーション＞スタートポイントに移動アニメーションの順
            Sequence sequence = DOTween.Sequence();
            sequence.SetEase(Ease.InSine);
            sequence.Append(
               transform.DOLocalJump(jumpPos, jumpPower, 0, duration)
            );
            // The ball lands at the offset jump point. Its status is set before the callback so
            // the caller already sees it gatherable, and it then slides back to toPos while
            // turning to its final angle.
            sequence.OnComplete(() =>
            {
                status = Status.CanGather;
                action(this);
                sequence.Complete();

                transform.DOMove(toPos, animationTime);
                transform.DORotate(rotate, animationTime);
            });
        }

        /// <summary>
        /// Same flow as ActionAddedFromTarget, but with a world-space jump of fixed power 7 and 2
        /// seconds, eased by the supplied curve.
        /// </summary>
        public void ActionAddedFromDream(Vector2 fromPos, Vector2 toPos, Action<WordBall> action, AnimationCurve curve)
        {
            int sideFlag = (toPos.x < fromPos.x) ? 1 : -1;

            // 回転移動量
            float rotateAmount = UnityEngine.Random.Range(RotateMin, RotateMax);
            float lerpValue = rotateAmount / (RotateMax / 2.0f);

            // ジャンプ移動距離
            Vector2 jumpPos = toPos + new Vector2(sideFlag * (JumpLength * lerpValue), 0.0f);

            // 終着回転値
            Vector3 rotate = Vector3.zero;
            rotate.z = sideFlag * rotateAmount;

            transform.position = fromPos;

            float animationTime = EndAnimationTime * lerpValue;

            // 放出アニメーション＞スタートポイントに移動アニメーションの順
            Sequence sequence = DOTween.Sequence();
            sequence.SetEase(curve);
            sequence.Append(
               transform.DOJump(jumpPos, 7.0f, 1, 2.0f)
            );
            sequence.OnComplete(() =>
            {
                status = Status.CanGather;
                action(this);
                sequence.Complete();

                transform.DOMove(toPos, animationTime);
                transform.DORotate(rotate, animationTime);
            });
        }

        /// <summary>
        /// 床に置く単語球
        /// </summary>
        public void ActionAddedFromFloor(Vector2 fromPos, Vector2 toPos)
        {
            int sideFlag = (toPos.x < fromPos.x) ? 1 : -1;

            Vector3 rotate = Vector3.zero;
            // One full turn plus a random 0 to 360 degrees; FastBeyond360 lets the rotation pass
            // 360 instead of taking the shortest path.
            float noiseRotate = UnityEngine.Random.Range(0.0f, 360.0f);
            rotate.z = sideFlag * (360.0f + noiseRotate);

            transform.position = fromPos;

            // 放出アニメーション＞スタートポイントに移動アニメーションの順
            Sequence sequence = DOTween.Sequence();
            sequence.SetEase(Ease.Linear);

            sequence.Append(this.transform.DOMove(toPos, 2.0f));
            sequence.Join(this.transform.DORotate(rotate, 2.0f, RotateMode.FastBeyond360));

            sequence.OnComplete(() =>
            {
                status = Status.CanGather;
                sequence.Complete();
            });
        }

        /// <summary>
        /// Jumps the ball to a slightly jittered target; when done it marks itself gathered, calls
        /// back and deactivates, so ResetWordBall is needed before reuse.
        /// </summary>
        public void ActionGater(Vector2 target, Action<WordBall> callBack)
        {
            status = Status.Gathering;

            // The horizontal offset is within plus or minus 0.25 and the jump height is between 3
            // and 4.
            float noisePosX = UnityEngine.Random.Range(-0.25f, 0.25f);
            float noise = UnityEngine.Random.Range(3.0f, 4.0f);
            target.x += noisePosX;

            Sequence sequence = DOTween.Sequence();
            sequence.SetEase(Ease.InCirc);
            sequence.Append(
               transform.DOLocalJump(target, noise, 1, 1.0f)
            );
            sequence.OnComplete(() =>
            {
                status = Status.IsGathered;
                callBack(this);
                gameObject.SetActive(false);
                sequence.Complete();
            });
        }

        public void SetProduction(BigInteger setProduction, GameDataStorage.ProductionType type)
        {
            Production = setProduction;
            ProductionType = type;

            // The text updates only when the debug text exists.
            if (textMesh != null)
            {
                textMesh.text = Utility.ToCommaValueStr(setProduction);
                textMesh.color = debugTextColors[(int)type];
            }
        }

        /// <summary>
        /// Adds a child TextMeshPro whose visibility follows GameData.IsShowWordBallAmount.
        /// </summary>
        public void CreateDebugText()
        {
            if (!IsEnableDebugText) return;

            GameObject productionTextObject = new GameObject("ProductionText");
            productionTextObject.transform.parent = transform;
            productionTextObject.transform.localPosition = Vector3.zero;
            textMesh = productionTextObject.AddComponent<TextMeshPro>();
            textMesh.fontSize = 2.4f;
            textMesh.alignment = TextAlignmentOptions.Midline;
            textMesh.gameObject.SetActive(GameData.Instance.IsShowWordBallAmount.Value);
            // AddTo ties the subscription to this component, so it is disposed when the ball is
            // destroyed.
            GameData.Instance.IsShowWordBallAmount.Subscribe(_ => 
            { 
                textMesh.gameObject.SetActive(GameData.Instance.IsShowWordBallAmount.Value); 
            }).AddTo(this);
        }
    }
}
