/*
 * Event data pairing a name with an untyped value, either of which may be null.
 */
namespace Veldalin.Plugins;

public class InternalEventArgs : EventArgs
{
    public string EventName { get; set; }

    public object EventValue { get; set; }
}
