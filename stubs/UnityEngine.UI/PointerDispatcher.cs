// Stand-in for Unity's EventSystem input module and ExecuteEvents: the host sends pointer events to objects through it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The host's handle on pointer input (not a Unity API): it does the work of Unity's input
    /// module and ExecuteEvents. An event sent to an object goes to the nearest object, starting
    /// with it and going up through its parents, that has an active and enabled component
    /// handling that event, and there reaches every such component. Nothing happens for an
    /// inactive object, which a pointer could not hit. Each call returns the object that
    /// handled the event, or null. One pointer's event data is kept from press to release.
    /// </summary>
    public static class PointerDispatcher
    {
        private static PointerEventData eventData;

        static PointerDispatcher()
        {
            EngineHost.Resetting += () => eventData = null;
        }

        /// <summary>A tap: pointer down, up and click on the object. True if anything handled them.</summary>
        public static bool Tap(GameObject target, Vector2 position = default)
        {
            var down = Down(target, position);
            var up = Up(target, position);
            var click = Click(target, position);
            return down != null || up != null || click != null;
        }

        /// <summary>The pointer is pressed on the object; this starts new event data.</summary>
        public static GameObject Down(GameObject target, Vector2 position)
        {
            eventData = new PointerEventData(null);
            eventData.position = position;
            eventData.pressPosition = position;
            eventData.delta = Vector2.zero;
            eventData.rawPointerPress = target;
            eventData.eligibleForClick = true;
            eventData.pointerPress = Send<IPointerDownHandler>(target, (handler, data) => handler.OnPointerDown(data));
            return eventData.pointerPress;
        }

        /// <summary>The pointer is released over the object.</summary>
        public static GameObject Up(GameObject target, Vector2 position)
        {
            Move(position);
            return Send<IPointerUpHandler>(target, (handler, data) => handler.OnPointerUp(data));
        }

        /// <summary>The object is clicked (Unity sends this after the release).</summary>
        public static GameObject Click(GameObject target, Vector2 position)
        {
            Move(position);
            eventData.clickCount = 1;
            eventData.clickTime = Time.unscaledTime;
            var handled = Send<IPointerClickHandler>(target, (handler, data) => handler.OnPointerClick(data));
            eventData.eligibleForClick = false;
            return handled;
        }

        /// <summary>A drag starts on the object.</summary>
        public static GameObject BeginDrag(GameObject target, Vector2 position)
        {
            Move(position);
            eventData.dragging = true;
            eventData.pointerDrag = Send<IBeginDragHandler>(target, (handler, data) => handler.OnBeginDrag(data));
            return eventData.pointerDrag;
        }

        /// <summary>The pointer moves while dragging the object; delta is the move since the last event.</summary>
        public static GameObject Drag(GameObject target, Vector2 position)
        {
            Move(position);
            return Send<IDragHandler>(target, (handler, data) => handler.OnDrag(data));
        }

        /// <summary>A drag on the object ends.</summary>
        public static GameObject EndDrag(GameObject target, Vector2 position)
        {
            Move(position);
            var handled = Send<IEndDragHandler>(target, (handler, data) => handler.OnEndDrag(data));
            eventData.dragging = false;
            eventData.pointerDrag = null;
            return handled;
        }

        /// <summary>Moves the pointer, keeping the move as delta; makes event data if no press started it.</summary>
        private static void Move(Vector2 position)
        {
            if (eventData == null)
            {
                eventData = new PointerEventData(null);
                eventData.pressPosition = position;
                eventData.position = position;
            }
            eventData.delta = position - eventData.position;
            eventData.position = position;
        }

        /// <summary>
        /// Unity's ExecuteEvents.ExecuteHierarchy: runs the event on every handler of the nearest
        /// object, from the target up, that has one. As in Unity, an exception in a handler is
        /// logged and the other handlers still run.
        /// </summary>
        private static GameObject Send<T>(GameObject target, Action<T, PointerEventData> call) where T : class
        {
            if (target == null || !target.activeInHierarchy)
            {
                return null;
            }
            for (var current = target.transform; current != null; current = current.parent)
            {
                var handlers = new List<T>();
                foreach (var component in current.GetComponents<Component>())
                {
                    if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    {
                        handlers.Add(handler);
                    }
                }
                if (handlers.Count == 0)
                {
                    continue;
                }
                foreach (var handler in handlers)
                {
                    try
                    {
                        call(handler, eventData);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
                return current.gameObject;
            }
            return null;
        }
    }
}
