/*
 * Keeps a process-wide map from event type to a list of listener records and calls those listeners
 * when an event of that type is dispatched. AddEventListener returns a GUID string, which
 * RemoveEventListener can later use to remove that one record. Removing by delegate instead takes
 * the first record holding an equal callback. Records marked as one-shot are removed right after
 * their first call.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Core.EventSystem {
	public static class EventDispatcher {
		public delegate void EventDispatchAction(string i_eventType, Dictionary<string, object> i_eventPayload);

		#region Public methods
		/// <summary>
		/// Returns null and registers nothing when the type is empty or the callback is null.
		/// Otherwise it always appends a new record, so adding the same callback twice gives two
		/// calls per dispatch.
		/// </summary>
		public static string AddEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction, bool i_dispatchOnce = false) {
			//dispatchOnce are old-school once callbaks, still useful for perfomances when its required just a single callaback dispatch
			string listenerRef = null;
			if(!string.IsNullOrEmpty(i_eventType) && i_dispatchCallbackAction != null) {
				if(!eventBinderMap.ContainsKey(i_eventType)) {
					listenerRef = Guid.NewGuid().ToString();
					eventBinderMap[i_eventType] = new List<EventLisenerData> { new EventLisenerData(i_eventType, i_dispatchCallbackAction, listenerRef, i_dispatchOnce) };
				}
				else {
					listenerRef = Guid.NewGuid().ToString();
					eventBinderMap[i_eventType].Add(new EventLisenerData(i_eventType, i_dispatchCallbackAction, listenerRef, i_dispatchOnce));
				}
			}

			return listenerRef;
		}

		/// <summary>
		/// Removes only the first record with this reference; unknown types or references are
		/// ignored.
		/// </summary>
		public static void RemoveEventListener(string i_eventType, string i_listenerRef) {
			if(string.IsNullOrEmpty(i_eventType) || string.IsNullOrEmpty(i_listenerRef) || !eventBinderMap.ContainsKey(i_eventType)) {
				return;
			}

			lock(eventBinderMap) {
				int index = -1;
				for(int i = 0; i < eventBinderMap[i_eventType].Count; i++) {
					if(eventBinderMap[i_eventType][i].ListenerRef == i_listenerRef) {
						index = i;
						break;
					}
				}

				if(index >= 0) {
					eventBinderMap[i_eventType].RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Delegate equality compares method and target, so an equal delegate matches even if it is
		/// a different instance. Only the first match is removed, so a callback added twice needs
		/// two calls.
		/// </summary>
		public static void RemoveEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction) {
			if(string.IsNullOrEmpty(i_eventType) || i_dispatchCallbackAction == null || !eventBinderMap.ContainsKey(i_eventType)) {
				return;
			}

			lock(eventBinderMap) {
				int index = -1;
				for(int i = 0; i < eventBinderMap[i_eventType].Count; i++) {
					if(eventBinderMap[i_eventType][i].DispatchCallback.Equals(i_dispatchCallbackAction)) {
						index = i;
						break;
					}
				}

				if(index >= 0) {
					eventBinderMap[i_eventType].RemoveAt(index);
				}
			}
		}

		public static void DispatchEvent(string i_eventType, Dictionary<string, object> i_eventPayload = null) {
			if(string.IsNullOrEmpty(i_eventType) || !eventBinderMap.ContainsKey(i_eventType) || eventBinderMap[i_eventType] == null) {
				return;
			}

			// Walking from the end means that removing the record just called leaves the indices
			// still to be visited unchanged.
			for(int i = eventBinderMap[i_eventType].Count - 1; i >= 0; i--) {
				EventLisenerData binder = eventBinderMap[i_eventType][i];
				if(binder != null && binder.DispatchCallback != null) {
					binder.DispatchCallback(binder.EventType, i_eventPayload);

					// Removal goes by delegate, so it takes the first record in the list with an
					// equal callback, which need not be this record if the same callback is
					// registered more than once.
					if(binder.DispatchOnce) {
						RemoveEventListener(binder.EventType, binder.DispatchCallback);
					}
				}
			}
		}

		/// <summary>
		/// The count includes one-shot records that have not fired yet; an empty or unknown type
		/// gives 0.
		/// </summary>
		public static int EventListenerCountByType(string i_eventType) {
			int result = 0;

			if(!string.IsNullOrEmpty(i_eventType) && eventBinderMap.ContainsKey(i_eventType) && eventBinderMap[i_eventType] != null) {
				result = eventBinderMap[i_eventType].Count;
			}

			return result;
		}
		#endregion

		#region Private fields
		/// <summary>
		/// A list is created on the first add and never deleted, so a type whose listeners are all
		/// removed keeps an empty list.
		/// </summary>
		static readonly Dictionary<string, List<EventLisenerData>> eventBinderMap = new Dictionary<string, List<EventLisenerData>>();
		#endregion
	}

	/// <summary>
	/// Read-only record of one registration; ListenerRef is the GUID string returned by
	/// AddEventListener.
	/// </summary>
	class EventLisenerData {
		#region Public properties
		public string EventType { get; private set; }
		public EventDispatcher.EventDispatchAction DispatchCallback { get; private set; }
		public string ListenerRef { get; private set; }
		public bool DispatchOnce { get; private set; }
		#endregion

		#region Constructor
		EventLisenerData() { }
		public EventLisenerData(string i_eventType, EventDispatcher.EventDispatchAction i_dispatchCallback, string i_listenerRef, bool i_dispatchOnce = false) {
			EventType = i_eventType;
			DispatchCallback = i_dispatchCallback;
			ListenerRef = i_listenerRef;
			DispatchOnce = i_dispatchOnce;
		}
		#endregion
	}
}
