using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Veldalin.Plugins
{
    /// <summary>
    /// Abstract class for establishing host objects.
    /// </summary>
    /// <remarks>
    /// Host objects are interfaces provided by the host to be
    /// accessed by the web view.
    /// </remarks>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public abstract class BaseHostObject
    {
        /// <summary>
        /// Event for notifying JavaScript subscribers.
        /// </summary>
        private event EventHandler<InternalEventArgs> _internalEvent;

        /// <summary>
        /// Handlers added by Subscribe, with the event name and callback they were created for.
        /// </summary>
        private readonly List<Tuple<string, object, EventHandler<InternalEventArgs>>> _subscriptions =
            new List<Tuple<string, object, EventHandler<InternalEventArgs>>>();

        /// <summary>
        /// Subscribe to event from JavaScript.
        /// </summary>
        /// <param name="eventName">Name of event.</param>
        /// <param name="callback">Delegate to raise on event.</param>
        public void Subscribe(string eventName, object callback)
        {
            // Each call adds a new filtering handler. A callback receives only events published
            // under its own name, and it is invoked through WebViewDispatcher.
            EventHandler<InternalEventArgs> handler = (sender, e) =>
            {
                if (e.EventName == eventName)
                    WebViewDispatcher.Invoke(callback, e.EventValue);
            };
            _subscriptions.Add(Tuple.Create(eventName, callback, handler));
            _internalEvent += handler;
        }

        /// <summary>
        /// Unsubscribe to event from JavaScript.
        /// </summary>
        /// <param name="eventName">Name of event.</param>
        /// <param name="callback">Delegate to patch from unsubscribing.</param>
        public void Unsubscribe(string eventName, object callback)
        {
            var entry = _subscriptions.Find(s => s.Item1 == eventName && Equals(s.Item2, callback));
            if (entry != null)
            {
                _subscriptions.Remove(entry);
                _internalEvent -= entry.Item3;
            }
        }

        /// <summary>
        /// Unsubscribes all JavaScript callbacks.
        /// </summary>
        public void UnsubscribeAll()
        {
            // Drops every handler at once. It runs on each navigation so that callbacks from a
            // previous page are not invoked.
            _internalEvent = null;
            _subscriptions.Clear();
        }

        /// <summary>
        /// Publish event to be handled by JavaScript subscribers.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="eventArgs">Optional arguments to include with event.</param>
        protected void Publish(string eventName, object eventArgs = null)
        {
            _internalEvent?.Invoke(this, new InternalEventArgs
            {
                EventName = eventName,
                EventValue = eventArgs
            });
        }
    }

    /// <summary>
    /// Args used for passing along information about the event.
    /// </summary>
    public class InternalEventArgs : EventArgs
    {
        /// <summary>
        /// Name of event.
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Optional value associated with event.
        /// </summary>
        public object EventValue { get; set; }
    }
}
