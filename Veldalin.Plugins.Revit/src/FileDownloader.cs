/*
 * Turns one WebClient file download into an awaitable Task. The constructor hooks the client's
 * completion and progress events. DownloadAsync stores the progress callback, starts the transfer
 * and returns the task of a TaskCompletionSource. The completion handler then settles that task as
 * canceled, as faulted with DownloadFailedException, or as succeeded. Since a completion source
 * can be settled only once, an instance suits a single download.
 */
using System.ComponentModel;
using System.Net;

namespace Veldalin.Plugins;

sealed class FileDownloader : IDisposable
{
    readonly WebClient _client;
    readonly string _path;
    readonly Uri _uri;
    Action<int> _onProgress;
    readonly TaskCompletionSource<bool> _taskCompletionSource;

    public FileDownloader(Uri uri, string path)
    {
        _path = path;
        _uri = uri;

        _client = new WebClient();
        _client.DownloadFileCompleted += OnClientDownloadFileCompleted;
        _client.DownloadProgressChanged += OnClientDownloadProgressChanged;

        _taskCompletionSource = new TaskCompletionSource<bool>();
    }

    public Task DownloadAsync(Action<int> onProgress = null, CancellationToken cancellationToken = default)
    {
        _onProgress = onProgress;

        _client.DownloadFileAsync(_uri, _path);

        // Cancelling the token calls CancelAsync, so the completed event reports Cancelled and the
        // returned task ends canceled.
        _ = cancellationToken.Register(_client.CancelAsync);

        return _taskCompletionSource.Task;
    }

    public void Dispose()
    {
        _client.DownloadFileCompleted -= OnClientDownloadFileCompleted;
        _client.DownloadProgressChanged -= OnClientDownloadProgressChanged;

        _client.Dispose();
    }

    void OnClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // Cancelled is checked before Error, so a cancelled transfer ends the task as canceled
        // even if an error is also set.
        if (e.Cancelled)
        {
            _taskCompletionSource.SetCanceled();
            return;
        }

        if (e.Error is not null)
        {
            var exception = new DownloadFailedException("Download failed.", e.Error);
            _taskCompletionSource.SetException(exception);
            return;
        }

        _taskCompletionSource.SetResult(true);
    }

    void OnClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // The WebClient percentage, from 0 to 100, is passed on unchanged.
        _onProgress?.Invoke(e.ProgressPercentage);
    }
}
