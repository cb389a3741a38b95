/*
 * Exception for failed downloads; FileDownloader puts the underlying WebClient error in its inner
 * exception.
 */
namespace Veldalin.Plugins;

public class DownloadFailedException : Exception
{
    public DownloadFailedException()
    {
    }

    public DownloadFailedException(string message) : base(message)
    {
    }

    public DownloadFailedException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
