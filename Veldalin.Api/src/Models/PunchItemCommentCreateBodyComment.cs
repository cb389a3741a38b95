/*
 * Carries only the comment text, written under the key body.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	public class PunchItemCommentCreateBodyComment
	{
		[
			JsonProperty("body"),
		]
		public string Body { get; set; }
	}
}
