namespace Veldalin.Plugins;

/// <summary>Represents an exception that's thrown when creating a file failed.</summary>
public class CreateFileFailedException: ShallowException
{
    /// <summary>Initializes a new instance of the <see cref="CreateFileFailedException"/> class.</summary>
    public CreateFileFailedException()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CreateFileFailedException"/> class.</summary>
    /// <param name="message">The description of the exception.</param>
    public CreateFileFailedException(string message): base(message)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CreateFileFailedException"/> class.</summary>
    /// <param name="message">The description of the exception.</param>
    /// <param name="innerException">The inner exception raised by creating a file.</param>
    public CreateFileFailedException(string message, Exception innerException): base(message, innerException)
    {
    }
}

/// <summary>Represents an exception that's thrown when creating a file revision failed.</summary>
public class CreateFileRevisionFailedException: ShallowException
{
    /// <summary>Initializes a new instance of the <see cref="CreateFileRevisionFailedException"/> class.</summary>
    public CreateFileRevisionFailedException()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CreateFileRevisionFailedException"/> class.</summary>
    /// <param name="message">The description of the exception.</param>
    public CreateFileRevisionFailedException(string message): base(message)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CreateFileRevisionFailedException"/> class.</summary>
    /// <param name="message">The description of the exception.</param>
    /// <param name="innerException">The inner exception raised by creating a file revision.</param>
    public CreateFileRevisionFailedException(string message, Exception innerException): base(message, innerException)
    {
    }
}

/// <summary>Represents an exception that's thrown when create an upload failed.</summary>
public class CreateUploadFailedException: ShallowException
{
    /// <summary>Initializes a new instance of the <see cref="CreateUploadFailedException"/> class.</summary>
    public CreateUploadFailedException()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CreateUploadFailedException"/> class.</summary>
    /// <param name="message">The description of the exception.</param>
    public CreateUploadFailedException(string message): base(message)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CreateUploadFailedException"/> class.</summary>
    /// <param name="message">The description of the exception.</param>
    /// <param name="innerException">The inner exception raised by creating an upload.</param>
    public CreateUploadFailedException(string message, Exception innerException): base(message, innerException)
    {
    }
}
