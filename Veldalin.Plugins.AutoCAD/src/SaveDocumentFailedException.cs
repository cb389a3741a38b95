/*
 * Serializable exception that SaveFile throws when writing the active drawing to its temporary
 * file does not return Success. The protected constructor supports runtime deserialization.
 */
using System.Runtime.Serialization;

namespace Veldalin.Plugins;

[Serializable]
public class SaveDocumentFailedException : Exception
{
    public SaveDocumentFailedException()
    {
    }

    public SaveDocumentFailedException(string? message) : base(message)
    {
    }

    public SaveDocumentFailedException(string? message, Exception? innerException) : base(message, innerException)
    {
    }

    protected SaveDocumentFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
