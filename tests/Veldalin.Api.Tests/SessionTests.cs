using System;
using System.Threading.Tasks;
using Veldalin.Api.Exceptions;
using Xunit;

namespace Veldalin.Api.Tests;

[Collection("server")]
public class SessionTests : IDisposable
{
    private readonly VeldalinServerFixture _server;
    private readonly VeldalinClient _client;

    public SessionTests(VeldalinServerFixture server)
    {
        _server = server;
        _client = server.NewClient();
    }

    [Fact]
    public async Task SignIn_RefreshesExpiredAndRejectedTokens_ThenLogsOut()
    {
        var authenticated = 0;
        var invalidated = 0;
        _client.Auth.SessionAuthenticated += (_, _) => authenticated++;
        _client.Auth.SessionInvalidated += (_, _) => invalidated++;

        // A lifetime below the SDK's 30 s skew: the token counts as expired at once.
        await _server.StubAsync("config", new { expires_in = 20 });
        try
        {
            await _server.SignInAsync(_client);
        }
        finally
        {
            // Restored in finally so that a failed sign-in doesn't leave later tests with tokens
            // that expire at once.
            await _server.StubAsync("config", new { expires_in = 7200 });
        }

        Assert.Equal(1, authenticated);
        // The token from sign-in already counts as expired, so reading it refreshes the session
        // and raises SessionAuthenticated a second time.
        var refreshed = await _client.Auth.GetAccessTokenAsync();
        Assert.Equal(2, authenticated);

        // One forced 401: the call below refreshes the token and retries, then succeeds, so
        // authenticated rises to 3 and the token changes.
        await _server.StubAsync("fail", new { status = 401, count = 1 });
        Assert.Equal(VeldalinServerFixture.ClientId, (await _client.Me.ShowAsync()).ResponseObject.Login);
        Assert.Equal(3, authenticated);
        Assert.NotEqual(refreshed, await _client.Auth.GetAccessTokenAsync());

        await _client.Auth.LogoutAsync();
        Assert.Equal(1, invalidated);
        Assert.Null(await _client.Auth.GetAccessTokenAsync());
        // With no session left, a second logout throws.
        await Assert.ThrowsAsync<VeldalinTokenDoesNotExistException>(() => _client.Auth.LogoutAsync());
    }

    [Theory]
    [InlineData(401, typeof(VeldalinUnauthorizedException))]
    [InlineData(404, typeof(VeldalinNotFoundException))]
    [InlineData(429, typeof(VeldalinRateLimitedException))]
    public async Task ErrorStatus_ThrowsTypedExceptionWithContext(int status, Type expected)
    {
        await _server.SignInAsync(_client);

        // A 401 is retried exactly once after a refresh: two fail the call and none is left over.
        await _server.StubAsync("fail", new { status, count = status == 401 ? 2 : 1 });
        var e = (VeldalinException)await Assert.ThrowsAsync(expected, () => _client.Me.ShowAsync());
        // The reply's pending field must be 0, which shows the call used up every forced failure.
        Assert.Equal(0, (int)(await _server.StubAsync("fail", new { count = 0 }))!["pending"]!);

        Assert.Equal(status, (int)e.StatusCode);
        Assert.Equal("GET", e.Context!.Request!.Method);
        Assert.Equal(new Uri(_server.Uri, "rest/v1.0/me"), e.Context.Request.Url);
        // The context masks the token in the Authorization header.
        Assert.Equal("Bearer ***", e.Context.Request.Headers!["Authorization"]);
        Assert.Equal(status, (int)e.Context.Response!.StatusCode);
        Assert.Equal(3600, e.Context.Response.RateLimitCount);
        Assert.NotNull(e.Error?.Message);
        if (e is VeldalinRateLimitedException limited)
        {
            Assert.Equal((3600, 0), (limited.RateLimitCount, limited.RateLimitRemaining));
            Assert.True(limited.RateLimitResetTime > DateTimeOffset.UtcNow);
        }
    }

    [Fact]
    public async Task BearerToken_IsNotSentToHostOffTheAllowList()
    {
        await _server.SignInAsync(_client);
        _client.Config.VeldalinApiUri = _server.IpUri;

        var e = await Assert.ThrowsAsync<VeldalinUnauthorizedException>(() => _client.Me.ShowAsync());
        Assert.False(e.Context!.Request!.Headers!.ContainsKey("Authorization"));
    }

    public void Dispose() => _client.Dispose();
}
