/*
 * JSON model of a clipping box with its Box coordinate lists, Rotation, Type and Version. Opt-in
 * serialization writes only these marked properties and leaves out any that are null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks
{
    [JsonObject(MemberSerialization.OptIn, ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AutodeskClippingBox
    {
        [JsonProperty("Box")]
        public IEnumerable<IEnumerable<double>> Box { get; set; }

        [JsonProperty("Rotation")]
        public IEnumerable<double> Rotation { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("Version")]
        public int Version { get; set; }
    }
}
