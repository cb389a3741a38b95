namespace Veldalin.Plugins
{
    /// <summary>
    /// Page for the append experience.
    /// </summary>
    public sealed class AppendPage : BasePage
    {
        /// <summary>
        /// Gets or sets the Veldalin company Id.
        /// </summary>
        public long? CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the Veldalin folder Id to display search results for.
        /// </summary>
        public long? FolderId { get; set; }

        /// <summary>
        /// Gets or sets the Veldalin project Id.
        /// </summary>
        public long? ProjectId { get; set; }

        /// <summary>
        /// Gets the current page name or path for the page.
        /// </summary>
        protected override string PagePath => "/append";

        /// <summary>
        /// Builds the append page URL from the company, project and folder. FolderId selects which
        /// search results the page shows.
        /// </summary>
        public override string GenerateUrl()
        {
            return new VeldalinUriBuilder(PagePath)
                   .SetCompanyAndProject(CompanyId, ProjectId)
                   .AddQueryParameter("folderId", FolderId)
                   .Build();
        }
    }
}
