/*
 * Exposes the current session's user to page script through COM, and turns each UserChangedMessage
 * from the shared messenger into a "userChanged" publish carrying the login. The constructor
 * registers with the messenger; Dispose unregisters and calls UnsubscribeAll.
 */
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

/// <summary>The "session" object pages reach from script: the signed-in user and its changes.</summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public sealed class SessionHostObject : BaseHostObject, IDisposable, IRecipient<UserChangedMessage>
{
    public SessionHostObject() => PluginHost.Messenger.RegisterAll(this);

    /// <summary>
    /// Each getter reads PluginHost.Session on every call, so it gives null while there is no
    /// session or no user.
    /// </summary>
    public long? UserId => PluginHost.Session?.User?.Id;
    public string UserLogin => PluginHost.Session?.User?.Login;
    public string UserName => PluginHost.Session?.User?.Name;

    public void Receive(UserChangedMessage message) => Publish("userChanged", UserLogin);

    public void Dispose()
    {
        PluginHost.Messenger.UnregisterAll(this);
        UnsubscribeAll();
    }
}
