/*
 * Mirrors a punch item with its creator, location, status, images, assignees, assignments, trade
 * and type as nested objects. Id, Position and IsPrivate are non-nullable, so missing keys read as
 * 0 or false, while a missing due date stays null.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PunchItem
	{
		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("due_date"),
		]
		public DateTime? DueDate { get; set; }

		[
			JsonProperty("created_by"),
		]
		public User CreatedBy { get; set; }

		[
			JsonProperty("description"),
		]
		public string Description { get; set; }

		[
			JsonProperty("location"),
		]
		public Location Location { get; set; }

		[
			JsonProperty("position"),
		]
		public int Position { get; set; }

		[
			JsonProperty("private"),
		]
		public bool IsPrivate { get; set; }

		[
			JsonProperty("status"),
		]
		public string Status { get; set; }

		/// <summary>
		/// Images and WebImages use the same Attachment type from different keys, images and
		/// web_images.
		/// </summary>
		[
			JsonProperty("images"),
		]
		public Attachment[] Images { get; set; }

		[
			JsonProperty("web_images"),
		]
		public Attachment[] WebImages { get; set; }

		[
			JsonProperty("assignees"),
		]
		public User[] Assignees { get; set; }

		[
			JsonProperty("assignments"),
		]
		public Assignment[] Assignments { get; set; }

		[
			JsonProperty("trade"),
		]
		public Trade Trade { get; set; }

		/// <summary>
		/// Type is read from punch_item_type, not from a key named type.
		/// </summary>
		[
			JsonProperty("punch_item_type"),
		]
		public PunchItemType Type { get; set; }
	}
}
