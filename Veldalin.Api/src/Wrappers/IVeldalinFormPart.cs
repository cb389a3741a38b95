using System.IO;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// One named part of a multipart form body.
    /// </summary>
    public interface IVeldalinFormPart
    {
        string Name { get; set; }
    }

    /// <summary>
    /// A text form part.
    /// </summary>
    public class VeldalinStringFormPart : IVeldalinFormPart
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// A file form part; the stream is read when the request is sent.
    /// </summary>
    public class VeldalinFileFormPart : IVeldalinFormPart
    {
        public string Name { get; set; }

        public FileStream Value { get; set; }

        public string FileName { get; set; }
    }
}
