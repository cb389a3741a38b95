/*
 * Holds one submittal as read from JSON by Newtonsoft.Json. Linked users, approvers, status, type,
 * package, location and spec section arrive as nested model objects, not as ids. OptIn
 * serialization means only the properties marked with JsonProperty are read or written, each under
 * the snake_case key named in its attribute. Every property is Required.Default, so a key may be
 * missing: nullable values and references then stay null, and the non-nullable ServerId stays 0.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class Submittal
    {
        /// <summary>
        /// A missing or null "approvers" key leaves this null rather than an empty array, so
        /// iterating it needs a null check.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("approvers", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalApprover[] Approvers
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a missing count stays distinct from a real 0. The value comes from the JSON
        /// and is not computed from any array on this object.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("attachments_count", Required = Newtonsoft.Json.Required.Default)]
        public int? AttachmentsCount
        {
            get;
            set;
        }

        /// <summary>
        /// An array of User, so more than one person can hold the submittal at once. An empty JSON
        /// array gives a zero-length array, and a missing key gives null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ball_in_court", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User[] BallInCourt
        {
            get;
            set;
        }

        /// <summary>
        /// This and the other DateTime? properties here stay null when their keys are missing or
        /// null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created_at", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? CreatedAt
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("created_by", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User CreatedBy
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON key "current_revision" maps to IsCurrentRevision. Null means the key was absent
        /// or null, which is not the same as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("current_revision", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsCurrentRevision
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("distributed_at", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? DistributedAt
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("due_date", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? DueDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("issue_date", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? IssueDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("private", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsPrivate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("received_date", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? ReceivedDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("received_from", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User ReceivedFrom
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("responsible_contractor", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.VendorLink ResponsibleContractor
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("specification_section", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SpecificationSection SpecificationSection
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("sub_job", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubJob SubJob
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("submit_by", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? SubmitBy
        {
            get;
            set;
        }

        /// <summary>
        /// Read from "submittal_log_status" as a nested SubmittalStatus object with an id, a name
        /// and status text, not as a plain string.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("submittal_log_status", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalStatus SubmittalLogStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Read as a nested SubmittalType object. A plain string under "type" cannot be
        /// deserialized into it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalType Type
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

        [Newtonsoft.Json.JsonProperty("submittal_manager", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User SubmittalManager
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("submittal_package", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalPackage SubmittalPackage
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("location", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.Location Location
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON "id" lands in ServerId. As a non-nullable long it stays 0 when the key is
        /// missing, and a JSON null here makes deserialization throw.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long ServerId
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a string, so leading zeros and letters survive: "007" stays "007" instead of
        /// becoming 7.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("number", Required = Newtonsoft.Json.Required.Default)]
        public string Number
        {
            get;
            set;
        }

        /// <summary>
        /// Revision is text, so revisions compare as strings; ordinally "10" sorts before "2".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("revision", Required = Newtonsoft.Json.Required.Default)]
        public string Revision
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("title", Required = Newtonsoft.Json.Required.Default)]
        public string Title
        {
            get;
            set;
        }
    }
}
