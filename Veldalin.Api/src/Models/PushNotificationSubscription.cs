/*
 * Records whether one login is subscribed to one named notification in a project and domain.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PushNotificationSubscription
	{
		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		/// <summary>
		/// CompanyId is the only nullable id here; the domain, login and project ids read as 0 when
		/// missing.
		/// </summary>
		[
			JsonProperty("company_id"),
		]
		public long? CompanyId { get; set; }

		/// <summary>
		/// CreatedAt and UpdatedAt are non-nullable DateTimeOffset, so a JSON null fails
		/// deserialization and a missing key leaves DateTimeOffset.MinValue.
		/// </summary>
		[
			JsonProperty("created_at"),
		]
		public DateTimeOffset CreatedAt { get; set; }

		[
			JsonProperty("domain_id"),
		]
		public long DomainId { get; set; }

		[
			JsonProperty("domain_name"),
		]
		public string DomainName { get; set; }

		[
			JsonProperty("login_information_id"),
		]
		public long LoginInformationId { get; set; }

		[
			JsonProperty("notification_name"),
		]
		public string NotificationName { get; set; }

		[
			JsonProperty("project_id"),
		]
		public long ProjectId { get; set; }

		[
			JsonProperty("subscribed"),
		]
		public bool Subscribed { get; set; }

		[
			JsonProperty("updated_at"),
		]
		public DateTimeOffset UpdatedAt { get; set; }
	}
}
