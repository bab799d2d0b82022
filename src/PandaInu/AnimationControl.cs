/*
 * Shows and hides one animated character made of Anima2D sprite meshes by fading the alpha of each
 * listed SpriteMeshInstance with a DOTween sequence while freezing or restarting its Animators.
 * CharacterInitialize leaves a new instance transparent, with its animators off and the object
 * inactive, so the first Show fades it in from zero. Show, Hide and HideWithActive all go through
 * FadeAnimation, which owns the single fadeSequence and the isFadeAnimation flag that callers poll
 * to avoid starting other work mid-fade.
 */
namespace TelvaBex.PandaInu
{
	using DG.Tweening;
	using System.Linq;
	using UnityEngine;
	using Anima2D;
	using UniRx;
	using UniRx.Triggers;

    public class AnimationControl : MonoBehaviour
    {
        /// <summary>
        /// Reset fills this from the object name minus its first seven characters.
        /// </summary>
        [SerializeField]
        private string animationTag = string.Empty;
        [SerializeField]
        private Animator[] animators;
        [SerializeField]
        private SpriteMeshInstance[] spriteMeshInstances;
        [SerializeField]
        private CharaSpriteMeshData[] spriteMeshData;
        [SerializeField]
        private SpriteMeshInstance[] bodyMeshes;

        [SerializeField, Header("出現ポイント")]
        private Transform wordBallPoint;

        /// <summary>
        /// Reset sets this to the first direct child whose name starts with Chara02 and takes that
        /// child's Animator as stopAnimatior.
        /// </summary>
        [SerializeField,Header("タップアニメーション専用")]
        private GameObject hideObject;
        [SerializeField, Header("タップアニメーション専用")]
        private Animator stopAnimatior;

        /// <summary>
        /// True from the start of a fade until its completion callback; a fade killed by a newer
        /// one leaves the flag true until the newer one completes.
        /// </summary>
        private bool isFadeAnimation;

        private Sequence fadeSequence;

        public bool IsFadeAnimation { get { return isFadeAnimation; } }

        public string AnimationTag { get { return animationTag; } }
        public Transform WorldBallStartPoint { get { return wordBallPoint; } }
        
        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void SetAnimationSpeed(float speed)
        {
            for (var i = 0; i < animators.Length; i++)
            {
                animators[i].speed = speed;
            }
        }
        /// <summary>
        /// For each body mesh, loads from Resources when a path is set, appending index plus one as
        /// two digits (index 2 loads path + "03"), else takes the preloaded mesh at index;
        /// otherwise the mesh becomes null.
        /// </summary>
        public void ChangeSpriteMesh(int index)
        {
            for (var i = 0; i < bodyMeshes.Length; i++)
            {
                // A null data entry ends the loop and leaves the remaining body meshes unchanged.
                if (spriteMeshData[i] == null)
                {
                    break;
                }

                SpriteMesh sprite = null;

                if (spriteMeshData[i].spriteMeshPath != string.Empty)
				{
                    var id = index + 1;
                    sprite = Resources.Load<SpriteMesh>(string.Format("{0}{1:00}", spriteMeshData[i].spriteMeshPath, id));
                }
                else if (spriteMeshData[i].spriteMeshes[index] != null)
                {
                    sprite = spriteMeshData[i].spriteMeshes[index];
                }
                bodyMeshes[i].spriteMesh = sprite;

            }
        }

        public void CharacterInitialize()
        {
            for (var i = 0; i < spriteMeshInstances.Length; i++)
            {
                var tmpColor = spriteMeshInstances[i].color;
                tmpColor.a = 0f;
                spriteMeshInstances[i].color = tmpColor;

            }

            for (var i = 0; i < animators.Length; i++)
            {
                animators[i].enabled = false;
            }

            gameObject.SetActive(false);
        }


        public void Hide(float time)
        {
            // Speed zero and disabled animators freeze the current pose while it fades out.
            SetAnimationSpeed(0);
            for (var i = 0; i < animators.Length; i++)
            {
                animators[i].enabled = false;
            }

          

            // Deactivation happens only on completion, so a later fade that kills this sequence
            // also cancels it.
            FadeAnimation(0f, time, () =>
            {
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Like Hide, but the object is activated first and stays active at alpha zero.
        /// </summary>
        public void HideWithActive(float time)
        {
            gameObject.SetActive(true);
            SetAnimationSpeed(0);
            for (var i = 0; i < animators.Length; i++)
            {
                animators[i].enabled = false;
            }

            FadeAnimation(0f, time);
        }

        public void HideWithActive()
        {
            HideWithActive(AnimationManager.CharaAnimationSpeed);
        }

        public void Show(float time)
        {
            gameObject.SetActive(true);
            if(hideObject != null)
			{
                hideObject.SetActive(true);
            }
            SetAnimationSpeed(1);
            for (var i = 0; i < animators.Length; i++)
            {
                animators[i].enabled = true;

            }

            for (var i = 0; i < animators.Length; i++)
            {
                // State hash 0 restarts the current state of layer 0 from normalized time 0.
                animators[i].Play(0, 0, 0f);

            }

            // Runs after the enabling loops, so stopAnimatior stays disabled even when it is also
            // in animators.
            if (!SingletonMonoBehaviour<GameData>.Instance.CharaPlacementDataArray.IsChara02Enabled && hideObject != null && stopAnimatior != null)
			{
                stopAnimatior.enabled = false;
                hideObject.SetActive(false);
            }

            FadeAnimation(1f, time);
        }

        private void FadeAnimation(float toAlpha, float fadeTime, System.Action action = null)
        {
            isFadeAnimation = true;

            // A fade still running, such as a Hide before this Show, is dropped unfinished, so its
            // completion can't undo the new fade.
            if (fadeSequence != null)
            {
                fadeSequence.Kill();
            }

            // Each mesh fades from its current alpha, so an interrupting fade continues from where
            // the previous one stopped.
            var startAlpha = new float[spriteMeshInstances.Length];

            for (var i = 0; i < spriteMeshInstances.Length; i++)
            {
                startAlpha[i] = spriteMeshInstances[i].color.a;
            }

            var elapsedTime = 0f;
            var rate = 0f;
            var sequence = DOTween.Sequence().SetEase(Ease.Linear); 
            fadeSequence = sequence;
            // The tween runs a value from 0 to fadeTime over fadeTime seconds, and the setter
            // turns it into a rate from 0 to 1; with fadeTime 0.25, at 0.1 s the rate is 0.4 and a
            // fade from 1 to 0 gives alpha 0.6.
            sequence.Append(DOTween.To(() => elapsedTime, (time) => rate = Mathf.Clamp01(time / fadeTime), fadeTime, fadeTime));
            sequence.OnUpdate(() =>
            {
                for (var i = 0; i < spriteMeshInstances.Length; i++)
                {
                    var nowAlpha = Mathf.Lerp(startAlpha[i], toAlpha, rate);
                    var tmpcolor = spriteMeshInstances[i].color;
                    tmpcolor.a = nowAlpha;
                    spriteMeshInstances[i].color = tmpcolor;
                }
            });
            sequence.OnComplete(() =>
            {
                for (var i = 0; i < spriteMeshInstances.Length; i++)
                {
                    var tmpcolor = spriteMeshInstances[i].color;
                    tmpcolor.a = toAlpha;
                    spriteMeshInstances[i].color = tmpcolor;
                }

                action?.Invoke();
                isFadeAnimation = false;
                sequence.Complete();
            });
        }

        /// <summary>
        /// The editor calls this when the component is added or reset; an object name shorter than
        /// seven characters makes Substring throw.
        /// </summary>
        private void Reset()
        {
            spriteMeshInstances = GetComponentsInChildren<SpriteMeshInstance>();
            animators = GetComponentsInChildren<Animator>();
            animationTag = gameObject.name.Substring(7);

            foreach (Transform child in transform)
            {
                if (child.name.StartsWith("Chara02"))
				{
                    hideObject = child.gameObject;
                    stopAnimatior = child.GetComponent<Animator>();
                    break;
                }
			}
        }

    }
}
