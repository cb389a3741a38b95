/*
 * Maps a JSON project record, with its address parts, number and timestamps, to a POCO; only
 * tagged properties take part.
 */
using System;
using Newtonsoft.Json;

#pragma warning disable IDE1006 // Naming Styles

namespace Veldalin.Api.Rest
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Project
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("display_name")]
		public string DisplayName { get; set; }

		[JsonProperty("address")]
		public string Address { get; set; }

		[JsonProperty("city")]
		public string City { get; set; }

		[JsonProperty("zip")]
		public string Zip { get; set; }

		[JsonProperty("project_number")]
		public string Number { get; set; }

		/// <summary>
		/// When read through RestJobTaskBase&lt;T&gt;.Send, DateTimeZoneHandling.Local converts
		/// this and UpdatedAt to local time.
		/// </summary>
		[JsonProperty("created_at")]
		public DateTime CreatedAt { get; set; }

		[JsonProperty("updated_at")]
		public DateTime UpdatedAt { get; set; }
	}
}
