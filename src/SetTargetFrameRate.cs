/*
 * Applies the inspector frame rate in Start, then destroys only this component and leaves its
 * GameObject in place.
 */
using UnityEngine;

namespace TelvaBex
{
    public class SetTargetFrameRate : MonoBehaviour
    {
        [SerializeField] int frameRate = 60;
        void	Start()
        {
            // 目標フレームレートを設定
            Application.targetFrameRate = frameRate;

            Destroy(this);
        }
    }
}
