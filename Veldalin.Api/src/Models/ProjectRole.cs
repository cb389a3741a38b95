/*
 * Links a named role to a contact id; ContactId is a plain long, so a missing contact_id reads as
 * 0.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectRole
	{
		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("role"),
		]
		public string Role { get; set; }

		[
			JsonProperty("contact_id"),
		]
		public long ContactId { get; set; }
	}
}
