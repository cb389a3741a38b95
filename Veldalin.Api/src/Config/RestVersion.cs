namespace Veldalin.Api.Config;

/// <summary>
/// REST API versions; each maps to a path prefix ("rest/v1.0/", "rest/v1.1/", "rest/v2.0/").
/// </summary>
public enum RestVersion
{
	V1_0,
	V1_1,
	V2_0,
}
