/*
 * Wraps a project's drawing-revision endpoints. Each method builds a VeldalinRequest against the
 * configured API root at REST version 1.0, chains the HTTP method plus query parameters or a
 * serialized body, and hands it to the inherited ToResponseAsync, which returns the typed
 * response. The list and show calls can narrow results to the current drawing set through
 * CurrentSetParam, defined at the end of the file. The PDF page and sketch calls address
 * sub-resources of a single revision.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using Veldalin.Api.Extensions;

namespace Veldalin.Api.Managers
{
    /// <inheritdoc cref="IDrawingRevisions" />
    public class DrawingRevisions : BaseManager, IDrawingRevisions
    {
        /// <summary>
        /// All four dependencies go straight to BaseManager, which supplies the Config and
        /// Converter members used below.
        /// </summary>
        public DrawingRevisions(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <inheritdoc cref="ListByIdAsync" />
        public Task<IVeldalinResponse<IList<DrawingRevision>>> ListByIdAsync(long projectId, long drawingId, CancellationToken cancellationToken)
        {
            // Narrows the project's revisions to one drawing. For projectId 7 and drawingId 3, the
            // request carries drawing_set_id set to current_set and drawing_id set to 3.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions").Method(RequestMethod.Get)
                .CurrentSetParam()
                .Param("drawing_id", drawingId);

            return ToResponseAsync<IList<DrawingRevision>>(request, cancellationToken);
        }

        /// <inheritdoc cref="ListAsync" />
        public Task<IVeldalinResponse<IList<DrawingRevision>>> ListAsync(long projectId, CancellationToken cancellationToken)
        {
            // Same path as ListByIdAsync but without drawing_id, so the only filter applied is the
            // current-set one.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions").Method(RequestMethod.Get)
                .CurrentSetParam();

            return ToResponseAsync<IList<DrawingRevision>>(request, cancellationToken);
        }

        /// <inheritdoc cref="ListByDrawingAreaAsync" />
        public Task<IVeldalinResponse<IList<DrawingRevision>>> ListByDrawingAreaAsync(long projectId, long drawingAreaId, bool includeCurrentSetOnly = true, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default)
        {
            // Paging parameters are added before the optional current-set filter. Passing
            // includeCurrentSetOnly as false leaves drawing_set_id off the request entirely, so
            // revisions of the area are not narrowed to the current set.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions").Method(RequestMethod.Get)
                .Param("drawing_area_id", drawingAreaId)
                .PagingParams(pageNumber, pageSize);

            if (includeCurrentSetOnly)
            {
                request = request.CurrentSetParam();
            }

            return ToResponseAsync<IList<DrawingRevision>>(request, cancellationToken);
        }

        /// <inheritdoc cref="ShowAsync" />
        public Task<IVeldalinResponse<DrawingRevision>> ShowAsync(long projectId, long drawingId, CancellationToken cancellationToken)
        {
            // Requests the single revision resource by id, so the service response holds one
            // object rather than a list.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions/{drawingId}").Method(RequestMethod.Get)
                .CurrentSetParam()
                .Param("drawing_id", drawingId);

            return ToResponseAsync<DrawingRevision>(request, cancellationToken);
        }

        /// <inheritdoc cref="EnqueuePdfDownloadPagesAsync" />
        public Task<IVeldalinResponse<PdfDownloadPageComplete>> EnqueuePdfDownloadPagesAsync(long projectId, long drawingId, PdfDownloadPagePostBody pdfDownloadPagePostBody, CancellationToken cancellationToken)
        {
            // Posts the serialized body to the revision's pdf_download_pages collection. It
            // returns the same PdfDownloadPageComplete type that ShowPdfDownloadPagesAsync later
            // reads back by pdfDownloadPageId.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions/{drawingId}/pdf_download_pages").Method(RequestMethod.Post)
                .Payload(Converter.Serialize(pdfDownloadPagePostBody));

            return ToResponseAsync<PdfDownloadPageComplete>(request, cancellationToken);
        }

        /// <inheritdoc cref="ShowPdfDownloadPagesAsync" />
        public Task<IVeldalinResponse<PdfDownloadPageComplete>> ShowPdfDownloadPagesAsync(long projectId, long drawingId, long pdfDownloadPageId, CancellationToken cancellationToken)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions/{drawingId}/pdf_download_pages/{pdfDownloadPageId}").Method(RequestMethod.Get);

            return ToResponseAsync<PdfDownloadPageComplete>(request, cancellationToken);
        }

        /// <inheritdoc cref="ListSketchesAsync" />
        public Task<IVeldalinResponse<SketchListResponses>> ListSketchesAsync(long projectId, long drawingId, CancellationToken cancellationToken)
        {
            // No current-set filter here: sketches are requested for the revision named in the
            // path alone.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/drawing_revisions/{drawingId}/drawing_sketches").Method(RequestMethod.Get);

            return ToResponseAsync<SketchListResponses>(request, cancellationToken);
        }
    }

    public static class DrawingRequestExtensions
    {
        /// <summary>
        /// Generic over T so the caller keeps the concrete request type through the chain. It sets
        /// drawing_set_id to the literal current_set on the request passed in and returns that same
        /// instance, so it changes the request rather than building a new one.
        /// </summary>
        public static T CurrentSetParam<T>(this T request) where T : IVeldalinRequest
        {
            request.Parameters["drawing_set_id"] = "current_set";
            return request;
        }
    }
}
