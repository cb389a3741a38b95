/*
 * Pairs a schedule type key with its "p6_id" value, both kept as strings.
 */
using Newtonsoft.Json;

#pragma warning disable IDE1006 // Naming Styles

namespace Veldalin.Api.Rest
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ScheduleTypeInfo
	{
		[JsonProperty("key")]
		public string Key { get; set; }

		[JsonProperty("p6_id")]
		public string P6Id { get; set; }
	}
}
