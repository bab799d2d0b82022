/*
 * Keeps the attached SortingGroup's order in step with the object's height. It recomputes the
 * order whenever position.y changes, and the subscription is disposed with this component.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UniRx;

namespace TelvaBex.PandaInu
{
	public class SortingGroupSetter : MonoBehaviour
	{
		private SortingGroup sortingGroup;
		
		private void Awake()
		{
			sortingGroup = GetComponent<SortingGroup>();
		}
		
		private void Start()
		{
			transform.ObserveEveryValueChanged(x => x.position.y).Subscribe(_ => {
				sortingGroup.sortingOrder = Utility.CalcSortingOrder(transform.position.y);
			}).AddTo(this);
		}
	}
}
