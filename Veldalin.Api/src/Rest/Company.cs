/*
 * Maps a JSON company object to a POCO; because of OptIn, only the three tagged properties are
 * read or written.
 */
using Newtonsoft.Json;

#pragma warning disable IDE1006 // Naming Styles

namespace Veldalin.Api.Rest
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Company
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("is_active")]
		public bool IsActive { get; set; }
	}
}
