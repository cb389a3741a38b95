using System;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// A request whose body is raw bytes, such as an upload segment.
    /// </summary>
    public class VeldalinBinaryRequest : VeldalinRequest
    {
        public VeldalinBinaryRequest(Uri uri, byte[] content)
            : base(uri)
        {
            Content = content;
        }

        public byte[] Content { get; }
    }
}
