/*
 * Outlines a rectangle around this object's scaled area with its LineRenderer, in debug builds
 * only. In debug builds, Start sets the corners, follows the IsShowArea toggle for visibility and
 * recomputes the corners every frame so the outline tracks movement and scaling. In other builds
 * it removes this component and the LineRenderer.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace TelvaBex.PandaInu {
    [RequireComponent(typeof(LineRenderer))]
    public class DebugDrawArea : MonoBehaviour {
        /// <summary>
        /// Optional; when set, its local scale multiplies the rectangle's size.
        /// </summary>
        [SerializeField] private Transform parent;
        /// <summary>
        /// Four corners, reused on every update and passed to SetPositions.
        /// </summary>
        private Vector3[] points = new Vector3[4];
        private LineRenderer lineRenderer;

        void Start() {
            lineRenderer = GetComponent<LineRenderer>();
            if (Debug.isDebugBuild) {
                UpdatePoints();
                lineRenderer.enabled = SingletonMonoBehaviour<GameData>.Instance.IsShowArea.Value;
                lineRenderer.SetPositions(points);
                SingletonMonoBehaviour<GameData>.Instance
                    .IsShowArea
                    .Subscribe(_ =>{
                        lineRenderer.enabled = SingletonMonoBehaviour<GameData>.Instance.IsShowArea.Value;
                    })
                    .AddTo(this);
                this
                    .UpdateAsObservable()
                    .Subscribe(_ =>{
                        UpdatePoints();
                        lineRenderer.SetPositions(points);
                    })
                    .AddTo(this);
            } else {
                Destroy(this);
                Destroy(lineRenderer);
            }
        }

        private void UpdatePoints() {
            // The half extent is this object's local scale, multiplied by the parent's local scale
            // when a parent is set, then halved. Example: scale x 4, parent 0.5 and position x 1
            // give a half width of 1 and corners at x 0 and 2.
            float imageHalfWidth = parent == null ? transform.localScale.x / 2 : transform.localScale.x * parent.localScale.x / 2;
            float rightUpperX = imageHalfWidth + transform.position.x;
            float leftUpperX = -imageHalfWidth + transform.position.x;

            float imageHalfHeight = parent == null ? transform.localScale.y / 2 : transform.localScale.y * parent.localScale.y / 2;
            float rightUpperY = imageHalfHeight + transform.position.y;
            float leftUpperY = -imageHalfHeight + transform.position.y;

            // Corner order is top-left, top-right, bottom-right, bottom-left, all at z 0.
            points[0] = new Vector3(leftUpperX, rightUpperY, 0);
            points[1] = new Vector3(rightUpperX, rightUpperY, 0);
            points[2] = new Vector3(rightUpperX, leftUpperY, 0);
            points[3] = new Vector3(leftUpperX, leftUpperY, 0);
        }
    }
}
