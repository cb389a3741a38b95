/*
 * Wraps the JSON "tools" array, read into Tool objects.
 */
using Newtonsoft.Json;

#pragma warning disable IDE1006		// Naming Styles

namespace Veldalin.Api.Rest
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PermissionsSettings
	{
		[JsonProperty("tools")]
		public Tool[] Tools { get; set; }
	}
}
