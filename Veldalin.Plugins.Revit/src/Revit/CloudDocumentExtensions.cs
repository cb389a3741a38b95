/*
 * Packs a cloud document's metadata into a Revit external resource reference tied to the Veldalin
 * resource server, so the document can later be found again from the reference alone.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Contains <see cref="CloudDocument"/> extensions.
/// </summary>
internal static class CloudDocumentExtensions
{
    /// <summary>
    /// Converts the given CloudDocument "to" ExternalResourceReference.
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public static ExternalResourceReference AsExternalResourceReference(this CloudDocument document)
    {
        // Every value is stored as a string; non-string members such as ids, dates and sizes are
        // formatted through interpolation, which uses the current culture.
        var properties = new Dictionary<string, string>
        {
            { "cachePath", document.CachePath },
            { "companyId", $"{document.CompanyId}" },
            { "displayName", document.DisplayName },
            { "documentId", $"{document.DocumentId}" },
            { "downloadUrl", document.DownloadUrl },
            { "fileExtension", document.FileExtension },
            { "fileName", document.Filename },
            { "fileUrl", document.FileUrl },
            { "lastModified", $"{document.LastModified}" },
            { "modifiedBy", document.ModifiedBy },
            { "parentId", $"{document.ParentId}" },
            { "projectId", $"{document.ProjectId}" },
            { "revisionNumber", $"{document.RevisionNumber}" },
            { "size", $"{document.Size}" },
        };

        // The revision number also becomes the reference's version string, and the file URL
        // becomes its in-session path.
        return new ExternalResourceReference(VeldalinResourceServer.ServerId, properties, $"{document.RevisionNumber}", document.FileUrl);
    }
}
