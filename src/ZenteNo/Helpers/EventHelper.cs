using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ZenteNo.Helpers
{
	/// <summary>
	/// Helper class containing methods used when dealing with Unity's EventTrigger class
	/// </summary>
	public class EventHelper
	{
		/// <summary>
		/// Adds action to a specified event trigger.
		/// </summary>
		/// <param name="action">Action that will be invoked when event is called.</param>
		/// <param name="eventTrigger">EventTrigger to add action to.</param>
		/// <param name="triggerType">Type of an EventTrigger event.</param>
		public static void AddEventTrigger(UnityAction action,
			EventTrigger eventTrigger,
			EventTriggerType triggerType)
		{
			EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
			// The event data is dropped so a parameterless action can be used as an EventTrigger
			// callback.
			triggerEvent.AddListener(eventData => action());
			EventTrigger.Entry entry = new EventTrigger.Entry
			{
				callback = triggerEvent,
				eventID = triggerType
			};
			// Each call adds a new entry, so registering the same action twice makes it run twice
			// per event.
			eventTrigger.triggers.Add(entry);
		}

		/// <summary>
		/// Adds action to a specified event trigger.
		/// </summary>
		/// <param name="action">Action that will be invoked when event is called.</param>
		/// <param name="eventTrigger">EventTrigger to add action to.</param>
		/// <param name="triggerType">Type of an EventTrigger event.</param>
		public static void AddEventTrigger(UnityAction<BaseEventData> action,
			EventTrigger eventTrigger,
			EventTriggerType triggerType)
		{
			EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
			// Unlike the overload above, the listener receives the BaseEventData that raised the
			// event.
			triggerEvent.AddListener(action);
			EventTrigger.Entry entry = new EventTrigger.Entry
			{
				callback = triggerEvent,
				eventID = triggerType
			};
			eventTrigger.triggers.Add(entry);
		}
	}
}
