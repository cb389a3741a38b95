using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Storage
{
    /// <summary>
    /// Downloads stored files, such as a file version's url.
    /// </summary>
    public interface IVeldalinStorage
    {
        /// <summary>
        /// Downloads <paramref name="url"/> to <paramref name="localPath"/>, replacing any file there.
        /// </summary>
        Task GetFileAsync(string url, string localPath, CancellationToken cancellationToken = default);
    }
}
