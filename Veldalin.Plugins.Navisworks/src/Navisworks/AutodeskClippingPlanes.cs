/*
 * Turns a collection of BCF clipping sections into a clip-plane set that can be written as JSON,
 * converting each section with the same document unit. Only members marked with JsonProperty are
 * serialized, unknown JSON members are ignored on read, and null items inside collections are
 * skipped.
 */
namespace Veldalin.Plugins.Navisworks
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Navisworks.Api;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization = MemberSerialization.OptIn, MissingMemberHandling = MissingMemberHandling.Ignore, ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AutodeskClippingPlanes
    {
        /// <summary>
        /// Leaves every property at its default: false, null or 0.
        /// </summary>
        public AutodeskClippingPlanes()
        {
        }

        public AutodeskClippingPlanes(IEnumerable<BcfClippingPlane> sections, Units documentUnit)
        {
            this.Enabled = true;
            // A null sections argument leaves Planes null rather than empty. ToList runs each
            // conversion now, not lazily when Planes is serialized.
            this.Planes = sections?.Select(section => new AutodeskClippingPlane(section, documentUnit)).ToList();
            this.Type = "ClipPlaneSet";
            this.Version = 1;
        }

        [JsonProperty("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// The converting constructor never sets Linked or OrientedBox, so they stay false and
        /// null.
        /// </summary>
        [JsonProperty("Linked")]
        public bool Linked { get; set; }

        [JsonProperty("OrientedBox")]
        public AutodeskClippingBox OrientedBox { get; set; }

        [JsonProperty("Planes")]
        public IEnumerable<AutodeskClippingPlane> Planes { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("Version")]
        public int Version { get; set; }
    }
}
