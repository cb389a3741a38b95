/*
 * Holds a nullable id and a name, both bound by opt-in JSON properties.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectOwnerType
	{
		[
			JsonProperty("id"),
		]
		public long? Id { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }
	}
}
