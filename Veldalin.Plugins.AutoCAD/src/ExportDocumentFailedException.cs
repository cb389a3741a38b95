/*
 * Exception derived from ShallowException; ExportFile throws it when writing the drawing to its
 * temporary export file fails.
 */
namespace Veldalin.Plugins;

public class ExportDocumentFailedException : ShallowException
{
    public ExportDocumentFailedException()
    {
    }

    public ExportDocumentFailedException(string? message) : base(message)
    {
    }

    public ExportDocumentFailedException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
