// Stand-in for UniRx's UniRx.Triggers.ObservableEventTrigger: one component giving streams of the pointer events the game watches.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>Sends the pointer down, up, click and drag events that reach this object.</summary>
    public class ObservableEventTrigger : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler
    {
        /// <summary>
        /// Only pointer down, up, click and drag are handled here. UniRx's ObservableEventTrigger
        /// also streams enter, exit, drag begin and end, drop, scroll, select and the other
        /// EventSystem events.
        /// </summary>
        private Subject<PointerEventData> onPointerDown;
        private Subject<PointerEventData> onPointerUp;
        private Subject<PointerEventData> onPointerClick;
        private Subject<PointerEventData> onDrag;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.OnNext(eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.OnNext(eventData);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.OnNext(eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            onDrag?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return GetStream(ref onPointerDown);
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return GetStream(ref onPointerUp);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable()
        {
            return GetStream(ref onPointerClick);
        }

        public IObservable<PointerEventData> OnDragAsObservable()
        {
            return GetStream(ref onDrag);
        }
    }
}
