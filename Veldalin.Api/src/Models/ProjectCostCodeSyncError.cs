/*
 * Represents one cost code entry that a sync reported as failing: it repeats the cost code fields
 * and adds an Errors map. It appears in the Errors array of the sync response and implements
 * IHasActiveRecordError. The class has no opt-in attribute, so any public property added without
 * JsonProperty would still be serialized under its C# name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Veldalin.Api.Models
{
	public class ProjectCostCodeSyncError : IHasActiveRecordError
	{
		[
			JsonProperty("id"),
		]
		public long? Id { get; set; }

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

		/// <summary>
		/// The C# name differs from ProjectCostCode.Budgeted, but both bind the same budgeted key.
		/// </summary>
		[
			JsonProperty("budgeted"),
		]
		public bool? IsBudgeted { get; set; }

		[
			JsonProperty("code"),
		]
		public string Code { get; set; }

		[
			JsonProperty("created_at"),
		]
		public DateTime? CreatedAt { get; set; }

		[
			JsonProperty("deleted_at"),
		]
		public DateTime? DeletedAt { get; set; }

		[
			JsonProperty("full_code"),
		]
		public string FullCode { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("origin_data"),
		]
		public string OriginData { get; set; }

		[
			JsonProperty("origin_id"),
		]
		public string OriginId { get; set; }

		[
			JsonProperty("parent"),
		]
		public ProjectCostCodeOtherPart0Parent Parent { get; set; }

		[
			JsonProperty("position"),
		]
		public int? Position { get; set; }

		[
			JsonProperty("sortable_code"),
		]
		public string SortableCode { get; set; }

		[
			JsonProperty("standard_cost_code_id"),
		]
		public long? StandardCostCodeId { get; set; }

		[
			JsonProperty("updated_at"),
		]
		public DateTime? UpdatedAt { get; set; }

		[
			JsonProperty("line_item_types"),
		]
		public LineItemType[] LineItemTypes { get; set; }

		/// <summary>
		/// Each key maps to an array of message strings; a missing errors field leaves the
		/// dictionary null.
		/// </summary>
		[
			JsonProperty("errors"),
		]
		public Dictionary<string, string[]> Errors { get; set; }
	}
}
