/*
 * Gathers the fields for creating a punch item: text fields, schedule and cost impact, and ids for
 * trade, type, assignees, manager, approver, location, creator and cost code. The class has no
 * opt-in attribute, so any public property added without JsonProperty would also be written under
 * its C# name.
 */
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
	public class PunchItemCreateBody
	{
		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		/// <summary>
		/// DueDate is a string written under the key due, so callers must format the date
		/// themselves.
		/// </summary>
		[
			JsonProperty("due"),
		]
		public string DueDate { get; set; }

		[
			JsonProperty("description"),
		]
		public string Description { get; set; }

		/// <summary>
		/// Position is a string here, unlike the integer position on PunchItem.
		/// </summary>
		[
			JsonProperty("position"),
		]
		public string Position { get; set; }

		[
			JsonProperty("priority"),
		]
		public string Priority { get; set; }

		[
			JsonProperty("schedule_impact"),
		]
		public string ScheduleImpact { get; set; }

		[
			JsonProperty("schedule_impact_days"),
		]
		public int? ScheduleImpactDays { get; set; }

		[
			JsonProperty("reference"),
		]
		public string Reference { get; set; }

		[
			JsonProperty("cost_impact"),
		]
		public string CostImpact { get; set; }

		[
			JsonProperty("cost_impact_amount"),
		]
		public int? CostImpactAmount { get; set; }

		[
			JsonProperty("trade_id"),
		]
		public long? TradeId { get; set; }

		[
			JsonProperty("punch_item_type_id"),
		]
		public long? PunchItemTypeId { get; set; }

		/// <summary>
		/// AssigneeIds is written under login_information_ids, and each entry may be null.
		/// </summary>
		[
			JsonProperty("login_information_ids"),
		]
		public long?[] AssigneeIds { get; set; }

		[
			JsonProperty("punch_item_manager_id"),
		]
		public long? PunchItemManagerId { get; set; }

		[
			JsonProperty("final_approver_id"),
		]
		public long? FinalApproverId { get; set; }

		[
			JsonProperty("location_id"),
		]
		public long? LocationId { get; set; }

		[
			JsonProperty("mt_location"),
		]
		public string[] MtLocation { get; set; }

		[
			JsonProperty("created_by_id"),
		]
		public long? CreatedById { get; set; }

		[
			JsonProperty("cost_code_id"),
		]
		public long? CostCodeId { get; set; }
	}
}
