/*
 * Describes one approver entry of a submittal, reached through the Submittal.Approvers array. It
 * carries the approver's user, dates, comment, a nested SubmittalResponse and attached files. With
 * OptIn serialization only the attributed properties are mapped, and any of them may be missing.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalApprover
    {
        [Newtonsoft.Json.JsonProperty("approver_type", Required = Newtonsoft.Json.Required.Default)]
        public string ApproverType
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("comment", Required = Newtonsoft.Json.Required.Default)]
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an absent "distributed" key reads as null, not false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("distributed", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsDistributed
        {
            get;
            set;
        }

        /// <summary>
        /// A nested SubmittalResponse with a name, considered text and id. It is null when the JSON
        /// has no response object.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("response", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalResponse Response
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("returned_date", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? ReturnedDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("sent_date", Required = Newtonsoft.Json.Required.Default)]
        public System.DateTime? SentDate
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

        [Newtonsoft.Json.JsonProperty("user", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.User User
        {
            get;
            set;
        }

        /// <summary>
        /// Uses ProstoreFile, unlike the Attachment type in SubmittalLog and SubmittalPackage, so
        /// these attachment shapes are not interchangeable.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("attachments", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.ProstoreFile[] Attachments
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON "id" maps to ServerId and is 0 when missing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long ServerId
        {
            get;
            set;
        }
    }
}
