/*
 * Splits a sync result into an Entities array of cost codes and an Errors array of entries with
 * messages.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectCostCodeSyncResponse
	{
		[
			JsonProperty("entities"),
		]
		public ProjectCostCode[] Entities { get; set; }

		[
			JsonProperty("errors"),
		]
		public ProjectCostCodeSyncError[] Errors { get; set; }
	}
}
