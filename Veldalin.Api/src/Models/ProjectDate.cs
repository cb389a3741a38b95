/*
 * Pairs a name with a non-nullable date, so a JSON null date fails deserialization.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectDate
	{
		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("date"),
		]
		public DateTime Date { get; set; }
	}
}
