/*
 * A file version that maps to both JSON and XML. JSON supplies the creation time and creator
 * directly. XML carries the time as the string element UploadedAt, and AfterDeserialize converts
 * it into the UploadedAt property.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Version : Model
    {
        [XmlElement, JsonProperty("id")]
        public override long Id { get { return base.Id; } set { base.Id = value; } }

        [XmlElement, JsonProperty("number")]
        public int Number { get; set; }

        [XmlElement, JsonProperty("notes")]
        public string Notes { get; set; }

        [XmlIgnore, JsonProperty("created_at")]
        public DateTime UploadedAt { get; set; }

        /// <summary>
        /// Only XML fills this property; the JSON creator goes to CreatedBy instead.
        /// </summary>
        [XmlElement]
        public string UploadedBy { get; set; }

        [XmlIgnore, JsonProperty("created_by")]
        public UserInfo CreatedBy { get; set; }

        [XmlIgnore, JsonProperty("url")]
        public string Url { get; set; }

        [XmlIgnore]
        public File File { get; set; }

        /// <summary>
        /// Without XmlIgnore, the size is written to XML as well as JSON.
        /// </summary>
        [JsonProperty("size")]
        public long FileSize { get; set; }

        [XmlElement("UploadedAt")]
        public string __xml_UploadedAt { get; set; }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // The base hook runs first; the XML string and a setter for UploadedAt are then handed
            // to __xmlTo with DateTime as the target type.
            this.__xmlTo<DateTime>(d => UploadedAt = d, __xml_UploadedAt);
        }
    }
}
