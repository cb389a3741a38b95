using System.Reflection;

namespace Veldalin.Plugins;

/// <summary>Calls a page script's callback (a COM dispatch object handed to a host object) with a value.</summary>
internal static class WebViewDispatcher
{
    public static void Invoke(object callback, object value)
    {
        if (callback is null)
        {
            return;
        }
        if (callback is Delegate d)
        {
            d.DynamicInvoke(value);
        }
        else
        {
            callback.GetType().InvokeMember(string.Empty, BindingFlags.InvokeMethod, null, callback, new[] { value });
        }
    }
}
