/*
 * Serializable exception type derived directly from Exception, with the usual constructor set,
 * including the protected serialization constructor that lets the Exception base restore message
 * and inner exception from serialized data.
 */
using System;

namespace Veldalin.Plugins;

[Serializable]
public class SaveDocumentFailedException : Exception
{
    public SaveDocumentFailedException() { }

    public SaveDocumentFailedException(string message) : base(message) { }

    public SaveDocumentFailedException(string message, Exception innerException) : base(message, innerException) { }

    protected SaveDocumentFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
}
