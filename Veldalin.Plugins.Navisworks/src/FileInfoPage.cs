namespace Veldalin.Plugins
{
    /// <summary>
    /// Page for the file info experience.
    /// </summary>
    public sealed class FileInfoPage : BasePage
    {
        /// <summary>
        /// Gets the current page name or path for the page.
        /// </summary>
        protected override string PagePath => "/file-info";

        /// <summary>
        /// This page takes no query parameters.
        /// </summary>
        public override string GenerateUrl()
        {
            return new VeldalinUriBuilder(PagePath)
                   .Build();
        }
    }
}
