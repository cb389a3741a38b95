/*
 * Builds a serializable record of a cloud-hosted file from its project and file models, and keeps
 * such records in a process-wide cache keyed by URL. The constructor reads the first file version
 * for download URL, author, date and revision, and UpdateFromRevision later overwrites those same
 * four fields from another version. CloudDocumentCache guards its dictionary with one lock. Unless
 * the file is one of the native types, each add or update also stores a copy under the same URL
 * with a ".nwc" extension and returns that copy; for native types it returns the document itself.
 */
using Newtonsoft.Json;
using Veldalin.Api.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace Veldalin.Plugins
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CloudDocument
    {
        public CloudDocument()
        {
            // This constructor is required for JsonConvert.DeserializeObject<CloudDocument>(string val)
            // so that CloudDocument objects can be created after a save/load to disk.
        }

        /// <summary>
        /// Requires a file with at least one version; index 0 supplies the version data. The file
        /// URL is built from company, project and file ids plus the name, so ids 7, 12, 345 and
        /// "site.rvt" give ".../7/12/345/site.rvt" under the custom scheme.
        /// </summary>
        public CloudDocument(Project project, Api.Models.File file)
        {
            CompanyId = project.Company.Id;
            CompanyName = project.Company.Name;
            DisplayName = file.Name;
            DocumentId = file.Id;
            DownloadUrl = file.FileVersions[0].Url;
            FileExtension = Path.GetExtension(file.Name);
            FileUrl = $"veldalin://docs/v1/{project.Company.Id}/{project.Id}/{file.Id}/{file.Name}";
            Filename = file.Name;
            LastModified = file.FileVersions[0].CreatedAt;
            ModifiedBy = file.FileVersions[0].CreatedBy.Name;
            ParentId = file.ParentId;
            ProjectId = project.Id;
            ProjectName = project.Name;
            RevisionNumber = file.FileVersions[0].Number;
            Size = file.Size;
        }

        [JsonProperty("companyId")]
        public long CompanyId { get; set; }

        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization it is never saved or restored.
        /// </summary>
        public string CachePath { get; set; }

        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("documentId")]
        public long DocumentId { get; set; }

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }

        [JsonProperty("fileName")]
        public string Filename { get; set; }

        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; }

        [JsonProperty("lastModified")]
        public DateTime LastModified { get; set; }

        [JsonProperty("modifiedBy")]
        public string ModifiedBy { get; set; }

        [JsonProperty("parentId")]
        public long? ParentId { get; set; }

        [JsonProperty("projectId")]
        public long ProjectId { get; set; }

        [JsonProperty("projectName")]
        public string ProjectName { get; set; }

        [JsonProperty("revisionNumber")]
        public long RevisionNumber { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        /// <summary>
        /// Shallow copy; every member is a string or a value type, so changing FileUrl on the copy
        /// leaves the original untouched.
        /// </summary>
        public CloudDocument Clone()
        {
            return MemberwiseClone() as CloudDocument;
        }

        public IDictionary<string, object> ToDictionary()
        {
            var dict = new Dictionary<string, object>
            {
                { "displayName", DisplayName },
                { "documentId", DocumentId },
                { "fileExtension", FileExtension },
                { "fileName", Filename },
                { "fileUrl", FileUrl },
                { "lastModified", LastModified },
                { "modifiedBy", ModifiedBy },
                { "parentId", ParentId },
                { "revisionNumber", RevisionNumber },
                { "size", Size }
            };

            return dict;
        }

        /// <summary>
        /// Only the four version-specific fields change; ids, names, size and FileUrl keep their
        /// values.
        /// </summary>
        public void UpdateFromRevision(FileVersion fileVersion)
        {
            DownloadUrl = fileVersion.Url;
            LastModified = fileVersion.CreatedAt;
            ModifiedBy = fileVersion.CreatedBy.Name;
            RevisionNumber = fileVersion.Number;
        }
    }


  internal static class CloudDocumentCache
  {
    // Locking to ensure thread safety.
    private static readonly object _lock = new object();
    /// <summary>
    /// Keys are full URL strings compared ordinally, so URLs differing only in case make separate
    /// entries.
    /// </summary>
    private static readonly Dictionary<string, CloudDocument> _memCache = new Dictionary<string, CloudDocument>();
    /// <summary>
    /// Native file types that are cached as they are, without a derived .nwc entry.
    /// </summary>
    private static readonly HashSet<string> _nativeFileTypes = new HashSet<string>()
    {
        ".nwc",
        ".nwd",
        ".nwf"
    };

    /// <summary>
    /// A snapshot of the dictionary values taken under the lock.
    /// </summary>
    public static IEnumerable<CloudDocument> Values
    {
      // Copies the values under the lock so callers can enumerate the result while other threads
      // change the cache.
      get
      {
        lock (_lock)
        {
          return new List<CloudDocument>(_memCache.Values);
        }
      }
    }

    /// <summary>
    /// Attempts to add the document to the cache if it is new, otherwise it updates the document.
    /// </summary>
    public static CloudDocument AddOrUpdate(VeldalinFileUrl url, CloudDocument document)
    {
      return AddOrUpdate(url?.ToString(), document);
    }

    public static CloudDocument AddOrUpdate(string url, CloudDocument document)
    {
      // A null or blank URL throws here, including one coming from a null VeldalinFileUrl.
      CommunityToolkit.Diagnostics.Guard.IsNotNullOrWhiteSpace(url, nameof(url));
      CommunityToolkit.Diagnostics.Guard.IsNotNull(document, nameof(document));

      lock (_lock)
      {
        // An existing key is overwritten with the new instance rather than merged with the old
        // one.
        if (_memCache.ContainsKey(url))
        {
          // Update
          _memCache[url] = document;
        }
        else
        {
          _memCache.Add(url, document);
        }
      }

      // Called outside the lock; the derived entry is added through a second call to this method,
      // which takes the lock again.
      return OnAddOrUpdate(document);
    }

    /// <summary>
    /// Blank URLs are ignored; removing a key leaves any derived ".nwc" entry in place.
    /// </summary>
    public static void Remove(string url)
    {
      if (string.IsNullOrWhiteSpace(url))
      {
        return;
      }

      lock (_lock)
      {
        if (_memCache.ContainsKey(url))
        {
          _memCache.Remove(url);
        }
      }
    }

    public static bool TryGetValue(VeldalinFileUrl fileUrl, out CloudDocument document)
    {
      return TryGetValue(fileUrl?.ToString(), out document);
    }

    /// <summary>
    /// Returns false with a null document for a blank or unknown URL.
    /// </summary>
    public static bool TryGetValue(string url, out CloudDocument document)
    {
      document = null;

      if (string.IsNullOrWhiteSpace(url))
      {
        return false;
      }

      lock (_lock)
      {
        if (_memCache.TryGetValue(url, out CloudDocument cachedDocument))
        {
          document = cachedDocument;
          return true;
        }
      }

      return false;
    }

    private static CloudDocument OnAddOrUpdate(CloudDocument document)
    {
      // Lowercasing makes ".NWD" count as native. For a FileUrl ending "site.rvt", ".rvt" is not
      // native, so a copy keyed ".../site.nwc" is stored and returned, and that copy's own pass
      // stops at the ".nwc" check.
      var extension = Path.GetExtension(document.FileUrl).ToLowerInvariant();
      if (_nativeFileTypes.Contains(extension))
      {
        return document;
      }
      var child = document.Clone();
      child.FileUrl = Path.ChangeExtension(document.FileUrl, ".nwc");
      AddOrUpdate(child.FileUrl, child);
      return child;

    }
  }
}
