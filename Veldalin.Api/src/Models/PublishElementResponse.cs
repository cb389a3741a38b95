/*
 * Json.NET fills the private setter through JsonProperty; other code can only read it.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PublishElementResponse
	{
		[
			JsonProperty("new_layer_id"),
		]
		public long? NewLayerId { get; private set; }
	}
}
