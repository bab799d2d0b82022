/*
 * Runs once on Awake. When the screen is taller than 720x1280, it grows the main orthographic
 * camera's size so the designed horizontal extent stays visible.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
    public class CameraScaleControl : MonoBehaviour
    {
        private float width = 720f;
        private float height = 1280f;

        private void Awake()
        {
            if((float)Screen.height / Screen.width > height/width)
            {
                var camera = Camera.main;
                // For 1080x2340, 0.4615 / 0.5625 ≈ 0.82, so scale ≈ 1.22 and orthographicSize
                // grows by about 22%.
                float changeOrthoScale = (float)Screen.width / Screen.height / (width / height);
                float scale = 1f / changeOrthoScale;
                camera.orthographicSize = camera.orthographicSize * scale;
            }
        }
    }
}
