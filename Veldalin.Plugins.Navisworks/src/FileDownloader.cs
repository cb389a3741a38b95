/*
 * Turns the event-based WebClient file download into an awaitable Task. The constructor wires the
 * client's completion and progress events. DownloadAsync starts the transfer and returns the task
 * of a TaskCompletionSource, which the completion handler later settles as canceled, faulted or
 * successful. That source can be settled only once, so each instance serves a single download.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Plugins
{
    /// <summary>
    /// Helper class to provide for downloading other plugin versions from Veldalin.
    /// </summary>
    internal sealed class FileDownloader : IDisposable
    {
        private readonly WebClient _client;
        private readonly string _path;
        private readonly Uri _uri;
        /// <summary>
        /// Settled only by OnClientDownloadFileCompleted; its task is what DownloadAsync hands
        /// back.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource;
        private Action<int> _onProgress;

        public FileDownloader(Uri uri, string path)
        {
            _path = path;
            _uri = uri;
            _client = new WebClient();
            _client.DownloadFileCompleted +=
                OnClientDownloadFileCompleted;
            _client.DownloadProgressChanged +=
                OnClientDownloadProgressChanged;

            _taskCompletionSource =
                new TaskCompletionSource<bool>();
        }

        public Task DownloadAsync(
            Action<int> onProgress = null,
            CancellationToken cancellationToken = default)
        {
            _onProgress = onProgress;

            // Returns immediately; the outcome arrives later through the DownloadFileCompleted
            // event.
            _client.DownloadFileAsync(_uri, _path);

            // A cancelled token calls CancelAsync, which makes the completed event report
            // Cancelled and the task end as canceled.
            cancellationToken.Register(
                _client.CancelAsync);

            return _taskCompletionSource.Task;
        }

        public void Dispose()
        {
            // Unhooks both handlers before disposing the client so neither stays attached to it.
            _client.DownloadFileCompleted -=
                OnClientDownloadFileCompleted;
            _client.DownloadProgressChanged -=
                OnClientDownloadProgressChanged;
            _client.Dispose();
        }

        private void OnClientDownloadFileCompleted(
            object sender,
            AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                _taskCompletionSource.SetCanceled();
                return;
            }

            if (e.Error != null)
            {
                // Wraps the transport error so callers can tell a download failure from other
                // exceptions.
                var exception = new DownloadFailedException(
                    "Download failed.", e.Error);
                _taskCompletionSource.SetException(exception);
            }
            else
            {
                _taskCompletionSource.SetResult(true);
            }
        }

        private void OnClientDownloadProgressChanged(
            object sender,
            DownloadProgressChangedEventArgs e)
        {
            // Forwards the percentage, 0 to 100, only when a callback was passed.
            _onProgress?.Invoke(e.ProgressPercentage);
        }
    }
}
