/*
 * Makes a button visibly press in by scaling a separate target transform down to 70% on pointer
 * down and back to full size on pointer up, animated with DOTween. Awake adds five UniRx pointer
 * trigger components to this object, and Start subscribes to four of them. Calls to AddListener
 * subscribe to the fifth. The isButtonDown flag is set on down and cleared on up. It is shared
 * with the exit and enter handlers, so dragging off a held button restores the scale and dragging
 * back on shrinks it again. All subscriptions are tied to this component's lifetime through
 * AddTo(this).
 */
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 拡大縮小をアニメーションを付与するためのクラス
    /// 子にImageを持つボタンにアタッチして使用する
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ExpansionButton : MonoBehaviour
    {
        /// <summary>
        /// Transform that is scaled; it can differ from the Image on this object that receives
        /// pointer events.
        /// </summary>
        [SerializeField] private Transform animationTarget = null;

        private Vector3 defaultScaleSize = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// Pressed scale; z stays 1 so only the 2D size changes.
        /// </summary>
        private Vector3 animationScaleSize = new Vector3(0.7f, 0.7f, 1f);
        private float animationSpeed = 0.1f;
        /// <summary>
        /// True from pointer down until pointer up; leaving the button while held does not clear
        /// it.
        /// </summary>
        private bool isButtonDown = false;
        private Image buttonImage = null;

        private ObservablePointerDownTrigger observablePointerDownTrigger = null;
        private ObservablePointerUpTrigger observablePointerUpTrigger = null;
        private ObservablePointerEnterTrigger observablePointerEnterTrigger = null;
        private ObservablePointerExitTrigger observablePointerExitTrigger = null;
        private ObservablePointerClickTrigger observablePointerClickTrigger = null;

        // trigger のON/OFF
        public bool TriggerEnabled
        {
            // Each trigger is null-checked, so setting this before Awake does nothing, and the
            // value is not remembered for the triggers Awake adds later.
            set
            {
                if(observablePointerDownTrigger != null)
                {
                    observablePointerDownTrigger.enabled = value;
                }

                if (observablePointerUpTrigger != null)
                {
                    observablePointerUpTrigger.enabled = value;
                }

                if (observablePointerEnterTrigger != null)
                {
                    observablePointerEnterTrigger.enabled = value;
                }

                if (observablePointerExitTrigger != null)
                {
                    observablePointerExitTrigger.enabled = value;
                }

                if (observablePointerClickTrigger != null)
                {
                    observablePointerClickTrigger.enabled = value;
                }
            }
        }

        // buttonのImage
        public Image ButtonImage
        {
            // When animationTarget is assigned, each get re-reads the Image from it and overwrites
            // whatever the setter stored; the stored value is returned only when there is no
            // target.
            get
            {
                if (animationTarget != null)
                {
                    buttonImage = animationTarget.GetComponent<Image>();
                }
                return buttonImage;
            }
            set
            {
                buttonImage = value;
            }
        }

        // ボタンが押されているかどうか
        public bool GetIsButtonDown()
        {
            return isButtonDown;
        }

        // 外部で ClickTrigger を受け取りたい時のメソッド
        public void AddListener(Action action)
        {
            // Relies on Awake having added the click trigger; each call adds another subscription,
            // so calling twice runs both actions on every click.
            observablePointerClickTrigger.OnPointerClickAsObservable().Subscribe(_ =>
            {
                action();
            })
            .AddTo(this);
        }

        /// <summary>
        /// Unity editor callback when the component is added or reset; it makes the required Image
        /// fully transparent so it still catches pointer events without being drawn.
        /// </summary>
        private void Reset()
        {
            var button = GetComponent<Image>();

            var newColor = button.color;
            newColor.a = 0f;
            button.color = newColor;
        }

        // Triggerメソッドはあるタイミングで追加する
        private void Awake()
        {
            // The triggers are added here rather than in Start so that other objects' Start code
            // can already call AddListener.
            if (observablePointerDownTrigger == null)
            {
                observablePointerDownTrigger = gameObject.AddComponent<ObservablePointerDownTrigger>();
            }

            if (observablePointerUpTrigger == null)
            {
                observablePointerUpTrigger = gameObject.AddComponent<ObservablePointerUpTrigger>();
            }

            if (observablePointerEnterTrigger == null)
            {
                observablePointerEnterTrigger = gameObject.AddComponent<ObservablePointerEnterTrigger>();
            }

            if (observablePointerExitTrigger == null)
            {
                observablePointerExitTrigger = gameObject.AddComponent<ObservablePointerExitTrigger>();
            }

            if (observablePointerClickTrigger == null)
            {
                observablePointerClickTrigger = gameObject.AddComponent<ObservablePointerClickTrigger>();
            }
        }

        private void Start()
        {
            // Each tween lasts animationSpeed (0.1 s), and a new one is started from the current
            // scale, so quick taps reverse smoothly.
            observablePointerDownTrigger.OnPointerDownAsObservable().Subscribe(_ =>
            {
                isButtonDown = true;
                animationTarget.DOScale(animationScaleSize, animationSpeed);
            })
            .AddTo(this);

            observablePointerUpTrigger.OnPointerUpAsObservable().Subscribe(_ =>
            {
                isButtonDown = false;
                animationTarget.DOScale(defaultScaleSize, animationSpeed);
            })
            .AddTo(this);

            // ボタン押したままボタンから離れる
            observablePointerExitTrigger.OnPointerExitAsObservable().Where(_ => isButtonDown).Subscribe(_ =>
            {
                // Restores the size while the pointer is still down; isButtonDown stays true so
                // the enter handler below can shrink it again.
                animationTarget.DOScale(defaultScaleSize, animationSpeed);
            })
            .AddTo(this);

            // ボタン押したままボタンの上に乗っかる
            observablePointerEnterTrigger.OnPointerEnterAsObservable().Where(_ => isButtonDown).Subscribe(_ =>
            {
                // Fires only while still held, for example after a drag out and back in before
                // release.
                animationTarget.DOScale(animationScaleSize, animationSpeed);
            })
            .AddTo(this);
        }
    }
}
