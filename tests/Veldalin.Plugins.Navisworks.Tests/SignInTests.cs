using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Models;
using Veldalin.Plugins.CredentialManager;
using Xunit;
using File = System.IO.File;

namespace Veldalin.Plugins.Navisworks.Tests;

[Collection("navisworks")]
public class SignInTests(NavisworksFixture navisworks)
{
    [Fact]
    public async Task SignInThroughApiManager()
    {
        using var changes = new MessageInbox<AuthenticationChangedMessage>();
        using var session = new SessionHostObject();
        var pageHeard = new ConcurrentQueue<object>();
        session.Subscribe("userChanged", new Action<object>(pageHeard.Enqueue));

        // The Development configuration points the authorize URL at the stand-in, back to the UI service's callback.
        Assert.StartsWith("http://localhost:5000/oauth/authorize?response_type=code&client_id=YOUR_CLIENT_ID&redirect_uri=http%3A%2F%2F127.0.0.1%3A5000%2Fcallback", PluginHost.Api.AuthorizeUrl);
        Assert.EndsWith("&mobile=true", PluginHost.Api.AuthorizeUrl);
        await navisworks.SignInAsync();

        Assert.NotNull(await changes.Next());
        Assert.True(await PluginHost.Api.IsAuthenticated());
        Assert.Equal("YOUR_CLIENT_ID", (await PluginHost.Api.GetCurrentUser()).Login);
        // SessionManager fetches the user on the change and the session host object tells the page.
        Assert.True(await Probe.Eventually(() => pageHeard.Contains("YOUR_CLIENT_ID")));
        Assert.Equal("YOUR_CLIENT_ID", PluginHost.Session.User.Login);
        Assert.Equal(PluginHost.Session.User.Id, session.UserId);
    }

    [Fact]
    public async Task SignOutRevokesTheSessionAndClearsTheUser()
    {
        await navisworks.SignInQuietlyAsync();
        var token = await PluginHost.Api.GetAccessTokenAsync();
        using var changes = new MessageInbox<AuthenticationChangedMessage>();

        await PluginHost.Api.Logout();

        Assert.NotNull(await changes.Next());
        Assert.False(await PluginHost.Api.IsAuthenticated());
        Assert.True(await Probe.Eventually(() => PluginHost.Session.User == null));
        using var http = new HttpClient();
        using var me = new HttpRequestMessage(HttpMethod.Get, new Uri(navisworks.Server.Uri, "rest/v1.0/me"));
        me.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        Assert.Equal(HttpStatusCode.Unauthorized, (await http.SendAsync(me)).StatusCode);
        // Signing out again, or with a code the sign-in service rejects, leaves the plug-in signed out without throwing.
        await PluginHost.Api.Logout();
        await PluginHost.Api.GetAccessToken("not-a-code");
        Assert.False(await PluginHost.Api.IsAuthenticated());
    }

    [Fact]
    public async Task ApiAnswersDecideWhatTheCallerSees()
    {
        await navisworks.SignInQuietlyAsync();

        // Forbidden reaches the caller and keeps the session.
        await navisworks.Stub("_stub/fail", "{\"status\":403,\"count\":1}");
        await Assert.ThrowsAsync<VeldalinForbiddenException>(() => PluginHost.Api.GetProjectPermissions(1, 2));
        Assert.True(await PluginHost.Api.IsAuthenticated());

        // A session revoked elsewhere: the call is refused, its refresh too, and the plug-in is signed out.
        using (var http = new HttpClient())
        {
            var revoke = new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = StoredSession().RefreshToken });
            (await http.PostAsync(new Uri(navisworks.Server.Uri, "oauth/revoke"), revoke)).EnsureSuccessStatusCode();
        }
        Assert.Null(await PluginHost.Api.GetCurrentUser());
        Assert.False(await PluginHost.Api.IsAuthenticated());
        Assert.True(await Probe.Eventually(() => PluginHost.Session.User == null));
    }

    [Fact]
    public async Task RefreshTimerRenewsTheSessionWithinItsWindowWhenTheFlagIsOn()
    {
        await navisworks.SignInQuietlyAsync();
        var session = StoredSession();
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        try
        {
            // Another instance signs in with a session past 90% of its lifetime: with the flag off, no timer.
            await AnotherInstanceSignsInAsync(session, now - session.ExpiresIn * 9 / 10 - 1);
            await Task.Delay(1000);
            Assert.Equal(session.AccessToken, StoredSession().AccessToken);

            // At 70% of its lifetime, the flag on: the timer waits for 75% to 90%.
            StoreSession(session, now - session.ExpiresIn * 7 / 10);
            await FlagFile.WriteAsync("{\"auto-refresh-token\":true}", FeatureFlag.AutoRefreshToken, true);
            await Task.Delay(1000);
            Assert.Equal(session.AccessToken, StoredSession().AccessToken);

            // Past 90%, the flag on: renewed at once.
            await AnotherInstanceSignsInAsync(session, now - session.ExpiresIn * 9 / 10 - 1);
            Assert.True(await Probe.Eventually(() => StoredSession().AccessToken != session.AccessToken));
            Assert.True(StoredSession().CreatedAt >= now);
            Assert.Equal("YOUR_CLIENT_ID", (await PluginHost.Api.GetCurrentUser()).Login);
        }
        finally
        {
            await FlagFile.ResetAsync();
        }
    }

    /// <summary>
    /// What another Navisworks signing in does: its session in the shared Credential Manager, and the marker file the
    /// plug-in watches created anew.
    /// </summary>
    private static async Task AnotherInstanceSignsInAsync(OAuthSession session, long createdAt)
    {
        var marker = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".veldalin", "credentialManager.json");
        File.Delete(marker);
        await Task.Delay(300);
        using var changes = new MessageInbox<AuthenticationChangedMessage>();
        StoreSession(session, createdAt);
        File.WriteAllText(marker, string.Empty);
        Assert.NotNull(await changes.Next());
    }

    /// <summary>The session as the plug-in keeps it in the (stood-in) Windows Credential Manager.</summary>
    private static OAuthSession StoredSession() => JsonConvert.DeserializeObject<OAuthSession>(CredentialStore.ReadCredential().Password);

    private static void StoreSession(OAuthSession session, long createdAt)
    {
        session.CreatedAt = createdAt;
        CredentialStore.WriteCredential(JsonConvert.SerializeObject(session));
    }
}
