using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Veldalin.Api.Models;
using File = Veldalin.Api.Models.File;

namespace Veldalin.Plugins;

/// <summary>
/// Only properties with [JsonProperty] are serialized, because of OptIn.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BimDocument
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    public BimDocument()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    public BimDocument(string path)
    {
        FileName = System.IO.Path.GetFileName(path);
        Path = path;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="sourceGuid">The source guid of the project asset</param>
    public BimDocument(string path, Guid sourceGuid)
        : this(path)
    {
        // This sets the GUID on top of the path-based construction; the same pattern appears in
        // the overloads below.
        SourceGuid = sourceGuid;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    /// <param name="document">Veldalin File manager document.</param>
    public BimDocument(CloudDocument document)
    {
        // This copies the cloud record, but not DisplayName, DownloadUrl or ParentId; Path takes
        // the value of FileUrl.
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

    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    /// <param name="document">Veldalin File manager document.</param>
    /// <param name="sourceGuid">The source guid of the project asset</param>
    public BimDocument(CloudDocument document, Guid sourceGuid)
        : this(document)
    {
        SourceGuid = sourceGuid;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    /// <param name="fileInfo">The file info.</param>
    public BimDocument(FileInfo fileInfo)
    {
        FileName = fileInfo.Name;
        LastModified = fileInfo.LastWriteTime;
        Path = fileInfo.FullName;
        Size = fileInfo.Length;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BimDocument"/> class.
    /// </summary>
    /// <param name="fileInfo">The file info.</param>
    /// <param name="sourceGuid">The source guid of the project asset</param>
    public BimDocument(FileInfo fileInfo, Guid sourceGuid)
        : this(fileInfo)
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
    /// This is computed from FileName, so it is written to JSON but ignored when read back.
    /// </summary>
    [JsonProperty("fileExtension")]
    public string FileExtension => System.IO.Path.GetExtension(FileName);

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
    /// Converts to dictionary.
    /// </summary>
    /// <returns></returns>
    public IDictionary<string, object> ToDictionary()
    {
        // Company, project and source GUID fields are left out of this dictionary.
        return new Dictionary<string, object>
               {
                   { "documentId", DocumentId },
                   { "fileExtension", FileExtension },
                   { "fileName", FileName },
                   { "lastModified", LastModified },
                   { "modifiedBy", ModifiedBy },
                   { "path", Path },
                   { "revisionNumber", RevisionNumber },
                   { "size", Size },
               };
    }
}

/// <summary>
/// CachePath has no [JsonProperty], so it is never serialized.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class CloudDocument
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CloudDocument"/> class.
    /// </summary>
    public CloudDocument()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudDocument"/> class.
    /// </summary>
    /// <param name="project">The project.</param>
    /// <param name="file">The file.</param>
    public CloudDocument(Project project, File file)
    {
        // Company must not be null, and FileVersions must hold at least one entry. Index 0 is
        // taken as the current version.
        CompanyId = project.Company!.Id;
        CompanyName = project.Company.Name;
        DisplayName = file.Name;
        DocumentId = file.Id;
        DownloadUrl = file.FileVersions![0].Url!;
        FileExtension = Path.GetExtension(file.Name);
        FileUrl = $"veldalin://docs/v1/{project.Company.Id}/{project.Id}/{file.Id}/{file.Name}";
        Filename = file.Name;
        // There is no 'modified' date, for the time being use the created date
        LastModified = file.FileVersions[0].CreatedAt;
        ModifiedBy = file.FileVersions[0].CreatedBy!.Name;
        ParentId = file.ParentId;
        ProjectId = project.Id;
        ProjectName = project.Name;
        RevisionNumber = file.FileVersions[0].Number;
        Size = file.Size;
    }

    public string CachePath { get; set; }

    [JsonProperty("companyId")]
    public long CompanyId { get; set; }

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
    /// Clones this instance.
    /// </summary>
    /// <returns>The cloned <see cref="CloudDocument"/> instance.</returns>
    public CloudDocument Clone()
    {
        // This is a shallow copy; all fields are strings, values or DateTime, so the copy shares
        // no mutable state.
        return this.MemberwiseClone() as CloudDocument;
    }

    /// <summary>
    /// Converts to dictionary.
    /// </summary>
    /// <returns></returns>
    public IDictionary<string, object> ToDictionary()
    {
        return new Dictionary<string, object>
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
                   { "size", Size },
               };
    }

    /// <summary>
    /// Updates from a file version.
    /// </summary>
    /// <param name="fileVersion">The file version.</param>
    public void UpdateFromRevision(FileVersion fileVersion)
    {
        // The file identity and name stay as they are; only the revision-specific fields are
        // replaced.
        DownloadUrl = fileVersion.Url!;
        // There is no 'modified' date, for the time being use the created date
        LastModified = fileVersion.CreatedAt;
        // A version with no CreatedBy throws here.
        ModifiedBy = fileVersion.CreatedBy!.Name;
        RevisionNumber = fileVersion.Number;
    }
}
