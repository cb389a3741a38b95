/*
 * Describes one user offered for a punch item role, with id, name, vendor, role flags and
 * distribution groups.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Veldalin.Api.Models
{
	public class PunchUserPickerOptions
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
			JsonProperty("vendor"),
		]
		public VendorCompact Vendor { get; set; }

		/// <summary>
		/// Each potential_ flag is non-nullable, so a flag missing from the JSON reads as false.
		/// </summary>
		[
			JsonProperty("potential_assignee"),
		]
		public bool PotentialAssignee { get; set; }

		[
			JsonProperty("potential_final_approver"),
		]
		public bool PotentialFinalApprover { get; set; }

		[
			JsonProperty("potential_manager"),
		]
		public bool PotentialManager { get; set; }

		[
			JsonProperty("potential_creator"),
		]
		public bool PotentialCreator { get; set; }

		[
			JsonProperty("potential_distribution_member"),
		]
		public bool PotentialDistributionMember { get; set; }

		[
			JsonProperty("default_distribution"),
		]
		public bool DefaultDistribution { get; set; }

		/// <summary>
		/// DistributionGroups is declared as IList; Json.NET fills it with a List when present and
		/// leaves it null when absent.
		/// </summary>
		[
			JsonProperty("distribution_groups"),
		]
		public IList<DistributionGroup> DistributionGroups { get; set; }
	}
}
