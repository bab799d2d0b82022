/*
 * Singleton that converts two UI RectTransform corners into world-space points; Initialize must
 * run before the two position properties hold anything but zero.
 */
using UnityEngine;

namespace TelvaBex.PandaInu
{
	public class ScreenOverPoint : SingletonMonoBehaviour<ScreenOverPoint>
	{
		[SerializeField] private RectTransform leftUp = default;
		[SerializeField] private RectTransform rightDown = default;

		private Vector3 leftUpPosition = Vector3.zero;

		public Vector3 LeftUpPosition => leftUpPosition;

		private Vector3 rightDownPosition = Vector3.zero;

		public Vector3 RightDownPosition => rightDownPosition;


		public void Initialize()
		{
			// 上
			var leftUpScreenPos = leftUp.position;
			// Depth is the camera's absolute z; a camera at z -10 gives 10, which reaches the z =
			// 0 plane when the camera faces along the z axis.
			leftUpScreenPos.z = Mathf.Abs(Camera.main.transform.position.z);
			leftUpPosition = Camera.main.ScreenToWorldPoint(leftUpScreenPos);

			// 下
			var rightDownScreenPos = rightDown.position;
			rightDownScreenPos.z = Mathf.Abs(Camera.main.transform.position.z);
			rightDownPosition = Camera.main.ScreenToWorldPoint(rightDownScreenPos);
		}
	}
}
