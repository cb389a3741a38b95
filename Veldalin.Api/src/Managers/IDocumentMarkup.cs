using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// The request body carries everything that selects the document page and its markup. The
    /// result is the response describing the generated PDF, wrapped like every other call here.
    /// </summary>
    public interface IDocumentMarkup
    {
        /// <summary>
        /// Generate markup for a document page as a pdf for downloading.
        /// </summary>
        /// <param name="body">The request body.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<IVeldalinResponse<CreateDocumentMarkupPdfResponse>> CreateDownloadablePdfAsync(CreateDocumentMarkupPdfRequest body, CancellationToken cancellationToken = default);
    }
}
