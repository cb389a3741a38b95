using System.Runtime.InteropServices;

namespace Veldalin.Plugins;

/// <summary>
/// COM-visible with a dual interface so scripts in the embedded web page can call these methods.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public abstract class BaseHostObject
{
    /// <summary>
    /// Keyed by event name and callback so the same pair can be found again to unsubscribe.
    /// </summary>
    readonly Dictionary<(string, object), EventHandler<InternalEventArgs>> _handlers = new();

    #region Methods

    /// <summary>
    /// Subscribe for an internal plugin event.
    /// </summary>
    /// <param name="eventName">The event name.</param>
    /// <param name="callback">The JavaScript callback function.</param>
    public void Subscribe(string eventName, object callback)
    {
        // Every handler receives all published events and filters them by name.
        EventHandler<InternalEventArgs> handler = (sender, e) =>
        {
            if (e.EventName == eventName)
            {
                // Callback is invoked through WebViewDispatcher so it runs where the page script
                // can be reached.
                WebViewDispatcher.Invoke(callback, e.EventValue);
            }
        };

        // Subscribing the same pair again replaces the stored handler, but the old one stays
        // attached and both fire.
        _handlers[(eventName, callback)] = handler;
        _internalEvent += handler;
    }

    /// <summary>
    /// Unsubscribe for an internal plugin event.
    /// </summary>
    /// <param name="eventName">The event name.</param>
    /// <param name="callback">The JavaScript callback function.</param>
    public void Unsubscribe(string eventName, object callback)
    {
        // Unknown pairs are ignored.
        if (_handlers.TryGetValue((eventName, callback), out var handler) && _handlers.Remove((eventName, callback)))
        {
            _internalEvent -= handler;
        }
    }

    /// <summary>
    /// Unsubscribe for all internal plugin events.
    /// </summary>
    public void UnsubscribeAll()
    {
        _handlers.Clear();
        // Clearing the event drops all handlers together, matching the emptied dictionary.
        _internalEvent = null;
    }

    /// <summary>
    /// Publish to internal plugin for all internal plugin events.
    /// </summary>
    /// <param name="eventName">The event name.</param>
    /// <param name="eventArgs">The event value arguments to pass to the callback.</param>
    protected void Publish(string eventName, object eventArgs = null)
    {
        _internalEvent?.Invoke(this, new InternalEventArgs
        {
            EventName = eventName,
            EventValue = eventArgs,
        });
    }

    #endregion Methods

    #region Events

    event EventHandler<InternalEventArgs> _internalEvent;

    #endregion Events
}
