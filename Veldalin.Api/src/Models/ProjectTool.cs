/*
 * Describes one tool with id, engine name, title, position and active and required flags; its
 * value fields are non-nullable, so missing keys read as 0 or false.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectTool
	{
		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		[
			JsonProperty("engine_name"),
		]
		public string EngineName { get; set; }

		[
			JsonProperty("is_active"),
		]
		public bool IsActive { get; set; }

		[
			JsonProperty("position"),
		]
		public int Position { get; set; }

		[
			JsonProperty("required"),
		]
		public bool Required { get; set; }

		[
			JsonProperty("title"),
		]
		public string Title { get; set; }
	}
}
