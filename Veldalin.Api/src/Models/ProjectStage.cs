/*
 * Holds a stage id, name and bidding flag; a missing is_bidding_stage reads as false because the
 * flag is not nullable.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectStage
	{
		[
			JsonProperty("id"),
		]
		public long? Id { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("is_bidding_stage"),
		]
		public bool IsBiddingStage { get; set; }
	}
}
