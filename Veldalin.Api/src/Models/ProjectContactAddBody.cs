/*
 * Wraps one nested user object under the JSON key user.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectContactAddBody
	{
		[
			JsonProperty("user"),
		]
		public ProjectContactAddBodyUser User { get; set; }
	}
}
