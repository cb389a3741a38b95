/*
 * Mirrors a user record with contact details, employment flags, audit timestamps, origin fields, a
 * vendor and permission templates. Opt-in serialization means only properties marked with
 * JsonProperty are read or written. Only Id is a non-nullable value, so every other missing
 * number, flag or date stays null while a missing id becomes 0.
 */
using Newtonsoft.Json;
using System;

namespace Veldalin.Api.Models
{
	[
		JsonObject(MemberSerialization.OptIn),
	]
	public class ProjectUser
	{
		[
			JsonProperty("address"),
		]
		public string Address { get; set; }

		[
			JsonProperty("avatar"),
		]
		public string Avatar { get; set; }

		[
			JsonProperty("business_phone"),
		]
		public string BusinessPhone { get; set; }

		/// <summary>
		/// The extension is numeric while the phone number itself is a string, so a non-numeric
		/// extension in the JSON fails to convert.
		/// </summary>
		[
			JsonProperty("business_phone_extension"),
		]
		public int? BusinessPhoneExtension { get; set; }

		[
			JsonProperty("city"),
		]
		public string City { get; set; }

		[
			JsonProperty("country_code"),
		]
		public string CountryCode { get; set; }

		[
			JsonProperty("email_address"),
		]
		public string EmailAddress { get; set; }

		[
			JsonProperty("email_signature"),
		]
		public string EmailSignature { get; set; }

		[
			JsonProperty("employee_id"),
		]
		public string EmployeeId { get; set; }

		/// <summary>
		/// The C# name adds an Is prefix that the JSON key erp_integrated_accountant lacks.
		/// </summary>
		[
			JsonProperty("erp_integrated_accountant"),
		]
		public bool? IsErpIntegratedAccountant { get; set; }

		[
			JsonProperty("fax_number"),
		]
		public string FaxNumber { get; set; }

		[
			JsonProperty("first_name"),
		]
		public string FirstName { get; set; }

		[
			JsonProperty("id"),
		]
		public long Id { get; set; }

		[
			JsonProperty("initials"),
		]
		public string Initials { get; set; }

		[
			JsonProperty("is_active"),
		]
		public bool? IsActive { get; set; }

		[
			JsonProperty("is_employee"),
		]
		public bool? IsEmployee { get; set; }

		[
			JsonProperty("job_title"),
		]
		public string JobTitle { get; set; }

		[
			JsonProperty("last_login_at"),
		]
		public DateTime? LastLoginAt { get; set; }

		[
			JsonProperty("last_name"),
		]
		public string LastName { get; set; }

		[
			JsonProperty("mobile_phone"),
		]
		public string MobilePhone { get; set; }

		[
			JsonProperty("name"),
		]
		public string Name { get; set; }

		[
			JsonProperty("notes"),
		]
		public string Notes { get; set; }

		[
			JsonProperty("state_code"),
		]
		public string StateCode { get; set; }

		[
			JsonProperty("welcome_email_sent_at"),
		]
		public DateTime? WelcomeEmailSentAt { get; set; }

		[
			JsonProperty("zip"),
		]
		public string Zip { get; set; }

		[
			JsonProperty("origin_id"),
		]
		public string OriginId { get; set; }

		[
			JsonProperty("origin_data"),
		]
		public string OriginData { get; set; }

		[
			JsonProperty("created_at"),
		]
		public DateTime? CreatedAt { get; set; }

		[
			JsonProperty("updated_at"),
		]
		public DateTime? UpdatedAt { get; set; }

		/// <summary>
		/// Vendor uses the compact vendor shape, also used by the punch user picker options.
		/// </summary>
		[
			JsonProperty("vendor"),
		]
		public VendorCompact Vendor { get; set; }

		/// <summary>
		/// Only the id of the default template is carried here, not the template object.
		/// </summary>
		[
			JsonProperty("default_permission_template_id"),
		]
		public long? DefaultPermissionTemplateId { get; set; }

		/// <summary>
		/// PermissionTemplate and CompanyPermissionTemplate share one type but are read from
		/// separate keys, permission_template and company_permission_template.
		/// </summary>
		[
			JsonProperty("permission_template"),
		]
		public PermissionTemplate PermissionTemplate { get; set; }

		[
			JsonProperty("company_permission_template"),
		]
		public PermissionTemplate CompanyPermissionTemplate { get; set; }

		[
			JsonProperty("work_classification_id"),
		]
		public long? WorkClassificationId { get; set; }
	}
}
