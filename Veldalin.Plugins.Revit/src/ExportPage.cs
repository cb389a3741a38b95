/*
 * Builds the export page URL from the optional ids, an error type and a filename split into base
 * name and extension.
 */
using System.IO;

namespace Veldalin.Plugins;

public sealed class ExportPage : BasePage
{
    public long? CompanyId { get; set; }

    public string ErrorType { get; set; }

    /// <summary>
    /// For "C:\work\plan.rvt", GetExtension gives ".rvt", which is trimmed to "rvt"; a null
    /// Filename yields null, and a name without an extension yields an empty string.
    /// </summary>
    public string FileExtension => Path.GetExtension(Filename)?.TrimStart('.');

    public string Filename { get; set; }

    public long? FolderId { get; set; }

    public long? ProjectId { get; set; }

    protected override string PagePath => "/export";

    public override string GenerateUrl()
    {
        return new VeldalinUriBuilder(PagePath).SetCompanyAndProject(CompanyId, ProjectId)
                      .AddQueryParameter("errorType", ErrorType)
                      .AddQueryParameter("filename", Path.GetFileNameWithoutExtension(Filename))
                      .AddQueryParameter("fileType", FileExtension)
                      .AddQueryParameter("folderId", FolderId)
                      .Build();
    }
}
