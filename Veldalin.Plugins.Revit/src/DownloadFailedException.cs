/*
 * Exception carrying the cause of a failed download; FileDownloader wraps the transfer error in it
 * as the inner exception.
 */
namespace Veldalin.Plugins;

public class DownloadFailedException : Exception
{
    public DownloadFailedException() : base() { }
    public DownloadFailedException(string message) : base(message) { }
    public DownloadFailedException(string message, Exception innerException) : base(message, innerException) { }
}
