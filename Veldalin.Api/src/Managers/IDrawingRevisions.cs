/*
 * Declares async queries on a project's drawing revisions, each wrapping its result in
 * IVeldalinResponse; every method takes the project ID first, and the PDF page calls are scoped to
 * one drawing.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    public interface IDrawingRevisions
    {
        Task<IVeldalinResponse<IList<DrawingRevision>>> ListByIdAsync(long projectId, long drawingId, CancellationToken cancellationToken);
        Task<IVeldalinResponse<IList<DrawingRevision>>> ListAsync(long projectId, CancellationToken cancellationToken);
        /// <summary>
        /// Filters by drawing area. By default only the current set is included and the page number
        /// and size are null. Unlike the other undocumented methods here, its cancellation token is
        /// optional.
        /// </summary>
        Task<IVeldalinResponse<IList<DrawingRevision>>> ListByDrawingAreaAsync(long projectId, long drawingAreaId, bool includeCurrentSetOnly = true, int? pageNumber = null, int? pageSize = null, CancellationToken cancellationToken = default);
        Task<IVeldalinResponse<DrawingRevision>> ShowAsync(long projectId, long drawingId, CancellationToken cancellationToken);
        /// <summary>
        /// Both PDF page methods return PdfDownloadPageComplete. The show call looks one up by
        /// pdfDownloadPageId under the same project and drawing.
        /// </summary>
        Task<IVeldalinResponse<PdfDownloadPageComplete>> EnqueuePdfDownloadPagesAsync(long projectId, long drawingId, PdfDownloadPagePostBody pdfDownloadPagePostBody, CancellationToken cancellationToken);
        Task<IVeldalinResponse<PdfDownloadPageComplete>> ShowPdfDownloadPagesAsync(long projectId, long drawingId, long pdfDownloadPageId, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a list of Sketches associated with a DrawingRevision
        /// </summary>
        /// <param name="projectId">The Id of the project</param>
        /// <param name="drawingId">The Id of the DrawingRevision</param>
        Task<IVeldalinResponse<SketchListResponses>> ListSketchesAsync(long projectId, long drawingId, CancellationToken cancellationToken);
    }
}
