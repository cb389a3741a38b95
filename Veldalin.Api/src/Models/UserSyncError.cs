/*
 * Holds a user's fields together with an errors map and implements IHasActiveRecordError. Nearly
 * every value is nullable or a string, so a partial record with missing keys still deserializes
 * and leaves those properties null. Vendor and PermissionTemplate are read into their own nested
 * types. Errors holds the error messages as string arrays keyed by string, and OptIn serialization
 * limits mapping to the attributed properties.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class UserSyncError: Veldalin.Api.Models.IHasActiveRecordError
    {

        [Newtonsoft.Json.JsonProperty("address", Required = Newtonsoft.Json.Required.Default)]
        public string Address
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("avatar", Required = Newtonsoft.Json.Required.Default)]
        public string Avatar
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("business_phone", Required = Newtonsoft.Json.Required.Default)]
        public string BusinessPhone
        {
            get;
            set;
        }

        /// <summary>
        /// int?, so an absent or null extension stays null rather than 0, while the phone number
        /// itself is text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("business_phone_extension", Required = Newtonsoft.Json.Required.Default)]
        public int? BusinessPhoneExtension
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("city", Required = Newtonsoft.Json.Required.Default)]
        public string City
        {
            get;
            set;
        }

        /// <summary>
        /// Country and state codes are plain strings, and nothing here checks their format.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("country_code", Required = Newtonsoft.Json.Required.Default)]
        public string CountryCode
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("email_address", Required = Newtonsoft.Json.Required.Default)]
        public string EmailAddress
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("email_signature", Required = Newtonsoft.Json.Required.Default)]
        public string EmailSignature
        {
            get;
            set;
        }

        /// <summary>
        /// EmployeeId is a string, not a number, so its text is kept exactly as received.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("employee_id", Required = Newtonsoft.Json.Required.Default)]
        public string EmployeeId
        {
            get;
            set;
        }

        /// <summary>
        /// Like the other bool? flags here, it is null when absent, which is not the same as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("erp_integrated_accountant", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsErpIntegratedAccountant
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("fax_number", Required = Newtonsoft.Json.Required.Default)]
        public string FaxNumber
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("first_name", Required = Newtonsoft.Json.Required.Default)]
        public string FirstName
        {
            get;
            set;
        }

        /// <summary>
        /// Id is long? here, unlike User.Id, so a record without an id stays null instead of
        /// becoming 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long? Id
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("initials", Required = Newtonsoft.Json.Required.Default)]
        public string Initials
        {
            get;
            set;
        }

        /// <summary>
        /// InvitedAt is kept as a raw string while the other timestamps in this class are
        /// DateTime?. It is never parsed as a date, so comparing it with them needs a conversion
        /// first.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("invited_at", Required = Newtonsoft.Json.Required.Default)]
        public string InvitedAt
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("is_active", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsActive
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("is_employee", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsEmployee
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("job_title", Required = Newtonsoft.Json.Required.Default)]
        public string JobTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Each DateTime? value here stays null when its key is absent or null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("last_login_at", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? LastLoginAt
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("last_name", Required = Newtonsoft.Json.Required.Default)]
        public string LastName
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("mobile_phone", Required = Newtonsoft.Json.Required.Default)]
        public string MobilePhone
        {
            get;
            set;
        }

        /// <summary>
        /// Name sits beside FirstName, LastName and Initials, and nothing here derives any of them
        /// from the others.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("notes", Required = Newtonsoft.Json.Required.Default)]
        public string Notes
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("state_code", Required = Newtonsoft.Json.Required.Default)]
        public string StateCode
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("welcome_email_sent_at", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? WelcomeEmailSentAt
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("zip", Required = Newtonsoft.Json.Required.Default)]
        public string Zip
        {
            get;
            set;
        }

        /// <summary>
        /// OriginId and OriginData are both plain strings, and any structure inside OriginData is
        /// not parsed here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("origin_id", Required = Newtonsoft.Json.Required.Default)]
        public string OriginId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("origin_data", Required = Newtonsoft.Json.Required.Default)]
        public string OriginData
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("created_at", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? CreatedAt
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("updated_at", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? UpdatedAt
        {
            get;
            set;
        }

        /// <summary>
        /// A nested CompanyUserVendor object; it is null when the JSON has no vendor.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("vendor", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.CompanyUserVendor Vendor
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("permission_template", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.CompanyUserPermissionTemplate PermissionTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Reads a JSON object whose values are string arrays: {"zip":["x","y"]} gives
        /// Errors["zip"].Length == 2. A missing key leaves Errors null rather than empty, and a
        /// value that is not an array makes deserialization fail.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errors", Required = Newtonsoft.Json.Required.Default)]
        public System.Collections.Generic.Dictionary<string, string[]> Errors
        {
            get;
            set;
        }
    }
}
