/*
 * Holds a submittal package read from JSON: its creator, description, attachments, number, title
 * and the id of its spec section. Submittal points to it through its SubmittalPackage property.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalPackage
    {
        /// <summary>
        /// Both a count from the JSON and an Attachments array are present. The count is not
        /// derived from the array, and nothing here keeps the two in step.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("attachments_count", Required = Newtonsoft.Json.Required.Default)]
        public int? AttachmentsCount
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

        [Newtonsoft.Json.JsonProperty("description", Required = Newtonsoft.Json.Required.Default)]
        public string Description
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("attachments", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.Attachment[] Attachments
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON "id" lands in ServerId and is 0 when absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public long ServerId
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

        [Newtonsoft.Json.JsonProperty("title", Required = Newtonsoft.Json.Required.Default)]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// "specification_section_id" maps to SpecSectionId here, while SubmittalPackageBodyPackage
        /// names the same key SpecificationSectionId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("specification_section_id", Required = Newtonsoft.Json.Required.Default)]
        public long? SpecSectionId
        {
            get;
            set;
        }
    }
}
