/*
 * Wraps an array of cost code updates under the JSON key updates.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectCostCodeSyncBody
	{
		[
			JsonProperty("updates"),
		]
		public ProjectCostCodeSyncBodyUpdate[] Updates { get; set; }
	}
}
