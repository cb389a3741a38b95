/*
 * Carries one optional permission template id, written as JSON null when unset.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectContactAddBodyUser
	{
		[
			JsonProperty("permission_template_id"),
		]
		public long? PermissionTemplateId { get; set; }
	}
}
