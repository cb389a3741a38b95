using System;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// A GET whose successful body is written to <see cref="LocalPath"/> instead of
    /// <see cref="IVeldalinResponse.ContentString"/>.
    /// </summary>
    public class VeldalinDownloadRequest : VeldalinRequest
    {
        public VeldalinDownloadRequest(Uri uri, string localPath)
            : base(uri)
        {
            LocalPath = localPath;
        }

        public string LocalPath { get; }
    }
}
