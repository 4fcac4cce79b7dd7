using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Calls the listeners registered for an event key (for a data store: the key whose value changed) with the optional data.
    /// </summary>
    public class EventBroadcaster<TEventKey>
    {
        private readonly Dictionary<TEventKey, List<Action<TEventKey, object>>> listeners = new Dictionary<TEventKey, List<Action<TEventKey, object>>>();

        public void ResetListeners()
        {
            listeners.Clear();
        }

        public void AddListener(TEventKey eventType, Action<TEventKey, object> callBack)
        {
            if (eventType == null || callBack == null) return;

            List<Action<TEventKey, object>> list;
            if (!listeners.TryGetValue(eventType, out list))
            {
                list = new List<Action<TEventKey, object>>();
                listeners[eventType] = list;
            }
            if (!list.Contains(callBack))
            {
                list.Add(callBack);
            }
        }

        public void RemoveListener(TEventKey eventType, Action<TEventKey, object> callBack)
        {
            List<Action<TEventKey, object>> list;
            if (eventType != null && listeners.TryGetValue(eventType, out list))
            {
                list.Remove(callBack);
                if (list.Count == 0) listeners.Remove(eventType);
            }
        }

        public void FireListeners(TEventKey eventType, object optionalData = null)
        {
            List<Action<TEventKey, object>> list;
            if (eventType == null || !listeners.TryGetValue(eventType, out list)) return;

            // copy: a listener may add or remove listeners while being called
            foreach (Action<TEventKey, object> callBack in list.ToArray())
            {
                callBack(eventType, optionalData);
            }
        }
    }
}
