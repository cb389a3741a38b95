/*
 * Maps a JSON file record onto four properties; Id is a plain long, so a missing id reads as 0.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	public class ProstoreFile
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
			JsonProperty("url"),
		]
		public string Url { get; set; }

		[
			JsonProperty("filename"),
		]
		public string Filename { get; set; }
	}
}
