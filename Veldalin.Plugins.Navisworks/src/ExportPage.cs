using Veldalin.Plugins.Resources;
using System;
using System.IO;

namespace Veldalin.Plugins
{
    /// <summary>
    /// Page for the export experience.
    /// </summary>
    public sealed class ExportPage : BasePage
    {
        /// <summary>
        /// Gets or sets the Veldalin company Id.
        /// </summary>
        public long? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the error type for new exports.
        /// </summary>
        public string ErrorType { get; set; }

        /// <summary>
        /// Gets the extension that defines the file type to export.
        /// </summary>
        public string FileExtension => Path.GetExtension(Filename)?.TrimStart('.');

        /// <summary>
        /// Gets or sets the filename to be used as part of the save operation.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the Veldalin folder Id.
        /// </summary>
        public long? FolderId { get; set; }

        /// <summary>
        /// Gets or sets the Veldalin company's project Id.
        /// </summary>
        public long? ProjectId { get; set; }

        /// <summary>
        /// Gets the current page name or path for the page.
        /// </summary>
        protected override string PagePath => "/export";

        /// <summary>
        /// Example: Filename "Site.nwd" gives filename=Site and fileType=nwd; a null Filename adds
        /// neither value.
        /// </summary>
        public override string GenerateUrl()
        {
            return new VeldalinUriBuilder(PagePath)
                   .SetCompanyAndProject(CompanyId, ProjectId)
                   .AddQueryParameter("errorType", ErrorType)
                   .AddQueryParameter("filename", Path.GetFileNameWithoutExtension(Filename))
                   .AddQueryParameter("fileType", FileExtension)
                   .AddQueryParameter("folderId", FolderId)
                   .Build();
        }
    }
}
