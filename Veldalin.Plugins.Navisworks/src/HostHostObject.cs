using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Veldalin.Plugins
{
    /// <summary>
    /// JavaScript shim object to work with host application.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public sealed class HostHostObject : BaseHostObject, IDisposable
    {
        /// <summary>
        /// Forwards UpdateManager events to script as named events; Dispose detaches them.
        /// </summary>
        public HostHostObject()
        {
            PluginHost.UpdateManager.UpdateCanceled += HandleUpdateCanceled;
            PluginHost.UpdateManager.UpdateCompleted += HandleUpdateCompleted;
            PluginHost.UpdateManager.UpdateFailed += HandleUpdateFailed;
            PluginHost.UpdateManager.UpdateProgress += HandleUpdateProgress;
            PluginHost.UpdateManager.UpdateStarted += HandleUpdateStarted;
        }

        /// <summary>
        /// Gets the Veldalin company Id from recent project information.
        /// </summary>
        public long CompanyId => PluginHost.RecentProject.CompanyId;

        /// <summary>
        /// Get the plugin version.
        /// </summary>
        public string PluginVersion => PluginHost.PluginVersion;

        /// <summary>
        /// Get the current product name.
        /// </summary>
        public string ProductName => PluginHost.ProductName;

        /// <summary>
        /// Get the basic name for the product.
        /// </summary>
        public string ProductType => Enum.GetName(typeof(ProductType), PluginHost.ProductType);

        /// <summary>
        /// Get the host product version.
        /// </summary>
        public string ProductVersion => PluginHost.ProductVersion;

        /// <summary>
        /// Gets the Veldalin project Id from recent project information.
        /// </summary>
        public long ProjectId => PluginHost.RecentProject.ProjectId;

        /// <summary>
        /// Get a value indicating if an update is available and apply that
        /// to the plugin state.
        /// </summary>
        public bool UpdateAvailable
        {
            get => PluginHost.UpdateManager.UpdateAvailable;
            set => PluginHost.UpdateManager.UpdateAvailable = value;
        }

        /// <summary>
        /// Close the mode-ful dialog window.
        /// </summary>
        public void CloseDialog()
        {
            UIManager.CloseDialog();
        }

        /// <summary>
        /// Dispose of managed resources.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeAll();

            PluginHost.UpdateManager.UpdateCanceled -= HandleUpdateCanceled;
            PluginHost.UpdateManager.UpdateCompleted -= HandleUpdateCompleted;
            PluginHost.UpdateManager.UpdateFailed -= HandleUpdateFailed;
            PluginHost.UpdateManager.UpdateProgress -= HandleUpdateProgress;
            PluginHost.UpdateManager.UpdateStarted -= HandleUpdateStarted;
        }

        /// <summary>
        /// Prompt for the user to save the updated plugin download and download
        /// the specified download URL.
        /// </summary>
        /// <param name="fileName">File name of the plugin update.</param>
        /// <param name="downloadUrl">Download URL for the plugin update.</param>
        /// <returns>Boolean indicating if the update has started.</returns>
        public async Task<bool> DownloadUpdate(string fileName, string downloadUrl)
        {
            await PluginHost.UpdateManager.DownloadUpdate(fileName, downloadUrl);
            return true;
        }

        /// <summary>
        /// Report an error to the logging infrastructure.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="stackTrace">Error stack trace.</param>
        public void ReportError(string message, string stackTrace)
        {
            // Wraps script-side errors so that they are logged through the same path as host
            // exceptions.
            PluginHost.Log.Error(new WebException(message, stackTrace));
        }

        /// <summary>
        /// Handle the update canceled event.
        /// </summary>
        private void HandleUpdateCanceled(object sender, EventArgs e)
        {
            Publish("updateCanceled");
        }

        /// <summary>
        /// Handle the update completed event.
        /// </summary>
        private void HandleUpdateCompleted(object sender, EventArgs e)
        {
            Publish("updateCompleted");
        }

        /// <summary>
        /// Handle the update failed event.
        /// </summary>
        private void HandleUpdateFailed(object sender, EventArgs e)
        {
            Publish("updateFailed");
        }

        /// <summary>
        /// Handle the update progress event.
        /// </summary>
        private void HandleUpdateProgress(object sender, UpdateProgressEventArgs e)
        {
            // Progress is a whole percentage, passed to script as the event value.
            Publish("updateProgress", e.Progress);
        }

        /// <summary>
        /// Handle the update started event.
        /// </summary>
        private void HandleUpdateStarted(object sender, EventArgs e)
        {
            Publish("updateStarted");
        }
    }
}
