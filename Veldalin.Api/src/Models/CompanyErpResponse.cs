using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Version 2.0 envelope of a company's ERP view.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CompanyErpResponse
    {
        [JsonProperty("data")]
        public CompanyErp Data { get; set; }
    }
}
