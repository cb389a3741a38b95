/*
 * Holds one stored push notification value for a login, with its platform string and creation,
 * update and audit timestamps. Id and LoginInformationId are non-nullable, so missing keys read as
 * 0.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class PushNotificationIdentifier
	{
		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		[
			JsonProperty("login_information_id"),
		]
		public long LoginInformationId { get; set; }

		[
			JsonProperty("value"),
		]
		public string Value { get; set; }

		[
			JsonProperty("platform"),
		]
		public string Platform { get; set; }

		[
			JsonProperty("created_at"),
		]
		public DateTime? CreatedAt { get; set; }

		[
			JsonProperty("updated_at"),
		]
		public DateTime? UpdatedAt { get; set; }

		[
			JsonProperty("audit_transaction_timestamp"),
		]
		public DateTime? AuditTransactionTimestamp { get; set; }
	}
}
