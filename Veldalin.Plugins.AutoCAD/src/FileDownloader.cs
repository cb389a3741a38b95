/*
 * Turns WebClient's event-based file download into an awaitable Task. The constructor hooks the
 * client's completion and progress events and creates a single TaskCompletionSource. DownloadAsync
 * starts the transfer to the target path and returns that source's task. The completion handler
 * later ends the task as canceled, faulted or succeeded. Progress percentages go to the callback
 * passed to DownloadAsync.
 */
using System.ComponentModel;
using System.Net;

namespace Veldalin.Plugins;

internal sealed class FileDownloader : IDisposable
{
    private readonly WebClient _client;
    private readonly string _path;
    private readonly Uri _uri;

    private Action<int> _onProgress;
    /// <summary>
    /// Created once in the constructor, so every DownloadAsync call returns this same task.
    /// </summary>
    private readonly TaskCompletionSource<bool> _taskCompletionSource;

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

        // Cancelling calls CancelAsync, which reports completion with Cancelled set.
        _ = cancellationToken.Register(_client.CancelAsync);

        return _taskCompletionSource.Task;
    }

    public void Dispose()
    {
        _client.DownloadFileCompleted -= OnClientDownloadFileCompleted;
        _client.DownloadProgressChanged -= OnClientDownloadProgressChanged;
        _client.Dispose();
    }

    private void OnClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // Checked before Error, so a cancelled download always ends canceled.
        if (e.Cancelled)
        {
            _taskCompletionSource.SetCanceled();
            return;
        }

        if (e.Error != null)
        {
            var exception = new DownloadFailedException("Download failed.", e.Error);
            _taskCompletionSource.SetException(exception);

            return;
        }

        _taskCompletionSource.SetResult(true);
    }

    private void OnClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        _onProgress?.Invoke(e.ProgressPercentage);
    }
}
