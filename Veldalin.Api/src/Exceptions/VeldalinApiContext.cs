namespace Veldalin.Api.Exceptions;

/// <summary>
/// Request and response details attached to a VeldalinException; either side may be null if
/// building it failed.
/// </summary>
public class VeldalinApiContext
{
	public VeldalinRequestContext? Request { get; set; }

	public VeldalinResponseContext? Response { get; set; }
}
