using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Interface for all models which have extracts
    /// </summary>
    public interface IExtractsBase
    {
        /// <summary>
        /// Specifiy the PDF template tp be used
        /// </summary>
        [JsonProperty("pdf_template")]
        PdfTemplate PdfTemplate { get; set; }

        /// <summary>
        /// Specify what additional XML you would like included in the response.
        /// <remarks>Upon updating a Draw, you may also specify the XML extracts that you would like included in the response.</remarks>
        /// </summary>
        XmlExtract[] XmlExtracts { get; set; }
    }
}
