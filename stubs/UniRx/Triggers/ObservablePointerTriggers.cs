// Stand-in for UniRx's single-event pointer triggers (UniRx.Triggers.ObservablePointerDownTrigger and the others).
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>Sends each pointer-down event that reaches this object.</summary>
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        private Subject<PointerEventData> onPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return GetStream(ref onPointerDown);
        }
    }

    /// <summary>Sends each pointer-up event that reaches this object.</summary>
    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        private Subject<PointerEventData> onPointerUp;

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return GetStream(ref onPointerUp);
        }
    }

    /// <summary>Sends each pointer-enter event that reaches this object.</summary>
    public class ObservablePointerEnterTrigger : ObservableTriggerBase, IPointerEnterHandler
    {
        private Subject<PointerEventData> onPointerEnter;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerEnterAsObservable()
        {
            return GetStream(ref onPointerEnter);
        }
    }

    /// <summary>Sends each pointer-exit event that reaches this object.</summary>
    public class ObservablePointerExitTrigger : ObservableTriggerBase, IPointerExitHandler
    {
        private Subject<PointerEventData> onPointerExit;

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerExitAsObservable()
        {
            return GetStream(ref onPointerExit);
        }
    }

    /// <summary>Sends each click that reaches this object.</summary>
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        private Subject<PointerEventData> onPointerClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable()
        {
            return GetStream(ref onPointerClick);
        }
    }
}
