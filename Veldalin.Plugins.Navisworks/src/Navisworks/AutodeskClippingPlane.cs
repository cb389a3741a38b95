/*
 * JSON model of one clipping plane. It is built either empty through the parameterless constructor
 * or from a BCF clipping plane in a given document unit. Only the marked properties are written,
 * and null ones are omitted.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks
{
    [JsonObject(MemberSerialization.OptIn, ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AutodeskClippingPlane
    {
        public AutodeskClippingPlane()
        {
        }

        public AutodeskClippingPlane(BcfClippingPlane section, Units documentUnit)
        {
            // A section with no unit is read as feet, and its value is then converted between that
            // unit and the document unit.
            var valueUnit = UnitConverter.UnitFromAbbreviation(section.Unit ?? "ft");

            Distance = UnitConverter.Convert(section.Value, documentUnit, valueUnit);
            Enabled = true;
            Normal = section.Direction.ToIntegerArray();
            Type = "ClipPlane";
            Version = 1;
        }

        [JsonProperty("Distance")]
        public double Distance { get; set; }

        [JsonProperty("Enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("Normal")]
        public IEnumerable<int> Normal { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("Version")]
        public int Version { get; set; }
    }
}
