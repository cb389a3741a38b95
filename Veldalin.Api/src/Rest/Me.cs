/*
 * Holds the id, login and name fields of a JSON user record.
 */
using Newtonsoft.Json;

#pragma warning disable IDE1006 // Naming Styles

namespace Veldalin.Api.Rest
{
	/// <summary>
	/// Without OptIn, any public property added here is serialized too.
	/// </summary>
	public class Me
	{
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("login")]
		public string Login { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}
}
