using System;

namespace Veldalin.Api.Config;

/// <summary>
/// Base configuration for SDK operations.
/// </summary>
public class VeldalinConfig : IVeldalinConfig
{
	private const string DefaultApiHost = "api.veldalin.com";
	private const string DefaultAuthHost = "login.veldalin.com";
	private const string DefaultUserAgent = $"Veldalin .NET SDK";
	private const string HttpsScheme = "https";
	/// <summary>
	/// Default port for https, so BuildUri leaves it out of the resulting URI.
	/// </summary>
	private const int HttpsPort = 443;

	/// <summary>
	/// Create a new <see cref="VeldalinConfig" />.
	/// </summary>
	/// <param name="clientId">The client ID.</param>
	/// <param name="clientSecret">The client secret.</param>
	/// <param name="redirectUri">The authorization code grant redirect URI.</param>
	public VeldalinConfig(string clientId, string clientSecret, Uri redirectUri)
	{
		ClientId = clientId;
		ClientSecret = clientSecret;
		RedirectUri = redirectUri;

		// Virtual host, port and scheme are read here in the base constructor. An override must
		// not depend on fields set by a derived constructor, because those are still unset at this
		// point.
		VeldalinApiUri = BuildUri(ApiScheme, ApiHost, ApiPort);
		VeldalinAuthUri = BuildUri(AuthScheme, AuthHost, AuthPort);
	}

	/// <summary>
	/// The client ID.
	/// </summary>
	public string ClientId { get; }

	/// <summary>
	/// The client secret.
	/// </summary>
	public string ClientSecret { get; }

	/// <summary>
	/// The HTTP user agent.
	/// </summary>
	public string UserAgent { get; set; } = DefaultUserAgent;

	/// <summary>
	/// The Veldalin authentication URI.
	/// </summary>
	public Uri VeldalinAuthUri { get; set; }

	/// <summary>
	/// The Veldalin API URI.
	/// </summary>
	public Uri VeldalinApiUri { get; set; }

	/// <summary>
	/// The authorized company ID.
	/// </summary>
	public long VeldalinCompanyId { get; set; }

	/// <summary>
	/// The authorization code grant redirect URI.
	/// </summary>
	public Uri RedirectUri { get; }

	/// <summary>
	/// The Veldalin API hostname.
	/// </summary>
	protected virtual string ApiHost { get; } = DefaultApiHost;

	/// <summary>
	/// The Veldalin API port.
	/// </summary>
	protected virtual int ApiPort { get; } = HttpsPort;

	/// <summary>
	/// The Veldalin API scheme.
	/// </summary>
	protected virtual string ApiScheme { get; } = HttpsScheme;

	/// <summary>
	/// The Veldalin oauth hostname.
	/// </summary>
	protected virtual string AuthHost { get; } = DefaultAuthHost;

	/// <summary>
	/// The Veldalin API port.
	/// </summary>
	protected virtual int AuthPort { get; } = HttpsPort;

	/// <summary>
	/// The Veldalin API scheme.
	/// </summary>
	protected virtual string AuthScheme { get; } = HttpsScheme;

	private static Uri BuildUri(string protocol, string host, int port)
	{
		// Zero and negative ports become -1, which makes UriBuilder use the scheme's default port.
		var uriBuilder = new UriBuilder
		{
			Scheme = protocol,
			Host = host,
			Port = port <= 0 ? -1 : port, // use default port for unspecified or invalid ports
		};

		return uriBuilder.Uri;
	}
}
