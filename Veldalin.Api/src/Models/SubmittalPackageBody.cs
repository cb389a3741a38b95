/*
 * Wraps SubmittalPackageBodyPackage under "submittal_package", giving JSON of the form
 * {"submittal_package": {...}}.
 */
namespace Veldalin.Api.Models
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class SubmittalPackageBody
    {
        [Newtonsoft.Json.JsonProperty("submittal_package", Required = Newtonsoft.Json.Required.Default)]
        public Veldalin.Api.Models.SubmittalPackageBodyPackage SubmittalPackage
        {
            get;
            set;
        }
    }
}
