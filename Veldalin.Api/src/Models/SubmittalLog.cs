/*
 * Holds a submittal log entry as read from JSON. It is a flatter view than Submittal: status and
 * type are plain strings, and approvers use Approver rather than SubmittalApprover. People,
 * location, spec section and attachments are still nested objects. OptIn serialization limits
 * mapping to the attributed properties.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalLog
    {
        /// <summary>
        /// Named Id here, whereas Submittal stores the same "id" key in ServerId. A missing key
        /// reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long Id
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

        [Newtonsoft.Json.JsonProperty("number", Required = Newtonsoft.Json.Required.Default)]
        public string Number
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("revision", Required = Newtonsoft.Json.Required.Default)]
        public string Revision
        {
            get;
            set;
        }

        /// <summary>
        /// A plain bool, unlike Submittal.IsPrivate. A missing "private" key reads as false,
        /// indistinguishable from an explicit false, and a JSON null makes deserialization throw.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("private", Required = Newtonsoft.Json.Required.Default)]
        public bool IsPrivate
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

        [Newtonsoft.Json.JsonProperty("issue_date", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? IssueDate
        {
            get;
            set;
        }

        /// <summary>
        /// The "submit_by" key maps to SubmitByDate here but to SubmitBy in Submittal.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("submit_by", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? SubmitByDate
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

        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default)]
        public string Type
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("description", Required = Newtonsoft.Json.Required.Default)]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Status is text here, not the SubmittalStatus object that Submittal uses.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status", Required = Newtonsoft.Json.Required.Default)]
        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable like IsPrivate, so an absent "closed" key reads as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("closed", Required = Newtonsoft.Json.Required.Default)]
        public bool IsClosed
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

        [Newtonsoft.Json.JsonProperty("received_from", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User ReceivedFrom
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the Approver type, not SubmittalApprover, so approver data from this model and from
        /// Submittal needs separate handling.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("approvers", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.Approver[] Approvers
        {
            get;
            set;
        }

        /// <summary>
        /// Each array in this class is null when its key is absent, not empty.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("distribution_members", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User[] DistributionMembers
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("ball_in_court", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User[] BallInCourt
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

        [Newtonsoft.Json.JsonProperty("specification_section", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SpecificationSection SpecificationSection
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the Attachment type, the same as SubmittalPackage.Attachments.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("attachments", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.Attachment[] Attachments
        {
            get;
            set;
        }
    }
}
