/*
 * Switches the CanvasScaler on this object to match width when the screen is taller than
 * 1080x1920; a 1080x2400 screen gives 2.22 > 1.78.
 */
namespace TelvaBex.KataKoto
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CanvasScalerController : MonoBehaviour
    {
        // スクリーンサイズ保存用
        private float width = 1080;
        private float height = 1920;

        void Start()
        {
            CanvasScaler canvasScaler = GetComponent<CanvasScaler>();

            if ((float)Screen.height / (float)Screen.width > height / width)
            {
                canvasScaler.matchWidthOrHeight = 0f;
            }
        }
    }
}
