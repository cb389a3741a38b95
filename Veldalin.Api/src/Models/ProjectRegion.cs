/*
 * Holds a nullable id and a name for a region, read from JSON.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectRegion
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
