/*
 * Describes one model document, local or cloud-hosted, as a JSON-serializable record. Its
 * constructors fill it from a bare path, from a CloudDocument or from a FileInfo, each optionally
 * tagged with a source GUID, and leave unset fields at their defaults. Only members marked
 * JsonProperty are written to JSON, and ToDictionary exposes a smaller document-level subset as a
 * key/value map.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Veldalin.Plugins
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BimDocument
    {
        public BimDocument()
        {
            // This constructor is required for JsonConvert.DeserializeObject<BimDocument>(string val)
            // so that BimDocument objects can be created after a save/load to disk.
        }

        /// <summary>
        /// Only the name and path are set; for "C:\models\site.nwd", FileName becomes "site.nwd"
        /// and every other field keeps its default, such as zero size and DateTime.MinValue.
        /// </summary>
        public BimDocument(string path)
        {
            FileName = System.IO.Path.GetFileName(path);
            Path = path;
        }

        public BimDocument(string path, Guid sourceGuid) : this(path)
        {
            SourceGuid = sourceGuid;
        }

        /// <summary>
        /// Copies the cloud metadata field by field; Path takes the document's custom-scheme
        /// FileUrl rather than its download URL, so Path is not a local file path here.
        /// </summary>
        public BimDocument(CloudDocument document)
        {
            CompanyId = document.CompanyId;
            CompanyName = document.CompanyName;
            DocumentId = document.DocumentId;
            FileName = document.Filename;
            LastModified = document.LastModified;
            ModifiedBy = document.ModifiedBy;
            Path = document.FileUrl;
            ProjectId = document.ProjectId;
            ProjectName = document.ProjectName;
            RevisionNumber = document.RevisionNumber;
            Size = document.Size;
        }

        public BimDocument(CloudDocument document, Guid sourceGuid) : this(document)
        {
            SourceGuid = sourceGuid;
        }

        /// <summary>
        /// Length is read from the file system, so the file must exist when this runs;
        /// LastWriteTime is in local time.
        /// </summary>
        public BimDocument(FileInfo fileInfo)
        {
            FileName = fileInfo.Name;
            LastModified = fileInfo.LastWriteTime;
            Path = fileInfo.FullName;
            Size = fileInfo.Length;
        }

        public BimDocument(FileInfo fileInfo, Guid sourceGuid) : this(fileInfo)
        {
            SourceGuid = sourceGuid;
        }

        [JsonProperty("companyId")]
        public long CompanyId { get; set; }

        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("documentId")]
        public long DocumentId { get; set; }

        /// <summary>
        /// Computed from FileName on every read and has no setter, so it is written to JSON but not
        /// read back; "site.NWD" gives ".NWD" with case kept, and a name without an extension gives
        /// an empty string.
        /// </summary>
        [JsonProperty("fileExtension")]
        public string FileExtension
        {
            get
            {
                return System.IO.Path.GetExtension(FileName);
            }
        }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("lastModified")]
        public DateTime LastModified { get; set; }

        [JsonProperty("modifiedBy")]
        public string ModifiedBy { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("projectId")]
        public long ProjectId { get; set; }

        [JsonProperty("projectName")]
        public string ProjectName { get; set; }

        [JsonProperty("revisionNumber")]
        public long RevisionNumber { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("sourceGuid")]
        public Guid SourceGuid { get; set; }

        /// <summary>
        /// Holds document-level fields only; company, project and source GUID are left out, and the
        /// extension is recomputed from FileName.
        /// </summary>
        public IDictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>
            {
                { "documentId", DocumentId },
                { "fileExtension", FileExtension },
                { "fileName", FileName },
                { "lastModified", LastModified },
                { "modifiedBy", ModifiedBy },
                { "path", Path },
                { "revisionNumber", RevisionNumber },
                { "size", Size }
            };

            return dict;
        }
    }
}
