/*
 * Holds just the nullable id of the parent referenced by cost code records.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectCostCodeOtherPart0Parent
	{
		[
			JsonProperty("id"),
		]
		public long? Id { get; set; }
	}
}
