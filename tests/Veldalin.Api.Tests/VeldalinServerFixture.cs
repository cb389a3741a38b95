using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.RequestHandlers;
using Veldalin.Api.Services;
using Veldalin.Tests;
using Xunit;

namespace Veldalin.Api.Tests;

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<VeldalinServerFixture>
{
}

/// <summary>
/// One API stand-in for all tests of the "server" collection, which run one after another as they
/// share its forced failures and token lifetime.
/// </summary>
public sealed class VeldalinServerFixture : IDisposable
{
    public const string ClientId = "veldalin-tests";

    private readonly VeldalinServerProcess _server = new();

    // Sign-in reads the code from the redirect, so redirects are not followed.
    private readonly HttpClient _http = new(new HttpClientHandler { AllowAutoRedirect = false });

    public VeldalinServerFixture()
    {
        // The SDK sends its bearer token only to allow-listed hosts, "localhost" among them.
        Uri = new UriBuilder(_server.Uri) { Host = "localhost" }.Uri;
    }

    public Uri Uri { get; }

    /// <summary>
    /// The stand-in's address by IP, a host off the SDK's allow-list.
    /// </summary>
    public Uri IpUri => _server.Uri;

    /// <summary>
    /// A client built as the plug-ins build it, with the session kept in memory.
    /// </summary>
    public VeldalinClient NewClient()
    {
        var config = new VeldalinConfig(ClientId, "secret", new Uri("http://localhost/callback")) { VeldalinApiUri = Uri, VeldalinAuthUri = Uri };
        var converter = new VeldalinJsonConverter();
        var service = new VeldalinService(new VeldalinRequestHandler(new HttpClientHandler()));
        return new VeldalinClient(config, converter, service, new MemoryAuthRepository(config, service, converter));
    }

    public async Task SignInAsync(VeldalinClient client)
    {
        using var reply = await _http.GetAsync(client.Auth.AuthorizationUrl);
        await client.Auth.AuthenticateAsync(HttpUtility.ParseQueryString(reply.Headers.Location!.Query)["code"]);
    }

    /// <summary>
    /// POST /_stub/{control} (fail, config).
    /// </summary>
    public Task<JsonNode?> StubAsync(string control, object body) => SendAsync(HttpMethod.Post, "_stub/" + control, body);

    /// <summary>
    /// A plain HTTP call to the stand-in, for storing or reading what the SDK has no call for.
    /// </summary>
    public async Task<JsonNode?> SendAsync(HttpMethod method, string path, object? body = null, string? token = null)
    {
        using var request = new HttpRequestMessage(method, new Uri(Uri, path)) { Content = body == null ? null : JsonContent.Create(body) };
        if (token != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        using var reply = await _http.SendAsync(request);
        reply.EnsureSuccessStatusCode();
        return JsonNode.Parse(await reply.Content.ReadAsStringAsync());
    }

    public void Dispose()
    {
        _http.Dispose();
        _server.Dispose();
    }

    /// <summary>
    /// The plug-ins keep the session in Windows Credential Manager; here it stays in memory.
    /// </summary>
    private sealed class MemoryAuthRepository : AuthRepository
    {
        private OAuthSession? _session;

        public MemoryAuthRepository(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter)
            : base(config, service, converter, null)
        {
        }

        protected override Task<OAuthSession?> GetSessionAsync(CancellationToken cancellationToken = default) => Task.FromResult(_session);

        protected override Task SetSessionAsync(OAuthSession? session, CancellationToken cancellationToken = default)
        {
            _session = session;
            return Task.CompletedTask;
        }
    }
}
