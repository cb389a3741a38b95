namespace Veldalin.Api.Rest
{
    using NLog;
    using Veldalin.Api.Models;
    using Veldalin.Api.Rest.Constants;
    using Veldalin.Api.Rest.Jobs;
    using Veldalin.Api.Rest.JobTasks;
    using Veldalin.Utilities.Constants.Http;
    using Veldalin.Utilities.Queueing;
    using Veldalin.Utilities.Web;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using File = Veldalin.Api.Models.File;
    using Version = Veldalin.Api.Models.Version;

    /// <summary>Access Veldalin's API. </summary>
    public class RestClient : ApiClientBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public RestGETJobTask<SelfAndAncestors> FindSelfAndAncestors(long projectId, long resultId)
        {
            // Produces a URL of the form folders/{resultId}/ plus the SelfAndAncestors segment,
            // which returns the folder together with its chain of parents.
            var manager = new RestGETJobTask<SelfAndAncestors>(Endpoints.Folders, resultId, Endpoints.SelfAndAncestors, BaseParams(projectId));
            return Start(manager);
        }

        public Task<IVeldalinResponse> CreateAnalyticAsync(long companyId, long projectId, string key, IDictionary<string, string> properties = null)
        {
            // Encoding.Default is the system's ANSI code page on .NET Framework, so non-ASCII text
            // in the key or properties depends on that machine setting. A null properties value is
            // serialised as JSON null.
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { company_id = companyId, project_id = projectId, key = key, properties = properties }), System.Text.Encoding.Default, ContentTypes.ApplicationJson);
            // The event body is JSON, and the query dictionary is empty. The projectId argument is
            // passed to PostAsync in addition to being in the body.
            return PostAsync(projectId, Endpoints.AnalyticEvents, new Dictionary<string, string>(), content);
        }

        #region Companies

        public RestGETJobTask<List<Company>> ListCompaniesJobTask()
        {
            var manager = new RestGETJobTask<List<Company>>(Endpoints.Companies, BaseParams());
            return Start(manager);
        }

        #endregion Companies

        #region CompanyConfigurations

        public RestGETJobTask<CompanyConfig> GetCompanyConfig(long companyId)
        {
            var p = BaseParams();
            // The company is chosen by a query parameter; no project ID is involved.
            p.Add("company_id", companyId);
            var manager = new RestGETJobTask<CompanyConfig>(Endpoints.CompanyConfiguration, p);

            return Start(manager);
        }

        #endregion CompanyConfigurations

        #region DocumentSearch

        public RestGETJobTask<DocumentSearchResponse> GetSearchResults(long projectId, long folderId, string query)
        {
            var p = BaseParams(projectId);
            // Searches under folderId. The query string is passed unchanged, so an empty query is
            // sent as an empty value.
            p.Add("query", query);
            var manager = new RestGETJobTask<DocumentSearchResponse>(Endpoints.Folders, folderId, Endpoints.DocumentSearch, p);

            return Start(manager);
        }

        #endregion DocumentSearch

        #region Emails

        /// <summary>
        /// Upload an email and add it to Outlook folder
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileName">Name of the Email file (without extension).</param>
        /// <param name="email">The mail content (MSG).</param>
        /// <returns>An RestUploadEmail job.</returns>
        public RestUploadEmail UploadEmail(long projectId, string fileName, byte[] email)
        {
            var parameters = BaseParams(projectId);

            // The email is queued on the general job manager with its bytes held in memory, not on
            // the file-transfer manager used for path-based transfers.
            var job = new RestUploadEmail(Endpoints.Emails, parameters, fileName, email);
            // Obsolete-style methods enqueue a job and return it, while the JobTask methods call
            // Start and return the running task wrapper. Both forms build the same parameters.
            return Enqueue(Manager, job);
        }

        #endregion Emails

        #region Files
        /// <summary>
        /// Gets the data of the specified file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <returns>A RestGET job containing a File on successful completion.</returns>
        /// <remarks>WARNING! Be sure not to use this on a file that is in a Microsoft Word, Microsoft Excel, or Microsoft PowerPoint Activity feed during initial upload! This can cause a 403 Forbidden error which will stop the activity feed from automatically updating when a new version of the file appears.</remarks>
        [Obsolete("Use ShowFileJobTask")]
        public RestGET<File> ShowFile(long projectId, long id)
        {
            var job = new RestGET<File>(Endpoints.Files, id, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<File> ShowFileJobTask(long projectId, long id)
        {
            var manager = new RestGETJobTask<File>(Endpoints.Files, id, BaseParams(projectId));
            return Start(manager);
        }

        /// <summary>
        /// Renames a file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <param name="newName">New name for the file.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use RenameFileJobTask")]
        public RestPUT<File> RenameFile(long projectId, long fileId, string newName)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]name", newName);

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> RenameFileJobTask(long projectId, long fileId, string newName)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]name", newName);

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Destroys the specified file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <returns>A RestDELETE job containing a File on successful completion.</returns>
        [Obsolete("Use DestroyFileJobTask")]
        public RestDELETE<File> DestroyFile(long projectId, long fileId)
        {
            var job = new RestDELETE<File>(Endpoints.Files, fileId, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestDELETEJobTask<File> DestroyFileJobTask(long projectId, long fileId)
        {
            var manager = new RestDELETEJobTask<File>(Endpoints.Files, fileId, BaseParams(projectId));
            return Start(manager);
        }

        /// <summary>
        /// Updates the privacy setting of a file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <param name="privacy">New privacy setting for the file.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use UpdateFilePrivacyJobTask")]
        public RestPUT<File> UpdateFilePrivacy(long projectId, long fileId, bool privacy)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]private", privacy);

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> UpdateFilePrivacyJobTask(long projectId, long fileId, bool privacy)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]private", privacy);

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Updates the description of a file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <param name="description">New description for the file.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use UpdateFileDescriptionJobTask")]
        public RestPUT<File> UpdateFileDescription(long projectId, long fileId, string description)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]description", description);

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> UpdateFileDescriptionJobTask(long projectId, long fileId, string description)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]description", description);

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Updates the tracked state of a file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <param name="isTracked">New tracked state for the file.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use UpdateFileTrackedJobTask")]
        public RestPUT<File> UpdateFileTracked(long projectId, long fileId, bool isTracked)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]is_tracked", isTracked);

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> UpdateFileTrackedJobTask(long projectId, long fileId, bool isTracked)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]is_tracked", isTracked);

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Sets the specified file to be checked out until the specified date.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <param name="until">DateTime of earliest time the file can be automatically checked in.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use CheckOutFileJobTask")]
        public RestPUT<File> CheckOutFile(long projectId, long fileId, DateTime until)
        {
            var parameters = BaseParams(projectId);
            // The "o" format writes a round-trip ISO 8601 timestamp. Its offset suffix depends on
            // the DateTime Kind: Utc gives Z, Local gives the local offset, and Unspecified gives
            // none.
            parameters.Add("[file]checked_out_until", until.ToString("o"));

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> CheckOutFileJobTask(long projectId, long fileId, DateTime until)
        {
            var parameters = BaseParams(projectId);
            // Same round-trip format as CheckOutFile, so a Kind of Unspecified reaches the service
            // with no time zone.
            parameters.Add("[file]checked_out_until", until.ToString("o"));

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Resets the specified file from checkout.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use ResetFileCheckoutJobTask")]
        public RestPUT<File> ResetFileCheckout(long projectId, long fileId)
        {
            var parameters = BaseParams(projectId);
            // An empty checked_out_until clears the checkout instead of setting a new date.
            parameters.Add("[file]checked_out_until", String.Empty);

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> ResetFileCheckoutJobTask(long projectId, long fileId)
        {
            var parameters = BaseParams(projectId);
            // The empty value clears the checkout, the same as in ResetFileCheckout.
            parameters.Add("[file]checked_out_until", String.Empty);

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Moves the specified file to a new parent folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">Item ID.</param>
        /// <param name="parentId">ID of the new parent folder.</param>
        /// <returns>A RestPUT job containing a File on successful completion.</returns>
        [Obsolete("Use MoveFileJobTask")]
        public RestPUT<File> MoveFile(long projectId, long fileId, long parentId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]parent_id", parentId);

            var job = new RestPUT<File>(Endpoints.Files, fileId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<File> MoveFileJobTask(long projectId, long fileId, long parentId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[file]parent_id", parentId);

            var manager = new RestPUTJobTask<File>(Endpoints.Files, fileId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Creates a file download record for the specified file.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileVersionId">ID of the file version to create a download record for.</param>
        /// <returns>A RestPOST job on successful completion.</returns>
        /// <remarks>CAUTION: May not be implemented.</remarks>
        [Obsolete("Caution: May not be implemented.")]
        public RestPOSTJobTask CreateDownloadRecordJobTask(long projectId, long fileVersionId)
        {
            var p = BaseParams(projectId);
            // The record is tied to a file version, not to the file.
            p.Add("[file_download_record]file_version_id", fileVersionId);

            var manager = new RestPOSTJobTask(Endpoints.FileDownloadRecords, p);

            return Start(manager);
        }

        /// <summary>
        /// Creates a new file with uploaded file contents.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="parentId">Item ID.</param>
        /// <param name="fileName">Name of the new file.</param>
        /// <param name="uploadId">Upload ID returned from completion of a file upload.</param>
        /// <param name="idempotentToken">Idempotent token to prevent duplicate requests.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A job containing a file on successful completion.</returns>
        public Task<IVeldalinResponse<File>> CreateFileAsync(long projectId, long parentId, string fileName, string uploadId, IdempotentToken idempotentToken, CancellationToken cancellationToken)
        {
            // Turns a finished upload into a file under parentId. uploadId must come from a
            // completed upload, either UploadAsync or CompleteSegmentedUploadAsync.
            var p = BaseParams(projectId);
            p.Add("file[parent_id]", parentId);
            p.Add("file[name]", fileName);
            p.Add("file[upload_uuid]", uploadId);

            var content = new MultipartFormDataContent();
            // The parameters travel as multipart form fields, not as a query string. The
            // Idempotency-Token header is therefore added to this content object.
            content.AddParameters(p);

            // With a token, a repeated request carrying the same token can be recognised as a
            // duplicate instead of creating a second file.
            if (idempotentToken is { })
            {
                content.Headers.Add("Idempotency-Token", idempotentToken.ToString());
            }
            else
            {
                // A missing token is logged but does not stop the request. The file is still
                // created, only without duplicate protection.
                Logger.Error("Idempotency-token is Null");
            }

            return PostAsync<File>(projectId, Endpoints.Files, new Dictionary<string, string>(), content, cancellationToken);
        }
        #endregion Files

        #region File_Versions
        /// <summary>
        /// Gets the data of the specified file version.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">ID of the parent file.</param>
        /// <param name="fileVersionId">Item ID.</param>
        /// <returns>A RestGET job containing a Version on successful completion.</returns>
        public RestGETJobTask<Version> ShowFileVersionJobTask(long projectId, long fileId, long fileVersionId)
        {
            var p = BaseParams(projectId);
            p.Add("file_id", fileId);

            var manager = new RestGETJobTask<Version>(Endpoints.FileVersions, fileVersionId, p);

            return Start(manager);
        }

        /// <summary>
        /// Creates a file version with uploaded file contents.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileId">ID of the parent file.</param>
        /// <param name="fileName">Name of the new file version.</param>
        /// <param name="notes">Optional comment about the version.</param>
        /// <param name="uploadId">Upload ID returned from completion of a file upload.</param>
        /// <param name="idempotentToken">Idempotent token to prevent duplicate requests.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A RestPOST job containing a file version on successful completion.</returns>
        public Task<IVeldalinResponse<Version>> CreateFileVersionAsync(long projectId, long fileId, string fileName, string notes, string uploadId, IdempotentToken idempotentToken, CancellationToken cancellationToken)
        {
            var p = BaseParams(projectId);
            p.Add("file_id", fileId);
            p.Add("file_version[name]", fileName);
            // Notes fall back to an empty string, so the field is always sent even when no comment
            // is given.
            p.Add("file_version[notes]", notes ?? string.Empty);
            p.Add("file_version[upload_uuid]", uploadId);

            var content = new MultipartFormDataContent();
            content.AddParameters(p);

            // Unlike CreateFileAsync, a missing token here is not logged; the request simply goes
            // without the header.
            if (idempotentToken is { })
            {
                content.Headers.Add("Idempotency-Token", idempotentToken.ToString());
            }

            return PostAsync<Version>(projectId, Endpoints.FileVersions, new Dictionary<string, string>(), content, cancellationToken);
        }
        #endregion File_Versions

        #region Folders
        /// <summary>
        /// Gets the data of the root folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <returns>A RestGET job containing a Folder on successful completion.</returns>
        [Obsolete("Use GetRootFolderJobTask")]
        public RestGET<Folder> GetRootFolder(long projectId)
        {
            // With no item ID, the folders endpoint returns the project's root folder.
            var job = new RestGET<Folder>(Endpoints.Folders, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<Folder> GetRootFolderJobTask(long projectId)
        {
            // No ID is given, so the root folder is returned.
            var manager = new RestGETJobTask<Folder>(Endpoints.Folders, BaseParams(projectId));
            return Start(manager);
        }

        /// <summary>
        /// Creates a new folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="parentId">Item ID.</param>
        /// <param name="name">Name of the new folder.</param>
        /// <returns>A RestPOST job containing a Folder on successful completion.</returns>
        [Obsolete("Use CreateFolderJobTask")]
        public RestPOST<Folder> CreateFolder(long projectId, long parentId, string name)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]parent_id", parentId);
            parameters.Add("[folder]name", name);

            var job = new RestPOST<Folder>(Endpoints.Folders, parameters);
            return Enqueue(Manager, job);
        }

        public RestPOSTJobTask<Folder> CreateFolderJobTask(long projectId, long parentId, string name)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]parent_id", parentId);
            parameters.Add("[folder]name", name);

            var manager = new RestPOSTJobTask<Folder>(Endpoints.Folders, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Gets the data of a folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <returns>A RestGET job containing a Folder on successful completion.</returns>
        [Obsolete("Use ShowFolderJobTask")]
        public RestGET<Folder> ShowFolder(long projectId, long id)
        {
            var job = new RestGET<Folder>(Endpoints.Folders, id, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<Folder> ShowFolderJobTask(long projectId, long id)
        {
            var manager = new RestGETJobTask<Folder>(Endpoints.Folders, id, BaseParams(projectId));
            return Start(manager);
        }

        /// <summary>
        /// Renames a folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <param name="newName">New name for the folder.</param>
        /// <returns>A RestPUT job containing a Folder on successful completion.</returns>
        [Obsolete("Use RenameFolderJobTask")]
        public RestPUT<Folder> RenameFolder(long projectId, long id, string newName)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]name", newName);

            var job = new RestPUT<Folder>(Endpoints.Folders, id, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Folder> RenameFolderJobTask(long projectId, long id, string newName)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]name", newName);

            var manager = new RestPUTJobTask<Folder>(Endpoints.Folders, id, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Updates the privacy of a folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <param name="privacy">New privacy setting for the folder.</param>
        /// <returns>A RestPUT job containing a Folder on successful completion.</returns>
        [Obsolete("Use UpdateFolderPrivacyJobTask")]
        public RestPUT<Folder> UpdateFolderPrivacy(long projectId, long id, bool privacy)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]private", privacy);

            var job = new RestPUT<Folder>(Endpoints.Folders, id, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Folder> UpdateFolderPrivacyJobTask(long projectId, long id, bool privacy)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]private", privacy);

            var manager = new RestPUTJobTask<Folder>(Endpoints.Folders, id, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Updates the tracked state of a folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <param name="isTracked">New tracked state for the folder.</param>
        /// <returns>A RestPUT job containing a Folder on successful completion.</returns>
        [Obsolete("Use UpdateFolderTrackedJobTask")]
        public RestPUT<Folder> UpdateFolderTracked(long projectId, long id, bool isTracked)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]is_tracked", isTracked);

            var job = new RestPUT<Folder>(Endpoints.Folders, id, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Folder> UpdateFolderTrackedJobTask(long projectId, long id, bool isTracked)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]is_tracked", isTracked);

            var manager = new RestPUTJobTask<Folder>(Endpoints.Folders, id, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Moves the specified folder to a new parent folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <param name="parentId">ID of the new parent folder.</param>
        /// <returns>A RestPUT job containing a Folder on successful completion.</returns>
        [Obsolete("Use MoveFolderJobTask")]
        public RestPUT<Folder> MoveFolder(long projectId, long id, long parentId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]parent_id", parentId);

            var job = new RestPUT<Folder>(Endpoints.Folders, id, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Folder> MoveFolderJobTask(long projectId, long id, long parentId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[folder]parent_id", parentId);

            var manager = new RestPUTJobTask<Folder>(Endpoints.Folders, id, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Destroys the specified folder.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="id">Item ID.</param>
        /// <returns>A RestDELETE job containing a Folder on successful completion.</returns>
        [Obsolete("Use DestroyFolderJobTask")]
        public RestDELETE<Folder> DestroyFolder(long projectId, long id)
        {
            var job = new RestDELETE<Folder>(Endpoints.Folders, id, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestDELETEJobTask<Folder> DestroyFolderJobTask(long projectId, long id)
        {
            var manager = new RestDELETEJobTask<Folder>(Endpoints.Folders, id, BaseParams(projectId));
            return Start(manager);
        }
        #endregion Folders

        #region ImageCategories
        /// <summary>
        /// Creates a new Image Category.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="name">Name of the new category.</param>
        /// <returns>A RestPOST job containing an ImageCategory on successful completion.</returns>
        [Obsolete("Use CreateImageCategoryJobTask")]
        public RestPOST<ImageCategory> CreateImageCategory(long projectId, string name)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[image_category]name", name);

            var job = new RestPOST<ImageCategory>(Endpoints.ImageCategories, parameters);
            return Enqueue(Manager, job);
        }

        public RestPOSTJobTask<ImageCategory> CreateImageCategoryJobTask(long projectId, string name)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[image_category]name", name);

            var manager = new RestPOSTJobTask<ImageCategory>(Endpoints.ImageCategories, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Gets the data of all image categories.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <returns>A RestGET job containing a List of ImageCategory on successful completion.</returns>
        [Obsolete("Use the JobTask method")]
        public RestGET<List<ImageCategory>> ListImageCategories(long projectId)
        {
            var job = new RestGET<List<ImageCategory>>(Endpoints.ImageCategories, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<List<ImageCategory>> ListImageCategoriesJobTask(long projectId)
        {
            var manager = new RestGETJobTask<List<ImageCategory>>(Endpoints.ImageCategories, BaseParams(projectId));
            return Start(manager);
        }

        public RestGETJobTask<ImageCategory> ShowImageCategoryJobTask(long projectId, long categoryId)
        {
            var manager = new RestGETJobTask<ImageCategory>(Endpoints.ImageCategories, categoryId, BaseParams(projectId));
            return Start(manager);
        }

        /// <summary>
        /// Renames an image category.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category.</param>
        /// <param name="name">New name for the image category.</param>
        /// <returns>A RestPUT job containing an ImageCategory on successful completion.</returns>
        [Obsolete("Use RenameImageCategoryJobTask")]
        public RestPUT<ImageCategory> RenameImageCategory(long projectId, long categoryId, string name)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[image_category]name", name);

            var job = new RestPUT<ImageCategory>(Endpoints.ImageCategories, categoryId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<ImageCategory> RenameImageCategoryJobTask(long projectId, long categoryId, string name)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[image_category]name", name);

            var manager = new RestPUTJobTask<ImageCategory>(Endpoints.ImageCategories, categoryId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Destroys an image category and all images in that category.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category.</param>
        /// <returns>A RestDELETE job containing an ImageCategory on successful completion.</returns>
        [Obsolete("DestroyImageCategoryJobTask")]
        public RestDELETE<ImageCategory> DestroyImageCategory(long projectId, long categoryId)
        {
            // Deleting a category also deletes every image in it.
            var job = new RestDELETE<ImageCategory>(Endpoints.ImageCategories, categoryId, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        public RestDELETEJobTask<ImageCategory> DestroyImageCategoryJobTask(long projectId, long categoryId)
        {
            // This removes the category and all of its images.
            var manager = new RestDELETEJobTask<ImageCategory>(Endpoints.ImageCategories, categoryId, BaseParams(projectId));
            return Start(manager);
        }
        #endregion ImageCategories

        #region Images
        /// <summary>
        /// Gets a list of images in a category.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Images.</param>
        /// <returns>A RestGET job containing a List of Images on successful completion.</returns>
        [Obsolete("Use the JobTask method")]
        public RestGET<List<Image>> ListImages(long projectId, long categoryId)
        {
            var parameters = BaseParams(projectId);
            // Images are reached through their category, so every image call carries
            // image_category_id, even when the image ID alone is known.
            parameters.Add("image_category_id", categoryId);

            var job = new RestGET<List<Image>>(Endpoints.Images, parameters);
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<List<Image>> ListImagesJobTask(long projectId, long categoryId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);

            var manager = new RestGETJobTask<List<Image>>(Endpoints.Images, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Gets the data of the specified image.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Image.</param>
        /// <param name="imageId">Item ID.</param>
        /// <returns>A RestGET job containing an Image on successful completion.</returns>
        [Obsolete("Use the JobTask method")]
        public RestGET<Image> ShowImage(long projectId, long categoryId, long imageId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);

            var job = new RestGET<Image>(Endpoints.Images, imageId, parameters);
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<Image> ShowImageJobTask(long projectId, long categoryId, long imageId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);

            var manager = new RestGETJobTask<Image>(Endpoints.Images, imageId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Updates the description of an image.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Image.</param>
        /// <param name="imageId">Item ID.</param>
        /// <param name="description">New description for the folder.</param>
        /// <returns>A RestPUT job containing an Image on successful completion.</returns>
        [Obsolete("Use UpdateImageDescriptionJobTask")]
        public RestPUT<Image> UpdateImageDescription(long projectId, long categoryId, long imageId, string description)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);
            parameters.Add("[image]description", description);

            var job = new RestPUT<Image>(Endpoints.Images, imageId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Image> UpdateImageDescriptionJobTask(long projectId, long categoryId, long imageId, string description)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);
            parameters.Add("[image]description", description);

            var manager = new RestPUTJobTask<Image>(Endpoints.Images, imageId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Updates the privacy of an image.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Image.</param>
        /// <param name="imageId">Item ID.</param>
        /// <param name="isPrivate">New privacy status ofr the folder.</param>
        /// <returns>A RestPUT job containing an Image on successful completion.</returns>
        [Obsolete("Use UpdateImagePrivacyJobTask")]
        public RestPUT<Image> UpdateImagePrivacy(long projectId, long categoryId, long imageId, bool isPrivate)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);
            parameters.Add("[image]private", isPrivate);

            var job = new RestPUT<Image>(Endpoints.Images, imageId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Image> UpdateImagePrivacyJobTask(long projectId, long categoryId, long imageId, bool isPrivate)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);
            parameters.Add("[image]private", isPrivate);

            var manager = new RestPUTJobTask<Image>(Endpoints.Images, imageId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Moves the specified image to a new category.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Image.</param>
        /// <param name="imageId">Item ID.</param>
        /// <param name="destinationCategoryId">ID of the new category to move the Image to.</param>
        /// <returns>A RestPUT job containing an Image on successful completion.</returns>
        [Obsolete("Use MoveImageJobTask")]
        public RestPUT<Image> MoveImage(long projectId, long categoryId, long imageId, long destinationCategoryId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);
            // Two category IDs are sent. The top-level one names the current category the image is
            // looked up in, and the [image] one is where it moves to.
            parameters.Add("[image]image_category_id", destinationCategoryId);

            var job = new RestPUT<Image>(Endpoints.Images, imageId, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<Image> MoveImageJobTask(long projectId, long categoryId, long imageId, long destinationCategoryId)
        {
            var parameters = BaseParams(projectId);
            // The current category locates the image, and destinationCategoryId is written as its
            // new category.
            parameters.Add("image_category_id", categoryId);
            parameters.Add("[image]image_category_id", destinationCategoryId);

            var manager = new RestPUTJobTask<Image>(Endpoints.Images, imageId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Destroys the specified image.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Image.</param>
        /// <param name="imageId">Item ID.</param>
        /// <returns>A RestDELETE job on successful completion.</returns>
        public RestDELETEJobTask DestroyImageJobTask(long projectId, long categoryId, long imageId)
        {
            var parameters = BaseParams(projectId);
            // The category is still required to locate the image being deleted.
            parameters.Add("image_category_id", categoryId);

            var manager = new RestDELETEJobTask(Endpoints.Images, imageId, parameters);
            return Start(manager);
        }

        /// <summary>
        /// Destroys the specified image.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category containing the Image.</param>
        /// <param name="imageId">Item ID.</param>
        /// <returns>A RestDELETE job on successful completion.</returns>
        [Obsolete("Use DestroyImageJobTask")]
        public RestDELETE DestroyImage(long projectId, long categoryId, long imageId)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("image_category_id", categoryId);

            var job = new RestDELETE(Endpoints.Images, imageId, parameters);
            return Enqueue(Manager, job);
        }

        /// <summary>
        /// Creates a new image with uploaded file contents.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="categoryId">ID of the image category to upload the image to.</param>
        /// <param name="fileName">Name of the new image after upload. Obtain by calling UploadsRequest.Create.</param>
        /// <param name="description">Description of the new image.</param>
        /// <param name="uploadId">Upload ID of the uploaded image. Obtain by calling UploadsRequest.Create.</param>
        /// <param name="idempotentToken">Idempotent token to ensure the uniqueness of the file being uploaded</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A RestPOST job constaining an Image on successful completion.</returns>
        public Task<IVeldalinResponse<Image>> CreateImageAsync(long projectId, long categoryId, string fileName, string description, string uploadId, IdempotentToken idempotentToken, CancellationToken cancellationToken)
        {
            var p = BaseParams(projectId);
            p.Add("[image]image_category_id", categoryId);
            // The description falls back to an empty string, so the field is always present.
            p.Add("[image]description", description ?? string.Empty);
            // Image name and upload ID use top-level keys, while the category and description are
            // nested under [image].
            p.Add("image_name", fileName);
            p.Add("upload_uuid", uploadId);

            var content = new MultipartFormDataContent();
            content.AddParameters(p);

            // Without a token, the image is created with no duplicate protection.
            if (idempotentToken is { })
            {
                content.Headers.Add("Idempotency-Token", idempotentToken.ToString());
            }

            return PostAsync<Image>(projectId, Endpoints.Images, new Dictionary<string, string>(), content, cancellationToken);
        }
        #endregion Images

        #region Me

        /// <summary>
        /// Returns metadata about the authenticated user.
        /// </summary>
        /// <returns>A job with a toke that refers to a single user</returns>
        public RestGETJobTask<Me> ShowMeJobTask()
        {
            var manager = new RestGETJobTask<Me>(Endpoints.Me, BaseParams());

            return Start(manager);
        }

        #endregion Me

        #region Projects

        /// <summary>
        /// Returns a list of active projects the current user has access to.
        /// </summary>
        /// <returns>A job with a list of projects</returns>
        public RestGETJobTask<List<Project>> ListProjectsJobTask(long companyId, int page, string filterText = "")
        {
            // Projects are listed per company, so BaseParams is called without a project ID.
            var p = BaseParams();
            p.Add("company_id", companyId);
            p.Add("page", page);
            // The page size is fixed at 50 and sorted by display name. Callers page through by
            // incrementing page until a short or empty page comes back.
            p.Add("per_page", 50);
            p.Add("sort", "display_name");

            // A null or empty filter adds no name filter, so every project on the page is
            // returned.
            if (!string.IsNullOrEmpty(filterText))
            {
                p.Add("filters[name]", filterText);
            }

            var manager = new RestGETJobTask<List<Project>>(Endpoints.Projects, p);
            return Start(manager);
        }

        #endregion Projects

        #region ScheduleType

        public RestGET<ScheduleTypeInfo> GetScheduleType(long projectId)
        {
            var job = new RestGET<ScheduleTypeInfo>(Endpoints.ScheduleType, BaseParams(projectId));
            return Enqueue(Manager, job);
        }

        [Obsolete("Use UpdateScheduleTypeJobTask")]
        public RestPUT<ScheduleTypeInfo> UpdateScheduleType(long projectId, Constants.ScheduleType type)
        {
            // Passing null omits the p6_id field entirely.
            return UpdateScheduleType(projectId, type, null);
        }

        public RestPUTJobTask<ScheduleTypeInfo> UpdateScheduleTypeJobTask(long projectId, Constants.ScheduleType type)
        {
            // This overload sends no p6_id.
            return UpdateScheduleTypeJobTask(projectId, type, null);
        }

        [Obsolete("Use UpdateScheduleTypeJobTask")]
        public RestPUT<ScheduleTypeInfo> UpdateScheduleType(long projectId, Constants.ScheduleType type, string p6Id)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[schedule_type]key", type.Key);
            // p6_id is sent only when it is non-empty, so an empty string and null behave the
            // same.
            if (!String.IsNullOrEmpty(p6Id))
            {
                parameters.Add("[schedule_type]p6_id", p6Id);
            }

            var job = new RestPUT<ScheduleTypeInfo>(Endpoints.ScheduleType, parameters);
            return Enqueue(Manager, job);
        }

        public RestPUTJobTask<ScheduleTypeInfo> UpdateScheduleTypeJobTask(long projectId, Constants.ScheduleType type, string p6Id)
        {
            var parameters = BaseParams(projectId);
            parameters.Add("[schedule_type]key", type.Key);
            // An empty or null p6Id leaves the field out, and the service receives only the key.
            if (!String.IsNullOrEmpty(p6Id))
            {
                parameters.Add("[schedule_type]p6_id", p6Id);
            }

            var manager = new RestPUTJobTask<ScheduleTypeInfo>(Endpoints.ScheduleType, parameters);
            return Start(manager);
        }

        #endregion ScheduleType

        #region ScheduleIntegration

        [Obsolete("Use DownloadScheduleFileJobTask")]
        public DownloadingJob DownloadScheduleFile(long projectId, string filePath)
        {
            // Schedule downloads go through the file-transfer manager, which keeps long transfers
            // apart from ordinary API jobs.
            var job = new RestDownload(Endpoints.DownloadScheduleFile, BaseParams(projectId), filePath);
            return Enqueue(FileTransfersManager, job);
        }

        public RestDownloadJobTask DownloadScheduleFileJobTask(long projectId, string filePath)
        {
            var manager = new RestDownloadJobTask(Endpoints.DownloadScheduleFile, BaseParams(projectId), filePath);
            return Start(manager);
        }

        public RestUploadSchedule<File> UploadSchedule(long projectId, string filePath)
        {
            var parameters = BaseParams(projectId);

            // The file is posted as the form field [schedule_integration]file, and the job runs on
            // the file-transfer manager.
            var job = new RestUploadSchedule<File>(Endpoints.ScheduleIntegration, parameters, "[schedule_integration]file", filePath);
            return Enqueue(FileTransfersManager, job);
        }

        #endregion ScheduleIntegration

        #region PermissionsSettings

        /// <summary>
        /// Returns the permissions settings for a project.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <returns>A RestGET job containing the permissions settings on successful completion.</returns>
        [Obsolete("Use ShowPermissionsSettingsJobTask")]
        public RestGET<PermissionsSettings> ShowPermissionsSettings(long projectId)
        {
            var parameters = BaseParams(projectId);
            // The permission settings are scoped to the project only.
            var job = new RestGET<PermissionsSettings>(Endpoints.PermissionsSettings, parameters);
            return Enqueue(Manager, job);
        }

        public RestGETJobTask<PermissionsSettings> ShowPermissionsSettingsJobTask(long projectId)
        {
            var manager = new RestGETJobTask<PermissionsSettings>(Endpoints.PermissionsSettings, BaseParams(projectId));
            return Start(manager);
        }

        #endregion PermissionsSettings

        #region Uploads

        /// <summary>
        /// Creates a new segmented upload which returns a set of URLs to which the segments can be uploaded.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="filename">Description of the file being uploaded. Should be identical to the final file name.</param>
        /// <param name="segmentDigests">Array of SegmentDigest containing segment data to calculate the number of segments who are being uploaded and the respective url.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A job containing segmented upload set of URLs upon successful completion.</returns>
        public Task<IVeldalinResponse<SegmentedUpload>> CreateSegmentedUploadAsync(long projectId, string filename, SegmentDigest[] segmentDigests, CancellationToken cancellationToken)
        {
            // Digests are sent sorted by Index, so the URLs the service returns line up with the
            // segment order, whatever order the caller built the array in.
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { segment_digests = segmentDigests.OrderBy(d => d.Index) }), System.Text.Encoding.Default, ContentTypes.ApplicationJson);
            // The file name travels as the response_filename query value, not in the JSON body.
            // The body carries only the segment digests.
            return PostAsync<SegmentedUpload>(projectId, Endpoints.ProjectsRelativePath(projectId, Endpoints.Uploads), new Dictionary<string, string> { { "response_filename", filename } }, content, cancellationToken);
        }

        /// <summary>
        /// Upload a segment to Veldalin that was returned from SegmentedUpload.CreateAsync.
        /// </summary>
        /// <param name="segment">Segment containing the URL and headers needed to upload the segmentDigest.</param>
        /// <param name="segmentDigest">SegmentDigest containing the position and size of data in the segment</param>
        /// <param name="filePath">Path to the file being uploaded.</param>
        /// <param name="progress">IPprogress implementation to track the progress of the upload. PRogress values are the number of bytes uploaded.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A job.</returns>
        /// <remarks>This method does not require <see cref="ApiClientBase.BaseUrl">BaseUrl</see> or <see cref="ApiClientBase.UserAgent">UserAgent</see> on <see cref="ApiClientBase">ApiClientBase</see> because the URL in the segment is fully qualified and contains all of the necessary HTTP headers.</remarks>
        public async Task<IVeldalinResponse<SegmentETag>> UploadSegmentAsync(Segment segment, SegmentDigest segmentDigest, string filePath, IProgress<long> progress, CancellationToken cancellationToken)
        {
            // Uploads one segment straight to the URL the service returned for it. That URL is
            // fully qualified, so no base URL or project parameters are added, and the shared
            // upload client is used instead of the API client.
            using (var request = new HttpRequestMessage(HttpMethod.Put, segment.Url))
            {
                // FileShare.ReadWrite lets the segment be read while another process still has the
                // file open for writing. Each segment opens its own stream, so several segments of
                // one file can upload at once without sharing a stream position.
                using (var fileStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Position is the segment's byte offset in the file. For example, with 5 MiB
                    // segments, the segment at index 2 starts at 10485760 and covers the next Size
                    // bytes.
                    fileStream.Position = segmentDigest.Position;

                    // The buffer holds exactly one segment. Size is cast to int for the read, so a
                    // single segment must fit in an int-sized array.
                    var byteArray = new byte[segmentDigest.Size];
                    var totalRead = 0;
                    while (totalRead < (int)segmentDigest.Size)
                    {
                        var read = await fileStream.ReadAsync(byteArray, totalRead, (int)segmentDigest.Size - totalRead, cancellationToken).ConfigureAwait(false);
                        if (read == 0)
                        {
                            break;
                        }

                        totalRead += read;
                    }

                    // The content reports progress to the caller as a running count of bytes sent
                    // for this segment only, not for the whole file.
                    using (var byteArrayContent = new ByteArrayContentWithProgress(byteArray, progress))
                    {
                        request.Content = byteArrayContent;

                        // The service supplies the headers that must go with the signed segment
                        // URL. HttpClient keeps request headers and content headers in separate
                        // collections, and content headers such as Content-Type or Content-MD5 are
                        // rejected on the request, so each header is routed to the collection that
                        // accepts it.
                        foreach (var header in segment.Headers)
                        {
                            // Authorization is a request header, not a content header, so it
                            // cannot go on the content. TryAddWithoutValidation passes the value
                            // through as given, without the parsing that Add would apply.
                            if (header.Key.Equals("authorization", StringComparison.InvariantCultureIgnoreCase))
                            {
                                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                            else
                            {
                                byteArrayContent.Headers.Add(header.Key, header.Value);
                            }
                        }

                        // ResponseHeadersRead returns as soon as the headers arrive. Only the
                        // status and the ETag header are needed on success, so the body is never
                        // buffered then.
                        using (var response = await _filesUploadClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                // On failure the body is read only to carry the service's error
                                // text back in the response. The returned value is default, so
                                // callers must check the status before using it.
                                var responseOutput = await HttpResponseMessageHelpers.SafeReadContentAsStringAsync(response).ConfigureAwait(false);
                                return new VeldalinResponse<SegmentETag>(response.StatusCode, default, responseOutput);
                            }

                            // The ETag of each segment is what completion needs later. Single
                            // requires the header to be present with exactly one value.
                            response.Headers.TryGetValues("ETag", out var eTags);
                            // The segment index goes with the ETag so that completion can put the
                            // ETags back in file order, whatever order the uploads finished in.
                            return new VeldalinResponse<SegmentETag>(response.StatusCode, new SegmentETag(segmentDigest.Index, eTags.Single()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After all SegmentedUpload.UploadSegmentAsync tasks have successfully completed call UploadsRequest.Complete to signal that the file is ready to be converted to our official file version.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="segmentETags">Array of SegmentETag which contains the index of a segment and its ETag value.</param>
        /// <param name="uploadId">The Upload ID that was returned from SegmentedUpload.CreateAsync.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A job.</returns>
        public Task<IVeldalinResponse<SegmentedUploadStatus>> CompleteSegmentedUploadAsync(long projectId, SegmentETag[] segmentETags, string uploadId, CancellationToken cancellationToken)
        {
            // Segments may finish in any order, so the ETags are sorted by Index before being
            // sent. The position of each md5 in the list then matches the position of its segment
            // in the file. The upload_uuid must be the one returned when the segmented upload was
            // created.
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { upload_uuid = uploadId, segment_md5s = segmentETags.OrderBy(se => se.Index).Select(se => new { md5 = se.ETag }) }), System.Text.Encoding.Default, ContentTypes.ApplicationJson);
            // Completion is a PUT to uploads/{uploadId} under the project path, not to the uploads
            // collection that creation posts to.
            return PutAsync<SegmentedUploadStatus>(projectId, $"{Endpoints.ProjectsRelativePath(projectId, "uploads")}/{uploadId}", new Dictionary<string, string>(), content, cancellationToken);
        }

        /// <summary>
        /// Create a file upload.
        /// </summary>
        /// <param name="projectId">Project ID.</param>
        /// <param name="fileName">Name of the new file upload. 255 Characters in length or less.</param>
        /// <param name="size">File size of the new file upload.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A job.</returns>
        public Task<IVeldalinResponse<FileUpload>> CreateUploadAsync(long projectId, string fileName, long size, CancellationToken cancellationToken)
        {
            // A single-part upload needs only a name and a size. The body is an empty string, so
            // every value travels in the query.
            return PostAsync<FileUpload>(projectId, Endpoints.ProjectsRelativePath(projectId, Endpoints.Uploads), new Dictionary<string, string> { { "response_filename", fileName }, { "size", size.ToString(System.Globalization.CultureInfo.InvariantCulture) } }, new StringContent(string.Empty), cancellationToken);
        }

        /// <summary>
        /// Upload a file to Veldalin that was returned from UploadsRequest.Create.
        /// </summary>
        /// <param name="fileUpload">FileUploa containing the URL and fields needed to upload the file.</param>
        /// <param name="filePath">Path to the file being uploaded.</param>
        /// <param name="progress">IPprogress implementation to track the progress of the upload. PRogress values are the number of bytes uploaded.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request</param>
        /// <returns>A job.</returns>
        public async Task<IVeldalinResponse<string>> UploadAsync(FileUpload fileUpload, string filePath, IProgress<long> progress, CancellationToken cancellationToken)
        {
            // Posts the file as multipart form data to the URL from CreateUploadAsync, with the
            // signed fields the service returned.
            using (var multipartFormData = new MultipartFormDataContent())
            {
                using (var fileStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The service fields are added before the file part. Form-based upload
                    // endpoints generally expect the file to be the last field.
                    multipartFormData.AddParameters(fileUpload.Fields).AddFile("file", progress, fileStream);
                    // The shared upload client is used because the URL is fully qualified and the
                    // fields already carry the authorization.
                    using (var response = await ApiClientBase._filesUploadClient.PostAsync(fileUpload.Url, multipartFormData, cancellationToken).ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // On success the only useful result is the upload ID. It is later
                            // passed to CreateFileAsync, CreateFileVersionAsync or
                            // CreateImageAsync as uploadId.
                            return new VeldalinResponse<string>(response.StatusCode, fileUpload.UploadId);
                        }

                        var responseOutput = await HttpResponseMessageHelpers.SafeReadContentAsStringAsync(response).ConfigureAwait(false);
                        // On failure the upload ID is still returned, together with the status and
                        // the body text, so callers must check the status and not only the value.
                        return new VeldalinResponse<string>(response.StatusCode, fileUpload.UploadId, responseOutput);
                    }
                }
            }
        }

        #endregion Uploads

        #region Other

        /// <summary>
        /// Downloads the file at the specified top-level URI to the specified local file path.
        /// </summary>
        public DownloadingJob Download(Uri uri, string filePath)
        {
            // The URI is used as given, with no base parameters, and the job runs on the
            // file-transfer manager.
            var job = new RestDownload(uri, filePath);
            return Enqueue(FileTransfersManager, job);
        }

        #endregion Other
    }
}
