/*
 * Downloads a plugin update into a folder the user picks and reports progress and outcome through
 * events. DownloadUpdate checks the URL, asks for a folder, raises UpdateStarted, runs
 * FileDownloader while forwarding each progress percentage, and then raises Completed, Canceled or
 * Failed. Failures are also logged. Changing UpdateAvailable broadcasts
 * PluginUpdateAvailableChangedMessage.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Strings = Veldalin.Plugins.Resources.Strings;

namespace Veldalin.Plugins;

sealed partial class UpdateManager : ObservableObject
{
    public event EventHandler<EventArgs> UpdateCanceled;
    public event EventHandler<EventArgs> UpdateCompleted;
    public event EventHandler<EventArgs> UpdateFailed;
    public event EventHandler<UpdateProgressEventArgs> UpdateProgress;
    public event EventHandler<EventArgs> UpdateStarted;

    [ObservableProperty]
    bool _updateAvailable;

    public async Task DownloadUpdate(string fileName, string downloadUrl)
    {
        try
        {
            // A URL that is not absolute fails before any dialog opens and before UpdateStarted is
            // raised.
            if (!Uri.TryCreate(downloadUrl, UriKind.Absolute, out var uri))
            {
                UpdateFailed?.Invoke(this, EventArgs.Empty);
                return;
            }

            using var dialog = new FolderBrowserDialog
            {
                Description = Strings.UpdateFolderDescription,
            };

            // Any dialog result other than OK counts as a cancel, and nothing is downloaded.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                RaiseUpdateCanceled();
                return;
            }

            // The downloaded file keeps the given fileName inside the chosen folder.
            var path = Path.Combine(dialog.SelectedPath, fileName);

            using var downloader = new FileDownloader(uri, path);

            RaiseUpdateStarted();

            // ConfigureAwait(true) resumes on the captured context, so the final events are raised
            // there. With CancellationToken.None, nothing here can cancel the transfer.
            await downloader.DownloadAsync(
                progress => RaiseUpdateProgress(progress), CancellationToken.None)
                .ConfigureAwait(true);

            RaiseUpdateCompleted();
        }
        catch (TaskCanceledException)
        {
            // Awaiting the canceled download task throws TaskCanceledException, which is reported
            // as an UpdateCanceled event.
            RaiseUpdateCanceled();
        }
        catch (DownloadFailedException exception)
        {
            RaiseUpdateFailed();
            PluginHost.Log.Error(exception);
        }
        catch (Exception exception)
        {
            // Any other exception, including one thrown by an event handler after UpdateCompleted,
            // is reported as a failure and logged.
            RaiseUpdateFailed();
            PluginHost.Log.Error(exception);
        }
    }

    void RaiseUpdateCanceled()
    {
        UpdateCanceled?.Invoke(this, EventArgs.Empty);
    }

    void RaiseUpdateCompleted()
    {
        UpdateCompleted?.Invoke(this, EventArgs.Empty);
    }

    void RaiseUpdateFailed()
    {
        UpdateFailed?.Invoke(this, EventArgs.Empty);
    }

    void RaiseUpdateProgress(int progress)
    {
        UpdateProgress?.Invoke(this, new UpdateProgressEventArgs(progress));
    }

    void RaiseUpdateStarted()
    {
        UpdateStarted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The generated hook runs only when the value actually changes, and the message it sends
    /// carries no data.
    /// </summary>
    partial void OnUpdateAvailableChanged(bool value)
    {
        PluginHost.Messenger.Send(new PluginUpdateAvailableChangedMessage());
    }
}
