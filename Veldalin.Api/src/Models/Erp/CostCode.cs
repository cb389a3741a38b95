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
    public class CostCode
    {
        #region Fields

        /// <summary>
        /// Describes a full structured cost code exactly as it is displayed in the format of the source accounting system. (string)
        /// </summary>
        [JsonProperty("full_code")]
        public string FullCode { get; set; }

        /// <summary>
        /// The ID of the cost code. (integer)
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Specifies whether the cost code is a group code. (boolean)
        /// </summary>
        [JsonProperty("is_group_code")]
        public string IsGroupCode { get; set; }

        /// <summary>
        /// Describes the cost code. (string)
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A unique identifier for the cost category(ies) associated with the cost code. This field may contain a comma-delimited list. (string)
        /// </summary>
        [JsonProperty("category_codes")]
        public string CategoryCodes { get; set; }

        /// <summary>
        /// The ID of the cost code origin. This field is required when sending a POST refer to the Sync Process Overview section. (string)
        /// </summary>
        [JsonProperty("origin_id")]
        public string OriginId { get; set; }

        /// <summary>
        /// The object that we sent at the time of sync. (string)
        /// </summary>
        [JsonProperty("origin_data")]
        public string OriginData { get; set; }

        /// <summary>
        /// A unique identifier for the parent cost code. (string)
        /// </summary>
        [JsonProperty("parent_origin_id")]
        public string ParentOriginId { get; set; }

        /// <summary>
        /// If the cost code matches a standard cost code origin, this field holds the ID of that standard cost code origin. (string)
        /// </summary>
        [JsonProperty("standard_cost_code_origin_id")]
        public string StandardCostCodeOriginId { get; set; }

        /// <summary>
        /// An array of IDs for the associated cost category(ies). (string)
        /// </summary>
        [JsonProperty("standard_category_origin_ids")]
        public string StandardCategoryOriginIds { get; set; }

        /// <summary>
        /// Object version for optimistic locking used in optional purchase order sync. (integer)
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        #endregion Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CostCode" /> class.
        /// </summary>
        public CostCode()
        {
        }

        #endregion Public Constructors
    }
}
