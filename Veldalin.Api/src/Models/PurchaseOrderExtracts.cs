using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// PDF generation data of the tool's items.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PurchaseOrderExtracts : IExtractsBase
    {
        [JsonProperty("pdf_template")]
        public PdfTemplate PdfTemplate { get; set; }

        [JsonProperty("xml_extracts")]
        public XmlExtract[] XmlExtracts { get; set; }
    }
}
