using Veldalin.Plugins.Resources;

namespace Veldalin.Plugins
{
    /// <summary>
    /// Abstract base class for the pages that drive the modeless plugin UI.
    /// </summary>
    public abstract class BasePage
    {
        /// <summary>
        /// Gets the current page name or path for the page.
        /// </summary>
        protected abstract string PagePath { get; }

        /// <summary>
        /// Generate a URL based on the properties of the page.
        /// </summary>
        /// <returns>URL as a string.</returns>
        public abstract string GenerateUrl();
    }
}
