using System;

namespace Veldalin.Api.Config;

/// <summary>
/// The monthly sandbox configuration.
/// </summary>
public sealed class MonthlySandboxConfig : VeldalinConfig
{
	/// <summary>
	/// Constants are used because the base constructor reads ApiHost before this class's
	/// constructor body runs.
	/// </summary>
	private const string DefaultApiHost = "api-monthly.veldalin.com";
	/// <summary>
	/// Login host for the monthly sandbox, used to build VeldalinAuthUri.
	/// </summary>
	private const string DefaultAuthHost = "login-monthly.veldalin.com";

	/// <summary>
	/// Create a new <see cref="MonthlySandboxConfig" />.
	/// </summary>
	/// <param name="clientId">The client ID.</param>
	/// <param name="clientSecret">The client secret.</param>
	/// <param name="redirectUri">The authorization code grant redirect URI.</param>
	public MonthlySandboxConfig(string clientId, string clientSecret, Uri redirectUri)
		: base(clientId, clientSecret, redirectUri)
	{
	}

	/// <summary>
	/// The monthly sandbox API hostname.
	/// </summary>
	protected override string ApiHost => DefaultApiHost;

	/// <summary>
	/// The monthly sandbox oauth hostname.
	/// </summary>
	protected override string AuthHost => DefaultAuthHost;
}
