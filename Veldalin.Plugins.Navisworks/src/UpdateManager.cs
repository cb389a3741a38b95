/*
 * Downloads a plugin update to a folder the user picks, reports each stage through five events,
 * and announces changes of UpdateAvailable on the plugin messenger. DownloadUpdate validates the
 * URL, shows a folder dialog and checks that the target file stays inside that folder. It then
 * drives a FileDownloader and turns its progress callbacks and outcome into UpdateStarted,
 * UpdateProgress, UpdateCompleted, UpdateCanceled or UpdateFailed. Every exception is caught
 * inside DownloadUpdate, so callers learn the outcome only from the events.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Resources;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Veldalin.Plugins
{
    /// <summary>
    /// Manager to handle plugin and document updates.
    /// </summary>
    internal sealed partial class UpdateManager : ObservableObject
    {
        /// <summary>
        /// The toolkit generates the public UpdateAvailable property from this field; its setter
        /// calls OnUpdateAvailableChanged when the value changes.
        /// </summary>
        [ObservableProperty]
        private bool _updateAvailable;

        /// <summary>
        /// Event raised when an update has been canceled.
        /// </summary>
        public event EventHandler<EventArgs> UpdateCanceled;

        /// <summary>
        /// Event raised when an update has completed.
        /// </summary>
        public event EventHandler<EventArgs> UpdateCompleted;

        /// <summary>
        /// Event raised when an update has failed.
        /// </summary>
        public event EventHandler<EventArgs> UpdateFailed;

        /// <summary>
        /// Event raised when update progress has been made.
        /// </summary>
        public event EventHandler<UpdateProgressEventArgs> UpdateProgress;

        /// <summary>
        /// Event raised when an update has started.
        /// </summary>
        public event EventHandler<EventArgs> UpdateStarted;

        public async Task DownloadUpdate(
            string fileName,
            string downloadUrl)
        {
            try
            {
                // A relative or malformed URL ends the update as failed before any dialog is
                // shown.
                if (!Uri.TryCreate(
                        downloadUrl,
                        UriKind.Absolute,
                        out Uri uri))
                {
                    UpdateFailed?.Invoke(this, EventArgs.Empty);
                    return;
                }

                using (var dialog = new FolderBrowserDialog())
                {
                    dialog.Description =
                        Strings.UpdateFolderDescription;
                    // Closing or cancelling the dialog counts as a canceled update, not a failure.
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        RaiseUpdateCanceled();
                        return;
                    }

                    var folderPath =
                        Path.GetFullPath(dialog.SelectedPath);
                    // GetFullPath resolves any relative segments in fileName, so IsInsideFolder
                    // compares the real target location.
                    var filePath = Path.GetFullPath(
                        Path.Combine(folderPath, fileName));
                    if (!IsInsideFolder(filePath, folderPath))
                    {
                        RaiseUpdateFailed();
                        return;
                    }

                    using (var downloader = new FileDownloader(
                               uri, filePath))
                    {
                        RaiseUpdateStarted();

                        // ConfigureAwait(true) resumes on the captured context, so
                        // RaiseUpdateCompleted runs on the same context that showed the dialog.
                        await downloader.DownloadAsync(progress =>
                        {
                            RaiseUpdateProgress(progress);
                        }).ConfigureAwait(true);

                        RaiseUpdateCompleted();
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Reached when the downloader's task ends as canceled, which surfaces here as
                // TaskCanceledException.
                RaiseUpdateCanceled();
            }
            catch (DownloadFailedException ex)
            {
                RaiseUpdateFailed();
                PluginHost.Log.Error(ex);
            }
            catch (Exception ex)
            {
                RaiseUpdateFailed();
                PluginHost.Log.Error(ex);
            }
        }

        private static bool IsInsideFolder(string filePath, string folderPath)
        {
            // Adds a trailing separator so a sibling folder sharing the prefix does not match. For
            // folder C:\Updates the root is C:\Updates\, so C:\Updates\plugin.msi passes while
            // C:\UpdatesOld\plugin.msi and C:\plugin.msi fail. A file path equal to the root, as
            // an empty fileName gives, fails the length test.
            var root = folderPath.EndsWith(
                Path.DirectorySeparatorChar.ToString(),
                StringComparison.Ordinal)
                ? folderPath
                : folderPath + Path.DirectorySeparatorChar;
            return filePath.Length > root.Length &&
                   filePath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void RaiseUpdateCanceled()
        {
            UpdateCanceled?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseUpdateCompleted()
        {
            UpdateCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseUpdateFailed()
        {
            UpdateFailed?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseUpdateProgress(int progress)
        {
            UpdateProgress?.Invoke(this,
                new UpdateProgressEventArgs(progress));
        }

        private void RaiseUpdateStarted()
        {
            UpdateStarted?.Invoke(this, EventArgs.Empty);
        }

        partial void OnUpdateAvailableChanged(bool value)
        {
            // Broadcasts to messenger recipients whenever UpdateAvailable changes, whether it is
            // set here or through the host object.
            PluginHost.Messenger.Send(
                new PluginUpdateAvailableChangedMessage());
        }
    }

    /// <summary>
    /// Carries the download percentage from FileDownloader to UpdateProgress subscribers.
    /// </summary>
    internal class UpdateProgressEventArgs : EventArgs
    {
        public UpdateProgressEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; set; }
    }
}
