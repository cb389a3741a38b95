/*
 * Holds font size plus color, stroke and fill strings under camelCase keys.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PropertyValues
	{
		[
			JsonProperty("fontSize"),
		]
		public int FontSize { get; set; }

		/// <summary>
		/// The empty default holds only when the key is absent; an explicit JSON null overwrites
		/// it.
		/// </summary>
		[
			JsonProperty("color"),
		]
		public string Color { get; set; } = string.Empty;

		[
			JsonProperty("stroke"),
		]
		public string Stroke { get; set; } = string.Empty;

		[
			JsonProperty("fill"),
		]
		public string Fill { get; set; } = string.Empty;
	}
}
