using System.Collections.Generic;

namespace JaltaBex
{
    /// <summary>
    /// Root of everything that sends events: listeners are kept per event type, and each
    /// dispatch hands them the shared event of that type from JaltaBexEventManager.
    /// </summary>
    public class JaltaBexEventDispatcher
    {
        public string name;

        private Dictionary<string, JaltaBexEventHandler> listeners = new Dictionary<string, JaltaBexEventHandler>();

        public void addEventListener(string type, JaltaBexEventHandler handler)
        {
            JaltaBexEventHandler current;
            listeners.TryGetValue(type, out current);
            listeners[type] = current + handler;
        }

        public void removeEventListener(string type, JaltaBexEventHandler handler)
        {
            JaltaBexEventHandler current;
            if (listeners.TryGetValue(type, out current))
            {
                listeners[type] = current - handler;
            }
        }

        public void removeAllEventListeners()
        {
            listeners.Clear();
        }

        /// <summary>
        /// The handlers are taken before any of them runs, so one may remove listeners or dispose
        /// this sender while the others are still called.
        /// </summary>
        public void dispatchEvent(string type, object data = null, JaltaBexEventDispatcher target = null)
        {
            JaltaBexEventHandler handlers;
            if (!listeners.TryGetValue(type, out handlers) || handlers == null)
            {
                return;
            }
            JaltaBexEvent evt = JaltaBexEventManager.getEvent(type);
            evt.data = data;
            evt.setEventDispatcher(target != null ? target : this);
            handlers(evt);
        }
    }
}
