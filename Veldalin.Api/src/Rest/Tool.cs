/*
 * Describes one tool entry from the permissions JSON: its ids and names, the actions it permits,
 * and the user's access level as a nested object.
 */
using Newtonsoft.Json;

#pragma warning disable IDE1006		// Naming Styles
#pragma warning disable SA1402		// File may only contain a single type

namespace Veldalin.Api.Rest
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Tool
	{
		[JsonProperty("domain_id")]
		public long DomainId { get; set; }

		[JsonProperty("friendly_name")]
		public string FriendlyName { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// The JSON key "permitted_actions" is read into this array of GranularPermission.
		/// </summary>
		[JsonProperty("permitted_actions")]
		public GranularPermission[] GranularPermissions { get; set; }

		[JsonProperty("user_access_level")]
		public AccessLevel UserAccessLevel { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class AccessLevel
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}

	/// <summary>
	/// This class has no OptIn attribute, so every public property is serialized, not just the
	/// tagged ones.
	/// </summary>
	public class GranularPermission
	{
		[JsonProperty("action_name")]
		public string Name { get; set; }

		[JsonProperty("tool_name")]
		public string ToolName { get; set; }
	}
}
