/*
 * Holds one question with its date, plain and rich text bodies, creator name, answers and
 * attachments.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class Question
	{
		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		[
			JsonProperty("question_date"),
		]
		public DateTime Date { get; set; }

		[
			JsonProperty("plain_text_body"),
		]
		public string PlainText { get; set; }

		[
			JsonProperty("rich_text_body"),
		]
		public string RichText { get; set; }

		/// <summary>
		/// CreatedBy is a plain string here, whereas punch items carry a User object for their
		/// creator.
		/// </summary>
		[
			JsonProperty("created_by"),
		]
		public string CreatedBy { get; set; }

		[
			JsonProperty("answers"),
		]
		public RfiAnswer[] Answers { get; set; }

		[
			JsonProperty("attachments"),
		]
		public Attachment[] Attachments { get; set; }
	}
}
