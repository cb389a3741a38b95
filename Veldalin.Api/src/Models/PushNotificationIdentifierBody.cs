/*
 * Carries only the identifier value, written under the key value.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PushNotificationIdentifierBody
	{
		[
			JsonProperty("value"),
		]
		public string Value { get; set; }
	}
}
