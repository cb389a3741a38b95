/*
 * Holds the number, title and spec section id written inside SubmittalPackageBody.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalPackageBodyPackage
    {
        /// <summary>
        /// The number is text, so leading zeros survive: "01" stays "01".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("number", Required = Newtonsoft.Json.Required.Default)]
        public string Number
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an unset section goes out as null instead of 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("specification_section_id", Required = Newtonsoft.Json.Required.Default)]
        public long? SpecificationSectionId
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
