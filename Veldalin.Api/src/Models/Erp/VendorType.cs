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
    public class VendorType
    {
        #region Fields

        /// <summary>
        /// The ID of the vendor type. (integer)
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// The name of the vendor type. (string)
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A unique identifier for the vendor type. This field may contain a comma-delimited list. (string)
        /// </summary>
        [JsonProperty("origin_id")]
        public string OriginId { get; set; }

        /// <summary>
        /// The object that we sent at the time of sync. (string)
        /// </summary>
        [JsonProperty("origin_data")]
        public string OriginData { get; set; }

        /// <summary>
        /// Object version for optimistic locking used in optional purchase order (PO) sync. (integer)
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        #endregion Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VendorType" /> class.
        /// </summary>
        public VendorType()
        {
        }

        #endregion Public Constructors
    }
}
