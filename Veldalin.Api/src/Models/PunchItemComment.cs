/*
 * Holds one punch item comment with its body, attachments, creator, creation time and a type
 * string; only Id is non-nullable, so a missing id reads as 0.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PunchItemComment
	{
		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		[
			JsonProperty("attachments"),
		]
		public Attachment[] Attachments { get; set; }

		[
			JsonProperty("body"),
		]
		public string Body { get; set; }

		[
			JsonProperty("created_at"),
		]
		public DateTime? CreatedAt { get; set; }

		[
			JsonProperty("created_by"),
		]
		public User CreatedBy { get; set; }

		[
			JsonProperty("type"),
		]
		public string Type { get; set; }
	}
}
