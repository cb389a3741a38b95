using System;

namespace Veldalin.Api.Config;

/// <summary>
/// Configuration for SDK operations.
/// </summary>
public interface IVeldalinConfig
{
	/// <summary>
	/// The client ID.
	/// </summary>
	string ClientId { get; }

	/// <summary>
	/// The client secret.
	/// </summary>
	string ClientSecret { get; }

	/// <summary>
	/// The HTTP user agent.
	/// </summary>
	string UserAgent { get; set; }

	/// <summary>
	/// The Veldalin authentication URI. Settable so a caller can point the SDK at another server.
	/// </summary>
	Uri VeldalinAuthUri { get; set; }

	/// <summary>
	/// The Veldalin API URI. Settable so a caller can point the SDK at another server.
	/// </summary>
	Uri VeldalinApiUri { get; set; }

	/// <summary>
	/// The authorized company ID; 0 means none.
	/// </summary>
	long VeldalinCompanyId { get; set; }

	/// <summary>
	/// The authorization code grant redirect URI.
	/// </summary>
	Uri RedirectUri { get; }
}
