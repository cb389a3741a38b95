/*
 * Wraps the comment to create under the JSON key comment.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	public class PunchItemCommentCreateBody
	{
		[
			JsonProperty("comment"),
		]
		public PunchItemCommentCreateBodyComment Comment { get; set; }
	}
}
