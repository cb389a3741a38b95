using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Storage
{
    /// <summary>
    /// Downloads over the <see cref="IVeldalinService"/>. The access token goes with the request,
    /// and the request handler attaches it only for the allowed hosts, so a signed storage URL on
    /// another host never sees it.
    /// </summary>
    public class VeldalinStorage : IVeldalinStorage
    {
        private static readonly TimeSpan DownloadTimeout = TimeSpan.FromMinutes(30);

        private readonly IVeldalinConfig _config;
        private readonly IVeldalinService _service;
        private readonly IVeldalinConverter _converter;
        private readonly IAuthRepository _auth;

        public VeldalinStorage(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
        {
            _config = config;
            _service = service;
            _converter = converter;
            _auth = auth;
        }

        public async Task GetFileAsync(string url, string localPath, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("Parameter must be specified", nameof(url));
            }

            if (string.IsNullOrWhiteSpace(localPath))
            {
                throw new ArgumentException("Parameter must be specified", nameof(localPath));
            }

            var directory = Path.GetDirectoryName(Path.GetFullPath(localPath));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Written beside the target first, so a failed download leaves any earlier copy whole.
            var partPath = localPath + ".part";
            var request = new VeldalinDownloadRequest(new Uri(url), partPath)
                .Header("User-Agent", _config.UserAgent)
                .Timeout(DownloadTimeout);
            request.AccessToken = await _auth.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                var response = await _service.ToResponseAsync(request, cancellationToken).ConfigureAwait(false);
                if (response.Status == ResponseStatus.Unauthorized && request.AccessToken != null)
                {
                    // Same single retry as the managers: refresh, then try once more.
                    request.AccessToken = (await _auth.RefreshSessionAsync(cancellationToken).ConfigureAwait(false)).AccessToken;
                    response = await _service.ToResponseAsync(request, cancellationToken).ConfigureAwait(false);
                }

                response.ParseResults(_converter);

                if (File.Exists(localPath))
                {
                    File.Delete(localPath);
                }

                File.Move(partPath, localPath);
            }
            finally
            {
                if (File.Exists(partPath))
                {
                    File.Delete(partPath);
                }
            }
        }
    }
}
