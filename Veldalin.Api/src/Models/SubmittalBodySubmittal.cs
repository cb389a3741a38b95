/*
 * Holds the fields written as the inner "submittal" object of SubmittalBody. Linked records are
 * given by id (cost code, location, spec section, status, package, manager and others), while
 * Submittal reads the same links back as nested objects. Every date is a string, written exactly
 * as set with no date formatting by the serializer. Ids, counts and flags are all nullable, so an
 * unset one is null and is written as JSON null unless the serializer settings skip nulls.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalBodySubmittal
    {
        /// <summary>
        /// The delivery and site dates, like every date here, pass through as raw text, and nothing
        /// in this class checks their format.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("actual_delivery_date", Required = Newtonsoft.Json.Required.Default)]
        public string ActualDeliveryDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("confirmed_delivery_date", Required = Newtonsoft.Json.Required.Default)]
        public string ConfirmedDeliveryDate
        {
            get;
            set;
        }

        /// <summary>
        /// The ids are long?, so leaving one unset stays distinct from sending 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("cost_code_id", Required = Newtonsoft.Json.Required.Default)]
        public long? CostCodeId
        {
            get;
            set;
        }

        /// <summary>
        /// The custom fields are free text, and this class enforces no length limit on them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("custom_textarea_1", Required = Newtonsoft.Json.Required.Default)]
        public string CustomTextArea1
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("custom_textfield_1", Required = Newtonsoft.Json.Required.Default)]
        public string CustomTextField1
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
        /// int?, so an unset time is null rather than 0; a set value is written as a JSON integer.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("design_team_review_time", Required = Newtonsoft.Json.Required.Default)]
        public int? DesignTeamReviewTime
        {
            get;
            set;
        }

        /// <summary>
        /// Written as a JSON array, so new long[] {4, 9} becomes [4,9]. A null array is written as
        /// null, not [], which is a different value in the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("distribution_member_ids", Required = Newtonsoft.Json.Required.Default)]
        public long[] DistributionMemberIds
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("due_date", Required = Newtonsoft.Json.Required.Default)]
        public string DueDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("internal_review_time", Required = Newtonsoft.Json.Required.Default)]
        public int? InternalReviewTime
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("issue_date", Required = Newtonsoft.Json.Required.Default)]
        public string IssueDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("lead_time", Required = Newtonsoft.Json.Required.Default)]
        public int? LeadTime
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("location_id", Required = Newtonsoft.Json.Required.Default)]
        public long? LocationId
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

        /// <summary>
        /// Nullable, so true, false and unset give three distinct JSON values: true, false and
        /// null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("private", Required = Newtonsoft.Json.Required.Default)]
        public bool? IsPrivate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("received_date", Required = Newtonsoft.Json.Required.Default)]
        public string ReceivedDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("received_from_id", Required = Newtonsoft.Json.Required.Default)]
        public long? ReceivedFromId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("required_on_site_date", Required = Newtonsoft.Json.Required.Default)]
        public string RequiredOnSiteDate
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("responsible_contractor_id", Required = Newtonsoft.Json.Required.Default)]
        public long? ResponsibleContractorId
        {
            get;
            set;
        }

        /// <summary>
        /// Revision is sent as text, matching Submittal.Revision, which reads it back as a string.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("revision", Required = Newtonsoft.Json.Required.Default)]
        public string Revision
        {
            get;
            set;
        }

        /// <summary>
        /// A string key and a long? id are both carried for the scheduled task. Each is written on
        /// its own, so setting one neither fills nor clears the other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("scheduled_task_key", Required = Newtonsoft.Json.Required.Default)]
        public string ScheduledTaskKey
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("scheduled_task_id", Required = Newtonsoft.Json.Required.Default)]
        public long? ScheduledTaskId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("specification_section_id", Required = Newtonsoft.Json.Required.Default)]
        public long? SpecificationSectionId
        {
            get;
            set;
        }

        /// <summary>
        /// Status is sent as an id here, but Submittal reads it back as a nested SubmittalStatus
        /// under a different key, "submittal_log_status".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status_id", Required = Newtonsoft.Json.Required.Default)]
        public long? StatusId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("sub_job_id", Required = Newtonsoft.Json.Required.Default)]
        public long? SubJobId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("submit_by", Required = Newtonsoft.Json.Required.Default)]
        public string SubmitBy
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("submittal_manager_id", Required = Newtonsoft.Json.Required.Default)]
        public long? SubmittalManagerId
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("submittal_package_id", Required = Newtonsoft.Json.Required.Default)]
        public long? SubmittalPackageId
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

        /// <summary>
        /// Type is a plain string here, while Submittal reads "type" as a SubmittalType object, so
        /// what is sent and what is read back differ in shape.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default)]
        public string Type
        {
            get;
            set;
        }
    }
}
