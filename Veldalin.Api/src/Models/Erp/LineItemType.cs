using System;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Models.Erp
{
    /// <summary>
    /// Read
    /// </summary>
    public class LineItemType
    {
        #region Fields

        /// <summary>
        /// The ID of the line item type. (integer)
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// The name of the line item accumulation. (string)
        /// </summary>
        [JsonProperty("accumulation_name")]
        public string AccumulationName { get; set; }

        /// <summary>
        /// The base line item type defined in source ERP system. (string)
        /// </summary>
        [JsonProperty("base_type")]
        public string BaseType { get; set; }

        /// <summary>
        /// The code of the line item type. (string)
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// The code of the line item type. (string)
        /// </summary>
        [JsonProperty("csv_import_code")]
        public string CsvImportCode { get; set; }

        /// <summary>
        /// Controls the availability of the line item type in Veldalin. (boolean)
        /// </summary>
        [JsonProperty("is_active")]
        public string IsActive { get; set; }

        /// <summary>
        /// Describes of the line item type. (string)
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A unique identifier for the line item type. This field may contain a comma-delimited list. (string)
        /// </summary>
        [JsonProperty("origin_id")]
        public string OriginId { get; set; }

        /// <summary>
        /// The object that we sent at the time of sync. (string)
        /// </summary>
        [JsonProperty("origin_data")]
        public string OriginData { get; set; }

        /// <summary>
        /// Indicates that this was synced from ERP integration. (string)
        /// </summary>
        [JsonProperty("synced")]
        public string Synced { get; set; }

        /// <summary>
        /// Object version for optimistic locking used in optional purchase order sync. (integer)
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        #endregion Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LineItemType" /> class.
        /// </summary>
        public LineItemType()
        {
        }

        #endregion Public Constructors
    }
}
