/*
 * Holds the signed-in user. It refreshes the user each time the messenger delivers an
 * authentication change, then announces the result with a UserChangedMessage. The user is fetched
 * only when the API reports an authenticated session; otherwise, or when either call throws, it
 * becomes null.
 */
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api.Models;

namespace Veldalin.Plugins;

/// <summary>Keeps the signed-in user: fetched when authentication changes, cleared on sign-out.</summary>
internal sealed class SessionManager : IRecipient<AuthenticationChangedMessage>
{
    private readonly ApiManager _api;
    private readonly IMessenger _messenger;

    public SessionManager(ApiManager api, IMessenger messenger)
    {
        _api = api;
        _messenger = messenger;
        messenger.RegisterAll(this);
    }

    public User User { get; private set; }

    /// <summary>
    /// async void returns to the sender at the first await, so User changes later, possibly on
    /// another thread because of ConfigureAwait(false).
    /// </summary>
    public async void Receive(AuthenticationChangedMessage message)
    {
        try
        {
            User = await _api.IsAuthenticated().ConfigureAwait(false) ? await _api.GetCurrentUser().ConfigureAwait(false) : null;
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
            User = null;
        }
        // Sent after success and after a logged failure alike, so listeners can re-read User.
        _messenger.Send(new UserChangedMessage());
    }
}
