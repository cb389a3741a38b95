/*
 * Exception type for a failed document export; its constructors only pass message and cause on to
 * ShallowException.
 */
using System;

namespace Veldalin.Plugins;

public class ExportDocumentFailedException : ShallowException {
  public ExportDocumentFailedException() { }

  public ExportDocumentFailedException(string message) : base(message) { }

  public ExportDocumentFailedException(string message, Exception innerException)
      : base(message, innerException) { }
}
