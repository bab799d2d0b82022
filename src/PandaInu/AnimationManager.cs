/*
 * Drives the main character pair, the friend characters and their word balls, choosing between
 * idle, tap and special animations. Start waits one frame, then builds the four animation helpers
 * from GameData's prefab data and subscribes to clothes changes, friend ownership and two
 * per-frame timers; public calls that touch the helpers need that frame to have passed.
 * isTapTimeCount and isSpecialAnimation gate each other: a tap plays for one second with its speed
 * falling to zero and then restores what it replaced, while a special animation ends after five
 * seconds spent outside taps.
 */
namespace TelvaBex.PandaInu
{
	using DG.Tweening;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Rendering;
	using UniRx;
	using UniRx.Triggers;

	public class AnimationManager : MonoBehaviour
	{
		public enum PandaAnimation
		{
			Idle01,
			Idle02,
			Idle03,
			Excite01,
			Excite02,
			Speech01,
			Speech02,
			Speech03,

		}

		/// <summary>
		/// Each member's numeric value is the tap animation index given to tapAnimations, and
		/// non-idle tag names are parsed into it, so names and order must match.
		/// </summary>
		public enum TapAnimationType
		{
			Stroke,
			Eat,
			Drink,
			Toilet,
			Bed,
			SpecoalStroke
		}

		public enum ParentType
        {
			Chara,
			Friend
        }


        /// <summary>
        /// Slot numbers passed to charaIdleAnimation to pick which character is shown, hidden or
        /// scheduled.
        /// </summary>
        public static readonly int PandaIndex = 0;
		public static readonly int UmekitiIndex = 1;
		public static readonly int PandaIdleMaxNumber = 5;
        public static readonly float CharaAnimationSpeed = 0.25f;
        public static readonly float FriendAnimationSpeed = 0.25f;

		/// <summary>
		/// Offset added in StartOmenAnimation, so animationNum 2 schedules animation 7.
		/// </summary>
		private static readonly int SpeechAnuimationNumber = 5;

		[SerializeField]
		private WordBallControl wordBallControl;
		[SerializeField]
        private Transform charaParent;
        [SerializeField]
        private SortingGroup charaSortingGroup;
        [SerializeField]
        private Transform[] friendParents;
        [SerializeField]
		private SortingGroup[] friendSortingGroups;
        [SerializeField]
		private AnimationInitializeData idleData;
        [SerializeField]
		private AnimationInitializeData friendData;

		private CharaIdleAnimation charaIdleAnimation;
		private FriendIdleAnimation friendIdleAnimation;
		private TapAnimations tapAnimations;
		private SpecialAnimation specialAnimation;

		private TapAnimationType tapAnimationType;
		private int tapAnimationNumber;
		/// <summary>
		/// Length of a tap animation in seconds; it also sets how fast the tap's playback speed
		/// falls.
		/// </summary>
		private float tapTimeUp = 1f;
		private bool isTapTimeCount;
		private float tapTimer;

		/// <summary>
		/// Seconds outside taps that a special animation lasts before the idle animations return.
		/// </summary>
		private float specialIdleTimeUp = 5f;
		private float specialTimer;
		private bool isSpecialAnimation;

        private CompositeDisposable friendCreateCompositeDisposable = new CompositeDisposable();
        private CompositeDisposable charaClothesCompositeDisposable = new CompositeDisposable();

		public bool IsTapTimeCount { get { return isTapTimeCount; } }
		public bool IsSpecialAnimations { get { return isSpecialAnimation; } }

		/// <summary>
		/// During a tap, returns the point of the playing tap animation; otherwise returns the idle
		/// animation's point.
		/// </summary>
		public Transform GetAnimationWordBallPoint()
        {
            if (isTapTimeCount)
            {
                return tapAnimations.GetWordPosition(tapAnimationNumber);
            }


            return charaIdleAnimation.GetWordPosition();
        }

        /// <summary>
        /// Tags other than Excite01 and Excite02 add no word balls; the interval comes from the
        /// stored settings.
        /// </summary>
        public void StartExciteWordBall(string animationTag)
        {
			if(animationTag == "Excite01")
            {
                wordBallControl.AddExciteWordBalls(GetAnimationWordBallPoint(),SingletonMonoBehaviour<GameData>.Instance.Storage.excite01Interval);
                return;
            }

            if (animationTag == "Excite02")
            {
                wordBallControl.AddExciteWordBalls(GetAnimationWordBallPoint(), SingletonMonoBehaviour<GameData>.Instance.Storage.excite02Interval);
                return;
            }
        }

		public void OnClickCharacter()
		{
			// Reset before the guards, so tapping again during a tap restarts its one-second
			// countdown and brings the speed back to about 1.
			tapTimer = 0f;

			if (isTapTimeCount)
			{
				return;
			}

			// A tap is ignored while a tap, idle or special fade is in progress.
			if (tapAnimations.IsTapFadeAnimation(this.tapAnimationNumber))
			{
				return;
			}

			if(charaIdleAnimation.IsFadeAnimation())
			{
				return;
			}

            if (specialAnimation.IsFadeAnimation())
            {
                return;
            }

            isTapTimeCount = true;

			var tapAnimationType = TapAnimationType.Stroke;

            // isSpecialAnimation stays true, so the special timer resumes once the tap ends.
            if (isSpecialAnimation)
            {
                tapAnimationType = TapAnimationType.SpecoalStroke;
                specialAnimation.HideSpecialAnimation();
            }
            else
            {
                // The second slot's current tag picks the reaction; a tag that is not an idle,
                // Toilet or TapAnimationType member name makes Enum.Parse throw.
                var name = charaIdleAnimation.GetAnimationTag(UmekitiIndex);

                if (name.Contains("Idle"))
                {
                    tapAnimationType = TapAnimationType.Stroke;
                }
                else if(name == "Toilet")
                {
                    tapAnimationType = TapAnimationType.Toilet;
                }
                else
                {
                    tapAnimationType = (TapAnimationType)System.Enum.Parse(typeof(TapAnimationType), name);
                }

                // Stroke and Toilet hide both slots; other reactions hide only the first slot and
                // leave the second as it is.
                if (tapAnimationType == TapAnimationType.Stroke || tapAnimationType == TapAnimationType.Toilet)
                {
                    charaIdleAnimation.AllHide();
                }
                else
                {
                    charaIdleAnimation.Hide(PandaIndex);
                }
            }


			var tapAnimationNumber = (int)tapAnimationType;
			tapAnimations.ShowTapAnimation(tapAnimationNumber);

			this.tapAnimationNumber = tapAnimationNumber;
			this.tapAnimationType = tapAnimationType;
		}

        /// <summary>
        /// Starts only when no special or tap animation is running and no idle fade is in progress.
        /// </summary>
        public void StartSpecialAnimation()
        {
            if (isSpecialAnimation)
            {
                return;
            }

            if (isTapTimeCount)
            {
                return;
            }

            if (charaIdleAnimation.IsFadeAnimation())
            {
                return;
            }

            isSpecialAnimation = true;

            charaIdleAnimation.AllHide();
            specialAnimation.ShowSpecialAnimation();

        }

        /// <summary>
        /// Rebuilds friends and reapplies placement and sorting orders from GameData; a running
        /// special animation is set to end on the next frame.
        /// </summary>
        public void AnimationRemake()
        {
            // パネル内フレンドオブジェクト再生成
            friendIdleAnimation.FriendCharacterRemake();

            for (var index = 0; index < friendSortingGroups.Length; index++)
            {
                // Friend sorting groups match FriendPlacementDataArray by position.
                friendSortingGroups[index].sortingOrder = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray[index].SortingLayerNumber;
            }
            
            // ぱんだいぬアニメーション位置修正
            charaParent.position = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.Position;
            charaParent.rotation = Quaternion.Euler(SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.EulerAngle);
            charaParent.localScale = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.Scale;

            charaSortingGroup.sortingOrder = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.SortingLayerNumber;

            if (isSpecialAnimation)
            {
                specialTimer = specialIdleTimeUp;
            }

            // The second slot is shown, or kept active at alpha zero, according to the placement
            // data.
            if (SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled)
            {
                charaIdleAnimation.Show(UmekitiIndex);
            }
            else
            {
                charaIdleAnimation.HideWithActive(UmekitiIndex);
            }
            
        }

        public void DebugRemake()
        {
            friendIdleAnimation.FriendCharacterRemake();

            for (var index = 0; index < SingletonMonoBehaviour<GameData>.Instance.FriendDataArray.Length; index++)
            {
                if (SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[index].Have.Value)
                {
                    friendIdleAnimation.CreateFriendCharacter(index);
                }
            }
        }

        /// <summary>
        /// During a tap or a special animation, setting its timer to the limit ends it on the next
        /// frame; otherwise the second slot switches to the given animation at once.
        /// </summary>
        public void DebugStarSelectAnimation(int nextAnimationNumber)
        {
            if (isTapTimeCount)
            {
                tapTimer = tapTimeUp;

                return;
            }

            if (isSpecialAnimation)
            {
                specialTimer = specialIdleTimeUp;

                return;
            }

            if (charaIdleAnimation.IsFadeAnimation())
            {
                return;
            }

            charaIdleAnimation.SetNextAnimationTime(UmekitiIndex,0f,nextAnimationNumber);
        }

        public void StartOmenAnimation(int animationNum)
        {
            var setAnimationNumber = animationNum + SpeechAnuimationNumber;
            charaIdleAnimation.SetNextAnimationTime(PandaIndex,0f,setAnimationNumber);
        }

        /// <summary>
        /// The instance comes back hidden and transparent from CharacterInitialize, so the caller
        /// has to Show it.
        /// </summary>
        public AnimationControl CreateCharacter(GameObject charaPrefab,AnimationManager.ParentType parentType,int friendPointNum = 0)
        {
            var currentParent = GetCharacterParent(parentType, friendPointNum);

            var animationControl = Instantiate(charaPrefab, currentParent).GetComponent<AnimationControl>();

            animationControl.CharacterInitialize();

            return animationControl;
        }

        /// <summary>
        /// Moves the chosen parent to its GameData placement before use; for Friend, parentNum
        /// indexes friendParents, friendSortingGroups and FriendPlacementDataArray alike.
        /// </summary>
        private Transform GetCharacterParent(AnimationManager.ParentType parentType,int parentNum)
		{
			switch (parentType)
			{
                case ParentType.Chara:
                    var charaPlacement = SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray;
                    charaParent.position = charaPlacement.Position;
                    charaParent.rotation = Quaternion.Euler(charaPlacement.EulerAngle);
                    charaParent.localScale = charaPlacement.Scale;
                    charaSortingGroup.sortingOrder = charaPlacement.SortingLayerNumber;
                    return charaParent;

                case ParentType.Friend:
                    var friendParent = friendParents[parentNum];
                    var friendPlacement = SingletonMonoBehaviour<GameData>.Instance.FriendPlacementDataArray[parentNum];

                    friendParent.position = friendPlacement.Position;
                    friendParent.rotation = Quaternion.Euler(friendPlacement.EulerAngle);
                    friendParent.localScale = friendPlacement.Scale;
                    friendSortingGroups[parentNum].sortingOrder = friendPlacement.SortingLayerNumber;

                    return friendParents[parentNum];
                default:
                    return charaParent;
            }

		}

        private void SetObservableFriendCreate()
        {
            // Clearing first keeps a repeat call from stacking duplicate subscriptions.
            friendCreateCompositeDisposable.Clear();

            for (var index = 0; index < SingletonMonoBehaviour<GameData>.Instance.Storage.friendValidMax; index++)
            {
                // ラムダ式でのループ干渉防止
                var friendNum = index;

                // Skip(1) drops the first value delivered on subscribing, and Select rereads
                // Have.Value, so a friend is created each later time ownership turns true.
                SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[friendNum].Have
                    .Skip(1)
                    .Select(have => SingletonMonoBehaviour<GameData>.Instance.FriendDataArray[friendNum].Have.Value)
                    .Where(have => have)
                    .Subscribe(have =>
                    {
                        friendIdleAnimation.CreateFriendCharacter(friendNum);
                    })
                    .AddTo(friendCreateCompositeDisposable);
               
            }
        }

        private void SetObservableCharaClothes()
        {
            charaClothesCompositeDisposable.Clear();

            // Each change of the clothes index refreshes the sprite meshes of the idle, tap and
            // special animation sets.
            SingletonMonoBehaviour<GameData>.Instance.CurrentClothesArrayIndex
                .Subscribe(_ =>
                {                   
                    charaIdleAnimation.SetAllCharaSpriteMesh();
                    tapAnimations.SetAllCharaSpriteMesh();
                    specialAnimation.SetAllCharaSpriteMesh();
                })
                .AddTo(charaClothesCompositeDisposable);
        }

        void Start()
		{
			// AddTo(this) drops the deferred setup if the object is destroyed before the next
			// frame.
			Observable.NextFrame().
				Subscribe(_ =>
				{
					
					// 設定とInitializeの都合でこの位置にnew
					charaIdleAnimation = new CharaIdleAnimation();
					friendIdleAnimation = new FriendIdleAnimation();
					tapAnimations = new TapAnimations();
                    specialAnimation = new SpecialAnimation();

                    var prefabData = SingletonMonoBehaviour<GameData>.Instance.Storage.animationPrefabData;
                    
					// Initialize comes before the subscriptions below, whose callbacks call into
					// these helpers.
					charaIdleAnimation.Initialize(idleData, prefabData.charaData);
					friendIdleAnimation.Initialize(friendData, prefabData.friendData);
					tapAnimations.Initialize(this, prefabData.charaTapData);
                    specialAnimation.Initialize(this, prefabData.specialData);

                    SetObservableCharaClothes();
                    SetObservableFriendCreate();
                    SetObservableTapAnimation();
                    SetSpecialTime();
				})
				.AddTo(this);
		}

        private void OnDestroy()
        {
            // The animation objects are still null if destroyed before the next frame.
            friendIdleAnimation?.AnimationDisposableClear();
            charaIdleAnimation?.AnimationDisposableClear();
            // The Update subscriptions end with the object through AddTo(this); these two
            // composites are cleared here instead.
            friendCreateCompositeDisposable.Clear();
            charaClothesCompositeDisposable.Clear();
        }

        /// <summary>
        /// Each frame of a tap, speed falls linearly from 1 to 0 over tapTimeUp; at tapTimer 0.25
        /// the speed is 0.75.
        /// </summary>
        private void SetObservableTapAnimation()
		{
			this.UpdateAsObservable()
				.Where(_ => isTapTimeCount)
				.Subscribe(_ =>
				{
					tapTimer += Time.deltaTime;

					var tmpSpeed = 1 / tapTimeUp;

					var speed = 1f - tapTimer * tmpSpeed;
					speed = Mathf.Clamp01(speed);

					tapAnimations.SetAnimationSpeed(speed, tapAnimationNumber);

					if (tapTimer < tapTimeUp)
					{
						return;
					}


					// Once time is up, restores what the tap replaced: both slots for Stroke and
					// Toilet, the special animation for a special stroke, otherwise the first
					// slot.
					if (tapAnimationType == TapAnimationType.Stroke || tapAnimationType == TapAnimationType.Toilet)
					{
                        // With the second character disabled in placement data, the second slot
                        // stays active at alpha zero.
                        if (!SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled)
                        {
                            charaIdleAnimation.Show(PandaIndex);
                            charaIdleAnimation.HideWithActive(UmekitiIndex);
                        }
                        else
                        {
                            charaIdleAnimation.AllShow();
                        }
					}
                    else if(tapAnimationType == TapAnimationType.SpecoalStroke)
                    {
                        specialAnimation.ShowSpecialAnimation();
                        // Starting at 4 gives the special animation one more second before
                        // SetSpecialTime ends it.
                        specialTimer = specialIdleTimeUp - 1;
                    }
					else
					{
						charaIdleAnimation.Show(PandaIndex);
                        // After 0.5 s the second character switches to an idle pose drawn by
                        // lottery (number -1).
                        charaIdleAnimation.SetNextAnimationTime(UmekitiIndex,0.5f,-1);
					}

					tapAnimations.HideTapAnimation(tapAnimationNumber);
					isTapTimeCount = false;
					tapTimer = 0f;

				}).AddTo(this);
		}

        private void SetSpecialTime()
        {
            // Counting only outside taps means a tap pauses the special animation's five seconds.
            this.UpdateAsObservable()
                .Where(_ => !isTapTimeCount)
                .Where(_ => isSpecialAnimation)
                .Subscribe(_ =>
                {
                    specialTimer += Time.deltaTime;

                    if (specialTimer < specialIdleTimeUp)
                    {
                        return;
                    }

                    specialAnimation.HideSpecialAnimation();

                    if (!SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled)
                    {
                        charaIdleAnimation.Show(PandaIndex);
                        charaIdleAnimation.HideWithActive(UmekitiIndex);
                    }
                    else
                    {
                        charaIdleAnimation.AllShow();
                    }

                    isSpecialAnimation = false;
                    specialTimer = 0f;

                }).AddTo(this);
        }

	}
}
