/*
 * Dispatches events to listeners keyed by the event's exact runtime type, through static state
 * shared by the whole program. RaiseEvent calls each listener for that type in subscription order,
 * then releases the event. Unsubscribe and UnsubscribeAll only queue removals that Update applies
 * later, so listeners can unsubscribe while an event is being raised. Reset drops both listeners
 * and queued removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace PelraFen.Events {
    public class EventManager {
        private static int _raisedEventDepth;

        public static void RaiseEvent(IEvent evt) {
            List<Action<IEvent>> listeners;
            // The lookup uses the exact runtime type, so a listener subscribed to a base type or
            // interface does not receive derived events.
            Listeners.TryGetValue(evt.GetType(), out listeners);
            if (listeners == null) {
                _log.Debug("Event has no listeners.");
                evt.Release();
                return;
            }

            // Count is read once, so listeners added during dispatch are not called for this
            // event; removals wait for Update, so the list cannot shrink here.
            int count = listeners.Count;
            for (int i = 0; i < count; i++) {
                _raisedEventDepth++;

                listeners[i].Invoke(evt);

                _raisedEventDepth--;
            }

            evt.Release();
        }        

        private static string GetLogDepthPrefix() {
            return string.Join(" ", Enumerable.Repeat("   ", _raisedEventDepth).ToArray());
        }

        public static void Update() {
            int count = UnsubscribedList.Count;
            for (int i = 0; i < count; i++) {
                // Remove drops only the first matching delegate; a type with no listener list has
                // nothing to remove.
                List<Action<IEvent>> listeners;
                if (Listeners.TryGetValue(UnsubscribedList[i].Key, out listeners))
                    listeners.Remove(UnsubscribedList[i].Value);
            }

            UnsubscribedList.Clear();
        }

        public static void Subscribe<TEvent>(Action<IEvent> action)
            where TEvent : IEvent {
            List<Action<IEvent>> list;
            if (!Listeners.TryGetValue(typeof (TEvent), out list)) {
                list = new List<Action<IEvent>>();
                Listeners.Add(typeof (TEvent), list);
            }

            list.Add(action);
        }

        public static void Unsubscribe<TEvent>(Action<IEvent> action) where TEvent : IEvent {
            UnsubscribedList.Add(new KeyValuePair<Type, Action<IEvent>>(typeof (TEvent), action));
        }

        public static void UnsubscribeAll(object obj) {
            foreach (var t in Listeners) {
                foreach (var listen in t.Value) {
                    if (listen.Target == obj) {
                        UnsubscribedList.Add(new KeyValuePair<Type, Action<IEvent>>(t.Key, listen));
                    }
                }
            }
        }

        public static void Reset() {
            Listeners.Clear();
            UnsubscribedList.Clear();
        }

        #region Members
        private static Logger _log = Debug.Logging.GetLogger("EventManager");
        private static readonly Dictionary<Type, List<Action<IEvent>>> Listeners =
            new Dictionary<Type, List<Action<IEvent>>>();

        private static readonly List<KeyValuePair<Type, Action<IEvent>>> UnsubscribedList =
            new List<KeyValuePair<Type, Action<IEvent>>>();

        #endregion
    }
}
