// Stand-in for UnityEngine.EventSystems (Unity UI events): pointer event data and ExecuteEvents, which calls the handlers on a target.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Pointer movement since the last event.</summary>
        public Vector2 delta { get; set; }
    }

    /// <summary>The scene's event system; one is created on demand when the scene has none.</summary>
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                if (!s_Current)
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        private void OnEnable()
        {
            s_Current = this;
        }

        private void OnDisable()
        {
            if (s_Current == this)
                s_Current = null;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler =
            (handler, eventData) => handler.OnPointerClick((PointerEventData)eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClickHandler; } }

        /// <summary>
        /// Calls functor on every active and enabled component of target that implements T.
        /// True when at least one handler ran. A handler's exception is logged, as Unity does.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
                return false;
            // Components of the target itself; an inactive target yields none.
            var handlers = new List<T>();
            foreach (T handler in target.GetComponentsInChildren<T>())
            {
                var component = (Component)(object)handler;
                var behaviour = component as Behaviour;
                if (component.gameObject == target && (behaviour == null || behaviour.enabled))
                    handlers.Add(handler);
            }
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
