/*
 * Creates, places, textures and collects the word balls kept in GameData.Instance.WordBalls. Every
 * Add method first gets a ball from GetWordBall, which creates a new one until wordBallDataMax is
 * reached and then reuses a gathered one, or returns null. Each Add method then picks a random
 * point in wordBallArea and assigns a sprite before starting the ball's entry action. Gathering
 * starts from a tap, from the debug helper, or from the rate-based auto gather. Each gathered ball
 * reports back to OnGatherCallBack, which credits production, pulses the board icon and plays a
 * cleaning effect once no ball remains ungathered.
 */
using DG.Tweening;
using UniRx;
using System;
using UnityEngine;
using UnityEngine.U2D;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// しりとり玉を生成するクラス
    /// </summary>
    public class WordBallEmitter : MonoBehaviour
    {
        // Unityで設定
        [SerializeField] private GameObject wordBallPrefab = null;
        /// <summary>
        /// Parent for every spawned ball and for the cleaning effect.
        /// </summary>
        [SerializeField] private Transform parentTarget = null;
        /// <summary>
        /// Its localScale sets the spawn rectangle size and its position.y sets the vertical
        /// offset; see MakeRandomPosInArea.
        /// </summary>
        [SerializeField] private Transform wordBallArea = null;
        /// <summary>
        /// World point that gathered balls fly to.
        /// </summary>
        [SerializeField] private Transform gatherTarget = null;
        /// <summary>
        /// Icon that pulses on each gather.
        /// </summary>
        [SerializeField] private Transform boardIcon = null;
        /// <summary>
        /// Atlas that Awake reads the ball sprites from by name.
        /// </summary>
        [SerializeField] private SpriteAtlas wordAtlas = null;
        [SerializeField] private GameObject cleaningEffectPrefab = null;
        /// <summary>
        /// Passed to balls that enter from the dream path.
        /// </summary>
        [SerializeField] private AnimationCurve dreamCurve = null;

        // しりとり玉のスケールを変更する場合は、範囲スライダーの当たり判定の距離も合わせて
        // WordBallScaleMax / 2 * 2^0.5
        private static readonly float WordBallScaleMin = 0.95f;
        /// <summary>
        /// Upper bound of the random per-ball scale picked in GetWordBall.
        /// </summary>
        private static readonly float WordBallScaleMax = 1.05f;
        /// <summary>
        /// Horizontal distance a floor ball starts away from its target.
        /// </summary>
        private static readonly float WordBallFromFloorPoint = 4f;

        /// <summary>
        /// Values index wordBallSprites: Type1 to Type5 are 1 to 5, Rare is 6, and Max is 7, which
        /// is the array length.
        /// </summary>
        private enum SpriteType
        {
            None = 0,   //使われない
            Type1,
            Type2,
            Type3,
            Type4,
            Type5,
            Rare,
            Max
        }

        /// <summary>
        /// Filled once in Awake and indexed by SpriteType values or by saved texture indices.
        /// </summary>
        private Sprite[] wordBallSprites = null;
        /// <summary>
        /// Created on first need and then reused for every later cleaning effect.
        /// </summary>
        private Animator cleaningAnimator = null;
        /// <summary>
        /// Length of the cleaning animation's current state, read when the effect is created.
        /// </summary>
        private TimeSpan cleaningAnimationTime = default(TimeSpan);
        /// <summary>
        /// Holds the timer that hides the cleaning effect; the timer clears it when it fires.
        /// </summary>
        private CompositeDisposable groomingDisposables = new CompositeDisposable();
        /// <summary>
        /// Prevents a new board icon pulse from starting while one is already running.
        /// </summary>
        private bool isScaleAnimation = false;

        // しりとり玉を引力姿勢にして生成
        public WordBall AddWordBallFromTarget(Vector2 fromPos, Action<WordBall> callBack)
        {
            // Null means the pool is full and no gathered ball can be reused.
            WordBall wordBall = GetWordBall();

            if (wordBall == null)
            {
                return null;
            }

            if (wordBallArea == null)
            {
                return null;
            }

            Vector2 targetPos = GetTargetPos();
            SetWordBallTexture(wordBall);

            wordBall.ActionAddedFromTarget(fromPos, targetPos, callBack);

            return wordBall;
        }
        
        // しりとり玉を初期姿勢にして生成
        public WordBall AddWordBallFromDream(Vector2 fromPos, Action<WordBall> callBack)
        {
            WordBall wordBall = GetWordBall();

            if (wordBall == null)
            {
                return null;
            }

            if (wordBallArea == null)
            {
                return null;
            }

            Vector2 targetPos = GetTargetPos();
            // Dream balls always use the Rare sprite, which also turns on the special animation.
            SetWordBallTexture(wordBall, (int)SpriteType.Rare);

            wordBall.ActionAddedFromDream(fromPos, targetPos, callBack, dreamCurve);

            return wordBall;
        }

        // しりとり玉(地面待機中)を生成
        public WordBall AddWordBallFromFloor()
        {
            WordBall wordBall = GetWordBall();

            if (wordBall == null)
            {
                return null;
            }

            if (wordBallArea == null)
            {
                return null;
            }

            Vector2 targetPos = GetTargetPos();
            // Starts the ball on the outer side of its target. For example, a target of (-1, 0.5)
            // gives a start of (-5, 0.5), and a target of (2, 1) gives (6, 1).
            float fromPosX = (targetPos.x < 0) ? -WordBallFromFloorPoint : WordBallFromFloorPoint;
            Vector2 fromPos = targetPos + new Vector2(fromPosX, 0f);

            SetWordBallTexture(wordBall);
            wordBall.ActionAddedFromFloor(fromPos, targetPos);

            return wordBall;
        }

        // しりとり玉(地面)を生成
        public WordBall AddWordBallFloor()
        {
            WordBall wordBall = GetWordBall();

            if (wordBall == null)
            {
                return null;
            }

            if (wordBallArea == null)
            {
                return null;
            }

            SetWordBallTexture(wordBall);
            // Placed directly in the gatherable state with no entry action.
            wordBall.WordBallStatus = WordBall.Status.CanGather;
            wordBall.Position = GetTargetPos();

            // 角度を設けて表示
            float randomRotate = UnityEngine.Random.Range(0f, 360f);
            wordBall.transform.rotation = Quaternion.AngleAxis(randomRotate, Vector3.forward);

            return wordBall;
        }

        // しりとり玉を生成(セーブデータ用)
        public WordBall AddWordBallFromSaveData(int textureIndex)
        {
            // Unlike the other Add methods, this one does not check wordBallArea, and it returns
            // null when the pool has nothing to give.
            WordBall wordBall = GetWordBall();

            if (wordBall)
            {
                Vector2 targetPos = GetTargetPos();

                // Restores the saved sprite index instead of picking one at random.
                SetWordBallTexture(wordBall, textureIndex);
                wordBall.transform.position = targetPos;

                // 角度を設けて表示
                float randomRotate = UnityEngine.Random.Range(0f, 360f);
                wordBall.transform.rotation = Quaternion.AngleAxis(randomRotate, Vector3.forward);
                wordBall.WordBallStatus = WordBall.Status.CanGather;
            }

            return wordBall;
        }

        // タップしたらしりとり玉を集める
        public void GatherWordBalls(Vector2 pos)
        {
            Action<WordBall> onGatherCallBack = OnGatherCallBack;
            for (int i = 0; i < GameData.Instance.WordBalls.Count; i++)
            {

                WordBall wordBall = GameData.Instance.WordBalls[i];

                // Entries are null-checked only here; the other loops read each ball directly.
                if (wordBall == null)
                {
                    continue;
                }

                if (wordBall.WordBallStatus != WordBall.Status.CanGather)
                {
                    continue;
                }

                var ballPos = wordBall.transform.position;

                // Every gatherable ball inside the tap square is collected, so a single tap can
                // gather several balls.
                if (ContainsPointCheck(pos, ballPos))
                {
                    wordBall.ActionGater(gatherTarget.position, onGatherCallBack);
                }
            }
        }

        // しりとり玉を全部集める
        public void DebugAutoGatherWordBalls()
        {
            Action<WordBall> onGatherCallBack = OnGatherCallBack;
            for (int i = 0; i < GameData.Instance.WordBalls.Count; i++)
            {
                WordBall wordBall = GameData.Instance.WordBalls[i];

                if (wordBall.WordBallStatus != WordBall.Status.CanGather)
                {
                    continue;
                }

                // Gathers every gatherable ball regardless of position.
                wordBall.ActionGater(gatherTarget.position, onGatherCallBack);
            }
        }

        // しりとり玉を自動で集める
        public void AutoGatherWordBalls(int tapRate)
        {
            // The threshold counts both idle (None) and gatherable balls.
            int nonWordBallNum = GetCanNoneWordBallNum();
            int canGathterWordBallNum = GetCanGatherWordBallNum();

            // 総しりとり玉数が集め始める数値未満の場合
            if (nonWordBallNum + canGathterWordBallNum < GameData.Instance.Storage.autoGatherWordBallThreshold)
            {
                return;
            }

            int max = GameData.Instance.Storage.autoGatherWordBallMax;
            int min = GameData.Instance.Storage.autoGatherWordBallMin;
            // Integer division. For example, with max 10 and tapRate 3, value is 3; with min 5, it
            // is raised to 5.
            int value = max / tapRate;

            if (value < min)
            {
                value = min;
            }

            // A mask with one slot per gatherable ball: the first value slots are 1, and the
            // shuffle spreads them randomly. With 8 gatherable balls and value 5, five random
            // balls out of the eight are gathered.
            int[] nums = new int[canGathterWordBallNum];
            for (int i = 0; i < nums.Length; i++)
            {
                if (i >= value)
                {
                    break;
                }

                nums[i] = 1;
            }

            nums = Utility.Shuffle(nums);

            Action<WordBall> onGatherCallBack = OnGatherCallBack;
            int counter = 0;

            for (int i = 0; i < GameData.Instance.WordBalls.Count; i++)
            {
                WordBall wordBall = GameData.Instance.WordBalls[i];

                if (wordBall.WordBallStatus != WordBall.Status.CanGather)
                {
                    continue;
                }

                // counter advances once per gatherable ball, so the mask lines up with the count
                // taken above.
                if (nums[counter] == 1)
                {
                    wordBall.ActionGater(gatherTarget.position, onGatherCallBack);
                }

                counter++;
            }
        }

        // 集められる状態のしりとり玉の数を取得
        public int GetCanGatherWordBallNum()
        {
            // Counts balls that are ready to be gathered.
            int result = 0;

            for (int i = 0; i < GameData.Instance.WordBalls.Count; i++)
            {
                if (GameData.Instance.WordBalls[i].WordBallStatus == WordBall.Status.CanGather)
                {
                    result++;
                }
            }

            return result;
        }

        // 集められる状態でなしりとり玉の数を取得
        public int GetCanNoneWordBallNum()
        {
            // Counts balls in the None state.
            int result = 0;

            for (int i = 0; i < GameData.Instance.WordBalls.Count; i++)
            {
                if (GameData.Instance.WordBalls[i].WordBallStatus == WordBall.Status.None)
                {
                    result++;
                }
            }

            return result;
        }

        // 集められていないしりとり玉の数を取得
        public int GetActiveWordBallNum()
        {
            // Counts every ball that is not yet gathered, whatever its other state.
            int result = 0;

            for (int i = 0; i < GameData.Instance.WordBalls.Count; i++)
            {
                if (GameData.Instance.WordBalls[i].WordBallStatus != WordBall.Status.IsGathered)
                {
                    result++;
                }
            }

            return result;
        }

        private void Awake()
        {
            wordBallSprites = new Sprite[(int)SpriteType.Max];
            for (int i = 0; i < wordBallSprites.Length; i++)
            {
                // Index 0 reads "word00", indices 1 to 5 read "word01" to "word05", and index 6
                // reads "word_special".
                var spriteName = (i == (int)SpriteType.Rare) ? "word_special" : $"word{i:d2}";
                wordBallSprites[i] = wordAtlas.GetSprite(spriteName);
            }
        }

        private bool ContainsPointCheck(Vector2 tapPoint, Vector2 targetPos)
        {
            // Hit area is a square 3 units wide centered on the tap, with strict bounds. For a tap
            // at (0, 0), a ball at (1.4, -1) is inside and a ball at (1.5, 0) is not.
            float rightX = tapPoint.x + 1.5f;
            float leftX = tapPoint.x - 1.5f;
            float upY = tapPoint.y + 1.5f;
            float downY = tapPoint.y - 1.5f;

            if (targetPos.x < rightX && targetPos.x > leftX && targetPos.y < upY && targetPos.y > downY)
            {
                return true;
            }

            return false;
        }

        private void OnGatherCallBack(WordBall wordBall)
        {
            // Credits the ball's production before any visual feedback.
            GameRulesData.Instance.GatherProduction(wordBall.Production, wordBall.ProductionType);

            if (isScaleAnimation == false)
            {
                isScaleAnimation = true;

                var seq = DOTween.Sequence();
                seq.SetEase(Ease.InSine);
                // Pulse runs 1.3, then 0.8, then 1.0 over 0.07 s in total.
                seq.Append(boardIcon.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.05f));
                seq.Append(boardIcon.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.01f));
                seq.Append(boardIcon.DOScale(new Vector3(1f, 1f, 1f), 0.01f));
                seq.OnComplete(() =>
                {
                    seq.Complete();
                    isScaleAnimation = false;
                });
            }

            // Zero means every ball in the list is gathered, so the cleaning effect plays.
            if (GetActiveWordBallNum() == 0)
            {
                if (cleaningAnimator == null)
                {
                    var obj = Instantiate(cleaningEffectPrefab, parentTarget);
                    cleaningAnimator = obj.GetComponent<Animator>();

                    // Reads the current state length on layer 0 right after creation and uses it
                    // as the display time.
                    var stateInfo = cleaningAnimator.GetCurrentAnimatorStateInfo(0);
                    cleaningAnimationTime = TimeSpan.FromSeconds(stateInfo.length);
                }

                cleaningAnimator.gameObject.SetActive(true);

                Observable
                    .Timer(cleaningAnimationTime)
                    .Subscribe(_ =>
                    {
                        cleaningAnimator.gameObject.SetActive(false);
                        // Clearing disposes the timer subscription, which leaves the container
                        // empty for the next effect.
                        groomingDisposables.Clear();
                    })
                    .AddTo(groomingDisposables);
            }
        }

        private WordBall GetWordBall()
        {
            WordBall getWordBall = null;

            // Below the cap, a new ball is created and added to the shared list; at the cap, the
            // first gathered ball in list order is reset and reused.
            if (GameData.Instance.WordBalls.Count < GameData.Instance.Storage.wordBallDataMax)
            {
                var obj = Instantiate(wordBallPrefab, parentTarget);
                getWordBall = obj.GetComponent<WordBall>();
                getWordBall.CreateDebugText();
                getWordBall.ResetWordBall();
                GameData.Instance.WordBalls.Add(getWordBall);
            }
            else
            {
                foreach (var wordBall in GameData.Instance.WordBalls)
                {
                    if (wordBall.WordBallStatus == WordBall.Status.IsGathered)
                    {
                        wordBall.ResetWordBall();
                        getWordBall = wordBall;
                        break;
                    }
                }
            }

            if (getWordBall != null)
            {
                // Each ball gets a uniform random scale between 0.95 and 1.05.
                var scale = UnityEngine.Random.Range(WordBallScaleMin, WordBallScaleMax);
                getWordBall.transform.localScale = new Vector3(scale, scale, 1f);
            }

            // なければnullを返して生成しない
            return getWordBall;
        }

        //エリア内の任意の位置を取得
        private Vector2 GetTargetPos()
        {
            return MakeRandomPosInArea(wordBallArea);
        }

        //エリア内の任意の位置を走査
        private Vector2 MakeRandomPosInArea(Transform area)
        {
            Vector3 pos = Vector3.zero;

            // Random x is centered on 0, not on the area's x position. For example, localScale (6,
            // 4) with position.y 2 gives x in [-3, 3] and y in [0, 4].
            float adjustX = area.localScale.x / 2;
            float adjustY = area.localScale.y / 2;

            pos.x = UnityEngine.Random.Range(adjustX * -1f, adjustX);
            pos.y = UnityEngine.Random.Range(adjustY * -1f, adjustY);

            //エリア分上下にずらす
            pos.y += area.position.y;

            return pos;
        }

        private void SetWordBallTexture(WordBall wordBall, int textureIndex = -1)
        {
            if (textureIndex == -1)
            {
                // Integer Random.Range excludes its upper bound, so this picks 1 to 5 (Type1 to
                // Type5) and never Rare.
                textureIndex = UnityEngine.Random.Range((int)SpriteType.Type1, (int)SpriteType.Max - 1);
            }

            var sprite = wordBallSprites[textureIndex];
            wordBall.SetSprite(sprite);

            var isSpecial = (textureIndex == (int)SpriteType.Rare);
            wordBall.SetWordBallAnimation(isSpecial);
            // Stored on the ball so that AddWordBallFromSaveData can restore the same sprite
            // later.
            wordBall.TextureIndex = textureIndex;
        }
    }
}
