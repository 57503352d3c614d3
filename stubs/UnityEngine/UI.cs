// Stand-in for the Unity engine, written for this project from how its scripts call it: the UI
// components, events and pointer events. Nothing is drawn; each component keeps what it shows.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>
        /// This is a plain field that nothing reads or moves. In Unity the value is computed from
        /// the content's position, and setting it scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition = 1;
    }

    public class LayoutElement : Behaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added at run time; they are not copied with the object. A persistent call, as the
    /// editor sets one on a prefab, is copied, and its target is the copy's.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        List<UnityAction<T0>> _listeners;
        List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        List<UnityAction<T0>> Listeners { get { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }

        /// <summary>
        /// Calls the target's public method of that name with the argument.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            _persistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName, Argument = argument });
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in _persistentCalls.ToArray())
                call.Target.GetType().GetMethod(call.MethodName).Invoke(call.Target, new[] { call.Argument });
            foreach (var listener in Listeners.ToArray())
                listener(arg0);
        }
    }

    [Serializable]
    class PersistentCall
    {
        internal Object Target;
        internal string MethodName;
        internal object Argument;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerDown,
        PointerUp,
        PointerClick,
        Drag
    }

    /// <summary>
    /// Runs its entries for the pointer events it receives.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        /// <summary>
        /// Only pointer down, up, click and drag reach these entries. Unity's EventTrigger also
        /// answers enter, exit, scroll, select and other events.
        /// </summary>
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender
    {
        Male,
        Female,
        Unknown
    }

    /// <summary>
    /// Only Ok is defined here. Unity's AnalyticsResult also names failures such as NotInitialized
    /// and TooManyItems.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>
    /// An analytics service is not rebuilt here: each event is printed with its values.
    /// </summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var line = "Analytics: " + customEventName;
            foreach (var pair in eventData)
                line += " | " + pair.Key + " = " + pair.Value;
            // This prints the event instead of sending it to Unity's analytics service, and every
            // method here returns Ok.
            Console.WriteLine(line);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserGender(Gender gender)
        {
            Console.WriteLine("Analytics: gender " + gender);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserBirthYear(int birthYear)
        {
            Console.WriteLine("Analytics: birth year " + birthYear);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Console.WriteLine("Analytics: transaction " + productId + " " + amount + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}
