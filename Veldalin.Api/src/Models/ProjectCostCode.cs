/*
 * Mirrors one cost code record read from JSON, with ids, codes, names, audit timestamps, billing
 * fields, a parent reference and line item types. Nearly every value type is nullable, so a field
 * missing from the payload stays null rather than turning into 0 or false. The class has no opt-in
 * attribute, so Json.NET would also serialize any public property added without JsonProperty,
 * under its C# name.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	public class ProjectCostCode
	{
		[
			JsonProperty("id"),
		]
		public long? Id { get; set; }

		[
			JsonProperty("standard_cost_code_id"),
		]
		public long? StandardCostCodeId { get; set; }

		[
			JsonProperty("budgeted"),
		]
		public bool? Budgeted { get; set; }

		[
			JsonProperty("origin_id"),
		]
		public string OriginId { get; set; }

		[
			JsonProperty("origin_data"),
		]
		public string OriginData { get; set; }

		[
			JsonProperty("full_code"),
		]
		public string FullCode { get; set; }

		[
			JsonProperty("sortable_code"),
		]
		public string SortableCode { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("created_at"),
		]
		public DateTime? CreatedAt { get; set; }

		[
			JsonProperty("updated_at"),
		]
		public DateTime? UpdatedAt { get; set; }

		[
			JsonProperty("deleted_at"),
		]
		public DateTime? DeletedAt { get; set; }

		[
			JsonProperty("biller"),
		]
		public string Biller { get; set; }

		[
			JsonProperty("biller_id"),
		]
		public long? BillerId { get; set; }

		[
			JsonProperty("biller_type"),
		]
		public string BillerType { get; set; }

		[
			JsonProperty("code"),
		]
		public string Code { get; set; }

		/// <summary>
		/// Parent holds only the parent's id, in the same type the sync error model uses.
		/// </summary>
		[
			JsonProperty("parent"),
		]
		public ProjectCostCodeOtherPart0Parent Parent { get; set; }

		[
			JsonProperty("position"),
		]
		public int? Position { get; set; }

		[
			JsonProperty("line_item_types"),
		]
		public LineItemType[] LineItemTypes { get; set; }
	}
}
