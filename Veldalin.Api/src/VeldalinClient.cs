/*
 * Builds the storage and every manager from the same config, service, converter and auth
 * repository, and exposes them as read-only properties. It also uploads project files in segments.
 * DigestSegments hashes the file in 5,242,880-byte chunks, and the create call answers with one
 * signed URL per chunk. UploadSegmentAsync then rereads each chunk and PUTs it to its URL, and the
 * collected ETags complete the upload. Disposing the client disposes the auth repository and, if
 * it is disposable, the service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Extensions;
using Veldalin.Api.Managers;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Storage;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api
{
    /// <summary>
    /// Entry point of the SDK: the auth repository, the storage and one property per manager,
    /// all sharing one config, converter and service.
    /// </summary>
    public class VeldalinClient : IDisposable
    {
        /// <summary>
        /// Size of each upload segment but the last.
        /// </summary>
        private const int SegmentSize = 5 * 1024 * 1024;

        /// <summary>
        /// Applied to each segment PUT through the request's Timeout, so an upload of n segments
        /// can take up to n times this.
        /// </summary>
        private static readonly TimeSpan SegmentTimeout = TimeSpan.FromMinutes(10);

        private readonly IVeldalinConverter _converter;
        private readonly IVeldalinService _service;

        /// <summary>
        /// Any null argument throws before anything is built. All managers and the storage then get
        /// the same four instances, so they share one service, with its request queue, and one auth
        /// repository.
        /// </summary>
        public VeldalinClient(IVeldalinConfig config, IVeldalinConverter converter, IVeldalinService service, IAuthRepository auth)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
            _service = service ?? throw new ArgumentNullException(nameof(service));
            Auth = auth ?? throw new ArgumentNullException(nameof(auth));
            Storage = new VeldalinStorage(config, service, converter, auth);

            AccidentLogs = new AccidentLogs(config, service, converter, auth);
            Albums = new Albums(config, service, converter, auth);
            Analytics = new Analytics(config, service, converter, auth);
            AvailablePunchItemManagers = new AvailablePunchItemManagers(config, service, converter, auth);
            BusinessRegisters = new BusinessRegisters(config, service, converter, auth);
            Companies = new Companies(config, service, converter, auth);
            CompanyUploads = new CompanyUploads(config, service, converter, auth);
            CompanyUsers = new CompanyUsers(config, service, converter, auth);
            CostCodes = new CostCodes(config, service, converter, auth);
            Directory = new Directory(config, service, converter, auth);
            DocumentMarkup = new DocumentMarkup(config, service, converter, auth);
            DrawingAreas = new DrawingAreas(config, service, converter, auth);
            DrawingRevisions = new DrawingRevisions(config, service, converter, auth);
            DrawingSets = new DrawingSets(config, service, converter, auth);
            ErpCommitmentChangeOrderItems = new ErpCommitmentChangeOrderItems(config, service, converter, auth);
            ErpCommitmentChangeOrders = new ErpCommitmentChangeOrders(config, service, converter, auth);
            ErpCommitments = new ErpCommitments(config, service, converter, auth);
            ErpCostCodes = new ErpCostCodes(config, service, converter, auth);
            ErpJobCosts = new ErpJobCosts(config, service, converter, auth);
            ErpLineItemTypes = new ErpLineItemTypes(config, service, converter, auth);
            ErpVendorTypes = new ErpVendorTypes(config, service, converter, auth);
            Extracts = new Extracts(config, service, converter, auth);
            FavoriteProjects = new FavoriteProjects(config, service, converter, auth);
            Files = new Files(config, service, converter, auth);
            Forms = new Forms(config, service, converter, auth);
            Locations = new Locations(config, service, converter, auth);
            MarkupLayers = new MarkupLayers(config, service, converter, auth);
            Me = new Me(config, service, converter, auth);
            People = new People(config, service, converter, auth);
            PermissionTemplateAssignments = new PermissionTemplateAssignments(config, service, converter, auth);
            PermissionTemplates = new PermissionTemplates(config, service, converter, auth);
            Permissions = new Permissions(config, service, converter, auth);
            Photos = new Photos(config, service, converter, auth);
            ProjectConfigurations = new ProjectConfigurations(config, service, converter, auth);
            ProjectFileVersions = new ProjectFileVersions(config, service, converter, auth);
            ProjectFiles = new ProjectFiles(config, service, converter, auth);
            ProjectFolders = new ProjectFolders(config, service, converter, auth);
            ProjectTools = new ProjectTools(config, service, converter, auth);
            ProjectUploads = new ProjectUploads(config, service, converter, auth);
            Projects = new Projects(config, service, converter, auth);
            PunchItemTypes = new PunchItemTypes(config, service, converter, auth);
            PunchItems = new PunchItems(config, service, converter, auth);
            PunchListAssigneeOptions = new PunchListAssigneeOptions(config, service, converter, auth);
            PushNotificationIdentifiers = new PushNotificationIdentifiers(config, service, converter, auth);
            PushNotificationSubscriptions = new PushNotificationSubscriptions(config, service, converter, auth);
            Regions = new Regions(config, service, converter, auth);
            Rfis = new Rfis(config, service, converter, auth);
            ScheduleIntegrations = new ScheduleIntegrations(config, service, converter, auth);
            ScheduleResources = new ScheduleResources(config, service, converter, auth);
            ScheduleTasks = new ScheduleTasks(config, service, converter, auth);
            SegmentItems = new SegmentItems(config, service, converter, auth);
            Segments = new Segments(config, service, converter, auth);
            SpecificationDivisions = new SpecificationDivisions(config, service, converter, auth);
            SpecificationSectionRevisions = new SpecificationSectionRevisions(config, service, converter, auth);
            SpecificationSections = new SpecificationSections(config, service, converter, auth);
            SubmittalPackages = new SubmittalPackages(config, service, converter, auth);
            Submittals = new Submittals(config, service, converter, auth);
            Tokens = new Tokens(config, service, converter, auth);
            Tools = new Tools(config, service, converter, auth);
            Trades = new Trades(config, service, converter, auth);
            Users = new Users(config, service, converter, auth);
            Vendors = new Vendors(config, service, converter, auth);
            WorkClassifications = new WorkClassifications(config, service, converter, auth);
        }

        /// <summary>
        /// Disposed along with the client in Dispose(bool).
        /// </summary>
        public IAuthRepository Auth { get; }

        public IVeldalinConfig Config { get; }

        public IVeldalinStorage Storage { get; }

        public IAccidentLogs AccidentLogs { get; }

        public IAlbums Albums { get; }

        public IAnalytics Analytics { get; }

        public IAvailablePunchItemManagers AvailablePunchItemManagers { get; }

        public IBusinessRegisters BusinessRegisters { get; }

        public ICompanies Companies { get; }

        public ICompanyUploads CompanyUploads { get; }

        public ICompanyUsers CompanyUsers { get; }

        public ICostCodes CostCodes { get; }

        public IDirectory Directory { get; }

        public IDocumentMarkup DocumentMarkup { get; }

        public IDrawingAreas DrawingAreas { get; }

        public IDrawingRevisions DrawingRevisions { get; }

        public IDrawingSets DrawingSets { get; }

        public IErpCommitmentChangeOrderItems ErpCommitmentChangeOrderItems { get; }

        public IErpCommitmentChangeOrders ErpCommitmentChangeOrders { get; }

        public IErpCommitments ErpCommitments { get; }

        public IErpCostCodes ErpCostCodes { get; }

        public IErpJobCosts ErpJobCosts { get; }

        public IErpLineItemTypes ErpLineItemTypes { get; }

        public IErpVendorTypes ErpVendorTypes { get; }

        public IExtracts Extracts { get; }

        public IFavoriteProjects FavoriteProjects { get; }

        public IFiles Files { get; }

        public IForms Forms { get; }

        public ILocations Locations { get; }

        public IMarkupLayers MarkupLayers { get; }

        public IMe Me { get; }

        public IPeople People { get; }

        public IPermissionTemplateAssignments PermissionTemplateAssignments { get; }

        public IPermissionTemplates PermissionTemplates { get; }

        public IPermissions Permissions { get; }

        public IPhotos Photos { get; }

        public IProjectConfigurations ProjectConfigurations { get; }

        public IProjectFileVersions ProjectFileVersions { get; }

        public IProjectFiles ProjectFiles { get; }

        public IProjectFolders ProjectFolders { get; }

        public IProjectTools ProjectTools { get; }

        public IProjectUploads ProjectUploads { get; }

        public IProjects Projects { get; }

        public IPunchItemTypes PunchItemTypes { get; }

        public IPunchItems PunchItems { get; }

        public IPunchListAssigneeOptions PunchListAssigneeOptions { get; }

        public IPushNotificationIdentifiers PushNotificationIdentifiers { get; }

        public IPushNotificationSubscriptions PushNotificationSubscriptions { get; }

        public IRegions Regions { get; }

        public IRfis Rfis { get; }

        public IScheduleIntegrations ScheduleIntegrations { get; }

        public IScheduleResources ScheduleResources { get; }

        public IScheduleTasks ScheduleTasks { get; }

        public ISegmentItems SegmentItems { get; }

        public ISegments Segments { get; }

        public ISpecificationDivisions SpecificationDivisions { get; }

        public ISpecificationSectionRevisions SpecificationSectionRevisions { get; }

        public ISpecificationSections SpecificationSections { get; }

        public ISubmittalPackages SubmittalPackages { get; }

        public ISubmittals Submittals { get; }

        public ITokens Tokens { get; }

        public ITools Tools { get; }

        public ITrades Trades { get; }

        public IUsers Users { get; }

        public IVendors Vendors { get; }

        public IWorkClassifications WorkClassifications { get; }

        /// <summary>
        /// Uploads a file in segments to the project's upload store and returns the upload uuid,
        /// which a new file or file version then names. Each segment goes by PUT to the signed URL
        /// the create call gave for it, with the headers given there; the ETags answered are sent
        /// back to complete the upload.
        /// </summary>
        /// <param name="projectId">The project ID.</param>
        /// <param name="filePath">The local file.</param>
        /// <param name="filename">The name the upload will have.</param>
        /// <param name="mimeType">The file's MIME type, sent as the segments' Content-Type unless the segment headers name one.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        public async Task<string> UploadProjectFileAsync(long projectId, string filePath, string filename, string mimeType, CancellationToken cancellationToken = default)
        {
            // The whole file is read and hashed before any network call, so a missing or
            // unreadable file fails before anything is created on the server.
            var digests = DigestSegments(filePath);

            var created = await ProjectUploads.CreateSegmentedUploadAsync(
                projectId,
                new SegmentedUploadCreateBody { ResponseFilename = filename, Segments = digests },
                cancellationToken).ConfigureAwait(false);
            // A null answer, a null segment list or a segment count that differs from the digests
            // all fail with the create call's status before any bytes are sent. After this check,
            // answer segment i pairs with digest i.
            var upload = created.ResponseObject;
            if (upload?.Segments == null || upload.Segments.Count != digests.Count)
            {
                throw new VeldalinException("The upload answer does not hold one URL per segment.", created.StatusCode);
            }

            // ETags are collected in segment order; a failing segment throws, and the completion
            // call below is never made.
            var etags = new List<SegmentETag>();
            for (var i = 0; i < digests.Count; i++)
            {
                // Segments go strictly one after another, and each call rereads its own bytes from
                // disk, so only one segment's bytes are loaded at a time.
                etags.Add(await UploadSegmentAsync(upload.Segments[i], digests[i], filePath, mimeType, cancellationToken).ConfigureAwait(false));
            }

            // The completion reply is awaited but not inspected; the upload id from the create
            // answer is returned.
            await ProjectUploads.UpdateSegmentedUploadAsync(projectId, upload.UploadId, new SegmentedUploadUpdateBody(etags), cancellationToken).ConfigureAwait(false);
            return upload.UploadId;
        }

        /// <summary>
        /// Follows the standard dispose pattern; SuppressFinalize has no effect here because no
        /// finalizer is declared.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The managers and Storage are not disposed themselves. Only the auth repository and the
        /// service they share are, and the service only when its runtime type implements
        /// IDisposable.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Auth.Dispose();
                (_service as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Splits the file into SegmentSize chunks and records each chunk's index, offset, size,
        /// SHA-256 and MD5. E.g. a 12 MiB file gives index 0 at 0, index 1 at 5,242,880 and index 2
        /// at 10,485,760 with 2 MiB. A file of exactly 10 MiB gives two digests: the third read
        /// returns 0 and the loop ends, because the list is no longer empty.
        /// </summary>
        private static IList<SegmentDigest> DigestSegments(string filePath)
        {
            var digests = new List<SegmentDigest>();
            // The file must stay unchanged until the upload ends, since each segment is reread
            // later and must match the hashes taken here.
            using (var file = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            using (var sha256 = SHA256.Create())
            using (var md5 = MD5.Create())
            {
                // One buffer serves every chunk; the hashes cover only its first read bytes, so
                // leftovers from an earlier chunk never count.
                var buffer = new byte[SegmentSize];
                long position = 0;
                int read;
                // An empty file still gets one (empty) segment.
                while ((read = ReadFull(file, buffer)) > 0 || digests.Count == 0)
                {
                    // Both hashes come from the same bytes; a short last chunk is hashed at its
                    // true size, not SegmentSize.
                    digests.Add(new SegmentDigest(digests.Count, position, read, Hex(sha256.ComputeHash(buffer, 0, read)), Hex(md5.ComputeHash(buffer, 0, read))));
                    position += read;
                    if (read < SegmentSize)
                    {
                        break;
                    }
                }
            }

            return digests;
        }

        /// <summary>
        /// Reads exactly the digest's bytes from its offset, PUTs them to the segment's URL and
        /// returns the answered ETag together with the segment index.
        /// </summary>
        private async Task<SegmentETag> UploadSegmentAsync(Segment segment, SegmentDigest digest, string filePath, string mimeType, CancellationToken cancellationToken)
        {
            // A zero-size digest, as for an empty file, sends an empty body.
            var bytes = new byte[digest.Size];
            using (var file = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                // E.g. segment 1 starts reading at 5,242,880.
                file.Position = digest.Position;
                ReadFull(file, bytes);
            }

            // No access token: the request handler adds none, and the signed URL carries its own
            // authorization in the segment headers when it needs one.
            var request = new VeldalinBinaryRequest(new Uri(segment.Url), bytes)
                .Method(RequestMethod.Put)
                .Timeout(SegmentTimeout);
            // Headers are assigned by indexer, so a key that repeats in segment.Headers keeps its
            // last value.
            if (segment.Headers != null)
            {
                foreach (var header in segment.Headers)
                {
                    request.HttpHeaders[header.Key] = header.Value;
                }
            }

            // mimeType fills Content-Type only when the segment headers gave none, and a blank
            // mimeType leaves it unset. BuildMessage then moves Content-Type onto the byte
            // content, because the request header collection rejects it.
            if (!request.HttpHeaders.ContainsKey("Content-Type") && !string.IsNullOrWhiteSpace(mimeType))
            {
                request.HttpHeaders["Content-Type"] = mimeType;
            }

            var response = await _service.ToResponseAsync(request, cancellationToken).ConfigureAwait(false);
            response.ParseResults(_converter);

            string etag = null;
            // Only the first ETag value is used, exactly as sent.
            if (response.Headers != null && response.Headers.TryGetValues("ETag", out var values))
            {
                etag = values.FirstOrDefault();
            }

            // Completion needs one ETag per segment, so a missing or empty one fails the whole
            // upload; e.g. segment 2 without one throws naming index 2.
            if (string.IsNullOrEmpty(etag))
            {
                throw new VeldalinException($"Segment {digest.Index} was stored without an ETag.", response.StatusCode);
            }

            return new SegmentETag(digest.Index, etag);
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until the buffer is full or
        /// the stream ends, and returns the count read. E.g. reads of 3 MiB and then 2 MiB fill a 5
        /// MiB buffer and return 5,242,880. An end of file after 1 MiB returns 1,048,576.
        /// </summary>
        private static int ReadFull(System.IO.Stream stream, byte[] buffer)
        {
            var total = 0;
            int read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }

            return total;
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits, in order; e.g. bytes 0x0A, 0xFF give "0aff",
        /// and a 32-byte SHA-256 gives 64 characters.
        /// </summary>
        private static string Hex(byte[] hash)
        {
            return string.Concat(hash.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }
    }
}
