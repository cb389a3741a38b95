/*
 * Holds a cloud document's company, parent and project ids for JSON storage. Opt-in serialization
 * writes only the three marked properties under camel-case names.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins
{
    // This object defines the structure for the properties stored in the recently used project file.
    [JsonObject(MemberSerialization.OptIn)]
    internal class RecentlyUsedProject
    {
        /// <summary>
        /// Used when no document is known; all three ids start at zero.
        /// </summary>
        public RecentlyUsedProject()
        {
            CompanyId = 0;
            ParentId = 0;
            ProjectId = 0;
        }

        public RecentlyUsedProject(CloudDocument document)
        {
            CompanyId = document.CompanyId;
            ParentId = document.ParentId;
            ProjectId = document.ProjectId;
        }

        [JsonProperty("companyId")]
        public long CompanyId { get; private set; }

        /// <summary>
        /// Nullable, yet the parameterless constructor sets it to zero rather than null.
        /// </summary>
        [JsonProperty("parentId")]
        public long? ParentId { get; private set; }

        [JsonProperty("projectId")]
        public long ProjectId { get; private set; }
    }
}
