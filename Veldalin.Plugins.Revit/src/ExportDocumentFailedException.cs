/*
 * Exception type derived from ShallowException, with the usual empty, message, and
 * message-plus-inner-exception constructors all passing straight to the base.
 */
using System;

namespace Veldalin.Plugins
{
    public class ExportDocumentFailedException : ShallowException
    {
        public ExportDocumentFailedException() { }

        public ExportDocumentFailedException(string message) : base(message) { }

        public ExportDocumentFailedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
