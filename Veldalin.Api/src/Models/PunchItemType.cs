/*
 * Holds a punch item type's id, name and optional creation time; a missing id reads as 0.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	public class PunchItemType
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
			JsonProperty("created_at"),
		]
		public DateTime? CreatedAt { get; set; }
	}
}
