/*
 * Describes one cost code change inside a sync body, with position, code, name, origin fields and
 * parent and standard code ids.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectCostCodeSyncBodyUpdate
	{
		/// <summary>
		/// Id is left out of the JSON entirely when null, whereas the other null fields here are
		/// written as explicit nulls under default settings.
		/// </summary>
		[
			JsonProperty("id", NullValueHandling = NullValueHandling.Ignore),
		]
		public long? Id { get; set; }

		[
			JsonProperty("sub_job_id"),
		]
		public long? SubJobId { get; set; }

		[
			JsonProperty("position"),
		]
		public int? Position { get; set; }

		[
			JsonProperty("code"),
		]
		public string Code { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("origin_data"),
		]
		public string OriginData { get; set; }

		[
			JsonProperty("origin_id"),
		]
		public string OriginId { get; set; }

		[
			JsonProperty("parent_id"),
		]
		public long? ParentId { get; set; }

		[
			JsonProperty("standard_cost_code_id"),
		]
		public long? StandardCostCodeId { get; set; }
	}
}
