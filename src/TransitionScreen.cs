/*
 * Singleton full-screen fade. A coroutine changes fadeAlpha over time, and Update copies fadeColor
 * with that alpha onto the Image every frame. FadeIn goes to alpha 0 and hides the image
 * afterwards; FadeOut goes to alpha 1. finished is false while a fade runs and true at its end,
 * and callers such as GameStarter poll it. StartLoadingAnimation fades to black once until
 * StopLoadingAnimation clears its flag; stopping starts no fade-in.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using TelvaBex.PandaInu;

namespace TelvaBex
{
    public class TransitionScreen : SingletonMonoBehaviour<TransitionScreen>
    {
        #region Const / static / delegate

        public enum FadeMode
        {
            FadeIn,
            FadeOut,
        }
        #endregion // Const / static / delegate

        #region Serialized fields / properties

        /// <summary>
        /// Only the RGB of this color is shown; Update takes the alpha from fadeAlpha.
        /// </summary>
        public Color fadeColor = new Color(0, 0, 0, 0);
        /// <summary>
        /// 0 leaves the screen clear; 1 covers it fully with fadeColor.
        /// </summary>
        public float fadeAlpha;
        /// <summary>
        /// Used whenever a duration of exactly 0 is passed.
        /// </summary>
        [SerializeField] float defaultDuration = 1f;
        [SerializeField]private GameObject canvasObject;
        [SerializeField]private Image image;
        #endregion // Serialized fields / properties

        #region Non-serialized fields
        /// <summary>
        /// Keeps repeated StartLoadingAnimation calls from starting more fades until
        /// StopLoadingAnimation clears it.
        /// </summary>
        bool	playAnimation;
        #endregion // Non-serialized fields

        #region Public / publicUpdated proeprties

        public bool finished { get; private set; }
        public FadeMode fadeMode { get; set; }
        #endregion // Public / publicUpdated proeprties

        #region Public methods

        public void SetColor(Color color)
        {
            fadeColor = color;
        }
        // デフォルトのフェードを使用
        public void StartFadeIn(float duration = 0, System.Action finishedCallback = null)
        {
            // Example: StartFadeIn() lasts defaultDuration, 1 second unless changed in the
            // inspector, while StartFadeIn(0.5f) lasts 0.5 seconds. A negative value is kept, and
            // the fade then jumps straight to its target.
            float playTime = duration != 0 ? duration : defaultDuration;
            StartFadeInternal(FadeMode.FadeIn, playTime, finishedCallback);
        }

        public void StartFadeOut(float duration = 0, System.Action finishedCallback = null)
        {
            float playTime = duration != 0 ? duration : defaultDuration;
            StartFadeInternal(FadeMode.FadeOut, playTime, finishedCallback);
        }

        public void StartFade(FadeMode fadeMode, float duration, System.Action finishedCallback = null)
        {
            float playTime = duration != 0 ? duration : defaultDuration;
            StartFadeInternal( fadeMode, playTime, finishedCallback );
        }

        public void StartLoadingAnimation()
        {
            if (playAnimation)
            {
                return;
            }

            playAnimation = true;

            // When the screen is already covered in black no fade starts, and finished keeps its
            // previous value.
            if (fadeColor != Color.black || fadeAlpha != 1f)
            {
                fadeColor = Color.black;
                StartFadeOut();
            }
        }

        public void StopLoadingAnimation()
        {
            if (!playAnimation)
            {
                return;
            }
            
            playAnimation = false;
        }
        #endregion // Public methods

        #region UI methods

        // UIの更新
        public void UpdateProgress(float progress)
        {
        }

        #endregion //UI methods      
        
        #region Private methods

        void StartFadeInternal(FadeMode fadeMode, float fadeDuration, System.Action finishedCallback)
        {
            // finished is cleared before the coroutine starts, so a WaitUntil begun right after
            // this call sees the fade as running.
            finished = false;
            this.fadeMode = fadeMode;

            float targetAlpha = fadeMode == FadeMode.FadeIn ? 0.0f : 1.0f;
            
            if (image!=null)
            {
                // The image is shown before fading so the fade is visible even when the last
                // fade-in hid it.
                image.gameObject.SetActive(true);
            }
            
            StartCoroutine(FadeInternal(fadeMode, targetAlpha, fadeDuration, finishedCallback));
        }

        /// <summary>
        /// Public and virtual, so a subclass can replace the fade, and StartFadeInternal runs that
        /// override.
        /// </summary>
        public  virtual IEnumerator FadeInternal(FadeMode fadeMode, float targetAlpha, float fadeDuration, System.Action finishedCallback )
        {
            float startAlpha = fadeAlpha;

            // When the alpha is already at the target, one frame is yielded and the loop still
            // runs its full duration with the alpha unchanged, so finished turns true only
            // afterwards.
            if (startAlpha == targetAlpha)
            {
                yield return null;
            }

            float timer = 0.0f;

            while (timer < fadeDuration)
            {
                // The ratio is taken before the timer advances, so the first frame uses 0.
                // Example: with a duration of 1 and frames of 0.25 seconds, the ratios are 0,
                // 0.25, 0.5 and 0.75, and the loop then snaps the alpha to the target.
                var ratio = timer / fadeDuration;
                timer += Time.deltaTime;

                ratio = Mathf.Clamp01(ratio);

                fadeAlpha = Mathf.Lerp(startAlpha, targetAlpha, ratio);

                yield return null;
            }
            fadeAlpha = targetAlpha;

            // finished is set and the callback runs before a fade-in hides the image.
            finished  = true;
            if (finishedCallback != null)
            {
                finishedCallback();
            }

            if (image!=null)
            {
                // Only fade-ins hide the image; after a fade-out it stays active and covering the
                // screen.
                if (fadeMode == FadeMode.FadeIn)
                {
                    image.gameObject.SetActive(false);
                }
            }
        }
        #endregion // Private methods

        #region MonoBehaviour methods

        protected override void Awake()
        {
            base.Awake();
            // Starts true, so a wait on finished made before any fade passes at once.
            finished = true;

            if (image!=null)
            {
                // The image stays hidden until the first fade.
                image.gameObject.SetActive(false);
            }
        }

        protected void Update()
        {
            if (image!=null)
            {
                // Runs every frame whether or not a fade is running, so a SetColor call shows on
                // the next frame.
                image.color = new Color(fadeColor.r,fadeColor.g,fadeColor.b,fadeAlpha);
            }
        }
        #endregion // MonoBehaviour methods
    } // class TransitionScreen
} // namespace TelvaBex
