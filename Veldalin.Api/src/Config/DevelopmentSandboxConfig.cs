using System;

namespace Veldalin.Api.Config;

/// <summary>
/// The development sandbox configuration which is used for integration development.
/// </summary>
public sealed class DevelopmentSandboxConfig : VeldalinConfig
{
	/// <summary>
	/// Constants are used because the base constructor reads ApiHost before this class's
	/// constructor body runs.
	/// </summary>
	private const string DefaultApiHost = "sandbox.veldalin.com";
	/// <summary>
	/// Login host for the development sandbox, used to build VeldalinAuthUri.
	/// </summary>
	private const string DefaultAuthHost = "login-sandbox.veldalin.com";

	/// <summary>
	/// Create a new <see cref="DevelopmentSandboxConfig" />.
	/// </summary>
	/// <param name="clientId">The client ID.</param>
	/// <param name="clientSecret">The client secret.</param>
	/// <param name="redirectUri">The authorization code grant redirect URI.</param>
	public DevelopmentSandboxConfig(string clientId, string clientSecret, Uri redirectUri)
		: base(clientId, clientSecret, redirectUri)
	{
	}

	/// <summary>
	/// The development sandbox API hostname.
	/// </summary>
	protected override string ApiHost => DefaultApiHost;

	/// <summary>
	/// The development sandbox oauth hostname.
	/// </summary>
	protected override string AuthHost => DefaultAuthHost;
}
