/*
 * Drives cloud document work for the active AutoCAD drawing: opening, appending, saving to a cloud
 * project, exporting to one, and a local Save As. Save and export share one pipeline. It writes
 * the drawing to a temporary file in the chosen format and uploads it. It then adds a version to
 * an existing cloud file or creates a new one, fetches the resulting cloud document and records it
 * in CloudDocumentCache and the recent-project store. Progress, document-list and update-flag
 * changes are broadcast as messages through PluginHost.Messenger. Failures are logged and sent as
 * analytics events rather than rethrown, and a failed save or export reopens its dialog with the
 * error type.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using CommunityToolkit.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Models;
using Veldalin.Plugins.AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;
using File = System.IO.File;

namespace Veldalin.Plugins;

internal sealed partial class DocumentController : ObservableObject
{
    /// <summary>
    /// Every upload is sent as generic binary, whatever the extension (DWG, PDF, NWC and so on).
    /// </summary>
    private const string MIME_TYPE = "application/octet-stream";

    /// <summary>
    /// The toolkit generates the public UpdatesAvailable property from this field; setting it to a
    /// different value calls OnUpdatesAvailableChanged.
    /// </summary>
    [ObservableProperty]
    private bool _updatesAvailable;

    public async Task AppendFiles(IEnumerable<CloudDocument> documents)
    {
        try
        {
            UIManager.CloseDialog();
            // First throws on an empty sequence; the catch then reports the failure with null
            // company and project ids.
            PluginHost.RecentProject.SetRecentProject(documents.First());
            // Select is deferred, so the cache update runs only when the sequence is enumerated,
            // once per element per enumeration; after this line, FirstOrDefault in the catch
            // enumerates it again for the first element.
            documents = documents.Select(document => CloudDocumentCache.AddOrUpdate(document.FileUrl, document));
            await NativeAppend(documents);
        }
        catch (Exception ex)
        {
            long? companyId = documents.FirstOrDefault()?.CompanyId;
            long? projectId = documents.FirstOrDefault()?.ProjectId;
            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.append_document.failed").FireAndForget();
            PluginHost.Log.Error(ex);
        }
    }

    public async Task ExportFile(long companyId, long projectId, long parentId, FileParentType parentType, string filename, SaveSettings? settings = null)
    {
        UIManager.CloseDialog();

        // Called before the try, so a filename that resolves outside the temp folder throws
        // ArgumentException straight to the caller. That path sends no progress messages or
        // analytics and opens no error dialog.
        string tempPath = GetTempFilePath(filename);
        // The filename may contain subfolders, for example "a\b.dwg", so the containing directory
        // is created first.
        Directory.CreateDirectory(Path.GetDirectoryName(tempPath));

        // Starts as Error so that an exception before NativeSave returns is shown as Error in the
        // dialog.
        SaveResult result = SaveResult.Error;

        try
        {
            PluginHost.Messenger.Send(new ProgressStartedMessage { Message = Resources.Strings.Exporting });

            // A non-Success result is kept through the catch and becomes the dialog's ErrorType.
            // For example, an unsupported extension gives NotImplemented.
            result = await NativeSave(tempPath, settings);

            if (result != SaveResult.Success)
            {
                throw new ExportDocumentFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage { Message = Resources.Strings.Exporting, Progress = 25 });

            // A null or empty upload id counts as an upload failure.
            string? uploadId = await PluginHost.Api.UploadProjectFile(companyId, projectId, tempPath, filename, MIME_TYPE);

            if (string.IsNullOrEmpty(uploadId))
            {
                result = SaveResult.UploadFailed;
                throw new UploadFileFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage { Message = Resources.Strings.Exporting, Progress = 75 });

            // A File parent is itself the file to version; for a Folder parent an existing file
            // with the same name is looked up. Example: exporting "plan.pdf" into folder 42 that
            // already holds plan.pdf as file 7 adds a version to file 7; otherwise a new file is
            // created in folder 42.
            long? fileId = parentType == FileParentType.File
                ? parentId
                : await PluginHost.Api.FindFileInFolder(companyId, projectId, parentId, filename);

            if (fileId is not null)
            {
                FileVersion? version = await PluginHost.Api.CreateFileVersion(companyId, projectId, fileId.Value, uploadId);

                if (version == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileRevisionFailedException();
                }

                fileId = version.FileId;
            }
            else
            {
                Veldalin.Api.Models.File? file = await PluginHost.Api.CreateFile(companyId, projectId, parentId, filename, uploadId);

                if (file == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileFailedException();
                }

                fileId = file.Id;
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage { Message = Resources.Strings.Exporting, Progress = 100 });

            // fileId is non-null here because both branches either assign it or throw.
            CloudDocument document = await PluginHost.Api.GetCloudDocument(companyId, projectId, fileId.Value);

            PluginHost.RecentProject.SetRecentProject(document);
            CloudDocumentCache.AddOrUpdate(document.FileUrl!, document);
            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.export_document", document.ToDictionary()).FireAndForget();
            // SaveFileUrl logs its own errors, so a failure to tag the drawing leaves the result
            // at Success.
            await SaveFileUrl(document);
        }
        catch (Exception ex)
        {
            // A permission error overrides any earlier result. A result still at Success means a
            // later API step threw, so it becomes Error. Other results, such as UploadFailed or
            // NativeSave's own code, are kept.
            if (ex is VeldalinForbiddenException)
            {
                result = SaveResult.InsufficientPermissions;
            }
            else if (result == SaveResult.Success)
            {
                result = SaveResult.Error;
            }

            var properties = new Dictionary<string, object>
            {
                { "filename", filename },
                { "parentId", parentId },
                { "parentType", Enum.GetName(typeof(FileParentType), parentType)! },
                { "tempPath", tempPath }
            };
            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.export_document.failed", properties).FireAndForget();
            PluginHost.Log.Error(ex);
        }
        finally
        {
            // Runs on both paths, so progress stops and the temporary file is removed before any
            // error dialog opens.
            PluginHost.Messenger.Send<ProgressStoppedMessage>();
            TryDeleteFile(tempPath);
        }

        if (result != SaveResult.Success)
        {
            // FolderId is set only for Folder parents; when the parent was a file the reopened
            // page gets a null FolderId.
            UIManager.ShowDialog(new ExportPage
            {
                CompanyId = companyId,
                ErrorType = Enum.GetName(typeof(SaveResult), result),
                Filename = filename,
                FolderId = parentType == FileParentType.Folder ? parentId : null,
                ProjectId = projectId
            });
        }
    }

    /// <summary>
    /// Runs synchronously and returns a completed task; errors are logged and reported instead of
    /// surfacing through the task.
    /// </summary>
    public Task OpenFile(CloudDocument document)
    {
        try
        {
            UIManager.CloseDialog();
            PluginHost.RecentProject.SetRecentProject(document);
            // Continues with the instance the cache returns rather than the argument.
            document = CloudDocumentCache.AddOrUpdate(document.FileUrl!, document);
            NativeOpen(document);
        }
        catch (Exception ex)
        {
            PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.open_document.failed", document.ToDictionary()).FireAndForget();
            PluginHost.Log.Error(ex);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Same upload pipeline as ExportFile, with three differences. It raises
    /// SaveDocumentFailedException and reports save events. After a successful upload it opens the
    /// cloud document instead of tagging the active drawing.
    /// </summary>
    public async Task SaveFile(long companyId, long projectId, long parentId, FileParentType parentType, string filename, SaveSettings? settings = null)
    {
        UIManager.CloseDialog();

        string tempPath = GetTempFilePath(filename);
        Directory.CreateDirectory(Path.GetDirectoryName(tempPath));

        SaveResult result = SaveResult.Error;

        try
        {
            PluginHost.Messenger.Send(new ProgressStartedMessage { Message = Resources.Strings.Saving });

            result = await NativeSave(tempPath, settings);

            if (result != SaveResult.Success)
            {
                throw new SaveDocumentFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage { Message = Resources.Strings.Saving, Progress = 25 });

            string? uploadId = await PluginHost.Api.UploadProjectFile(companyId, projectId, tempPath, filename, MIME_TYPE);

            if (string.IsNullOrEmpty(uploadId))
            {
                result = SaveResult.UploadFailed;
                throw new UploadFileFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage { Message = Resources.Strings.Saving, Progress = 75 });

            long? fileId = parentType == FileParentType.File
                ? parentId
                : await PluginHost.Api.FindFileInFolder(companyId, projectId, parentId, filename);

            if (fileId is not null)
            {
                FileVersion? version = await PluginHost.Api.CreateFileVersion(companyId, projectId, fileId.Value, uploadId);

                if (version == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileRevisionFailedException();
                }

                fileId = version.FileId;
            }
            else
            {
                Veldalin.Api.Models.File? file = await PluginHost.Api.CreateFile(companyId, projectId, parentId, filename, uploadId);

                if (file == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileFailedException();
                }

                fileId = file.Id;
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage { Message = Resources.Strings.Saving, Progress = 100 });

            CloudDocument document = await PluginHost.Api.GetCloudDocument(companyId, projectId, fileId.Value);

            PluginHost.RecentProject.SetRecentProject(document);
            CloudDocumentCache.AddOrUpdate(document.FileUrl!, document);
            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.save_document", document.ToDictionary()).FireAndForget();

            if (result == SaveResult.Success)
            {
                await NativeOpen(document);
            }
        }
        catch (Exception ex)
        {
            if (ex is VeldalinForbiddenException)
            {
                result = SaveResult.InsufficientPermissions;
            }
            else if (result == SaveResult.Success)
            {
                result = SaveResult.Error;
            }

            var properties = new Dictionary<string, object>
            {
                { "filename", filename },
                { "parentId", parentId },
                { "parentType", Enum.GetName(typeof(FileParentType), parentType)! },
                { "tempPath", tempPath }
            };
            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.save_document.failed", properties).FireAndForget();
            PluginHost.Log.Error(ex);
        }
        finally
        {
            PluginHost.Messenger.Send<ProgressStoppedMessage>();
            TryDeleteFile(tempPath);
        }

        if (result != SaveResult.Success)
        {
            UIManager.ShowDialog(new SavePage
            {
                CompanyId = companyId,
                ErrorType = Enum.GetName(typeof(SaveResult), result),
                Filename = filename,
                FolderId = parentType == FileParentType.Folder ? parentId : null,
                ProjectId = projectId
            });
        }
    }

    /// <summary>
    /// Reports the native-save analytic for the active drawing, then hands off to AutoCAD's Save
    /// As; errors are only logged.
    /// </summary>
    public async Task SaveLocal()
    {
        try
        {
            UIManager.CloseDialog();

            BimDocument document = await GetBimDocument();
            PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.native_save", document.ToDictionary()).FireAndForget();

            await NativeSaveLocal();
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    /// <summary>
    /// Reports an open event only when the active drawing's URL has an entry in CloudDocumentCache;
    /// otherwise nothing is sent.
    /// </summary>
    private async Task ReportDocumentOpened()
    {
        try
        {
            if (CloudDocumentCache.TryGetValue(await GetVeldalinFileUrl(), out CloudDocument? document))
            {
                PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.open_document", document.ToDictionary()).FireAndForget();
            }
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    /// <summary>
    /// A cache hit returns without a network call; otherwise the cloud document is fetched by the
    /// ids parsed from the URL.
    /// </summary>
    private static async Task<CloudDocument?> FetchIfNotCached(VeldalinFileUrl fileUrl)
    {
        if (CloudDocumentCache.TryGetValue(fileUrl, out CloudDocument? document))
            return document;
        return await PluginHost.Api.GetCloudDocument(fileUrl!.CompanyId, fileUrl.ProjectId, fileUrl.FileId);
    }

    /// <summary>
    /// Resolves filename under the system temp folder and rejects any name that resolves to that
    /// folder or outside it. Example: with temp C:\Temp\, "plan.dwg" gives C:\Temp\plan.dwg, while
    /// "..\plan.dwg" resolves to C:\plan.dwg and throws ArgumentException.
    /// </summary>
    private static string GetTempFilePath(string filename)
    {
        // Normalizing to exactly one trailing separator makes the prefix check match whole folder
        // names, so C:\Temp2\x does not count as inside C:\Temp.
        string basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Path.GetTempPath())) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(Path.Combine(basePath, filename));

        // The length test rejects names such as "" or "." that resolve to the temp folder itself;
        // the prefix test ignores case, as Windows paths do.
        if (fullPath.Length <= basePath.Length || !fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException("Invalid file name", nameof(filename));
        }

        return fullPath;
    }

    /// <summary>
    /// Swallows every error, so cleanup in a finally block cannot replace the method's outcome or
    /// skip the error dialog.
    /// </summary>
    private static void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch
        {
        }
    }

    private static void RaiseDocumentsChanged() =>
        PluginHost.Messenger.Send<DocumentsChangedMessage>();

    /// <summary>
    /// Each document the DocumentManager reports as created from now on goes through
    /// HandleDocumentCreated.
    /// </summary>
    public DocumentController()
    {
        Application.DocumentManager.DocumentCreated += HandleDocumentCreated;
    }

    /// <summary>
    /// Reads the URL from the active drawing only, synchronously, and wraps it in a completed task.
    /// </summary>
    public Task<VeldalinFileUrl?> GetVeldalinFileUrl() =>
        Task.FromResult(Application.DocumentManager.MdiActiveDocument.GetVeldalinFileUrl());

    public Task<AutoCADSettings> GetSettings() => Task.FromResult(new AutoCADSettings());

    public Task<IEnumerable<BimDocument>> ListFiles() => Task.FromResult(Array.Empty<BimDocument>().AsEnumerable());

    public Task RefreshFiles(IEnumerable<CloudDocument> documents) => Task.CompletedTask;

    private Task<BimDocument> GetBimDocument() => Task.FromResult(Application.DocumentManager.MdiActiveDocument.ToBimDocument());

    /// <summary>
    /// async void, so the whole body is guarded: an escaping exception would not reach any awaiting
    /// caller.
    /// </summary>
    private async void HandleDocumentCreated(object? sender, DocumentCollectionEventArgs e)
    {
        try
        {
            VeldalinFileUrl? fileUrl = e.Document?.GetVeldalinFileUrl();

            // The return still runs the finally block, so drawings without a cloud URL also raise
            // DocumentsChangedMessage.
            if (fileUrl is null)
                return;

            CloudDocument? document = await FetchIfNotCached(fileUrl);

            if (document is not null)
            {
                CloudDocumentCache.AddOrUpdate(fileUrl, document);
                PluginHost.RecentProject.SetRecentProject(document);
            }
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
        finally
        {
            RaiseDocumentsChanged();
        }
    }

    private Task NativeAppend(IEnumerable<CloudDocument> documents) => Task.CompletedTask;

    private Task NativeOpen(CloudDocument document) => Task.CompletedTask;

    /// <summary>
    /// Dispatches on the upper-cased extension, so ".dwg" and ".DWG" both save as DWG. Unknown
    /// extensions give NotImplemented, and an exception thrown by the export leaves the result at
    /// Error.
    /// </summary>
    private Task<SaveResult> NativeSave(string savePath, SaveSettings? settings = null)
    {
        SaveResult result = SaveResult.Error;

        try
        {
            result = Path.GetExtension(savePath).ToUpperInvariant() switch
            {
                ".DWF" => Application.DocumentManager.MdiActiveDocument.ExportDWF(savePath),
                ".DWFX" => Application.DocumentManager.MdiActiveDocument.ExportDWFx(savePath),
                ".DWG" => Application.DocumentManager.MdiActiveDocument.SaveDWG(savePath),
                ".NWC" => Application.DocumentManager.MdiActiveDocument.ExportNWC(savePath),
                ".PDF" => Application.DocumentManager.MdiActiveDocument.ExportPDF(savePath),
                _ => SaveResult.NotImplemented
            };
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }

        return Task.FromResult(result);
    }

    private Task NativeSaveLocal()
    {
        // The trailing newline submits the command as Enter would, and PostCommand queues it for
        // AutoCAD rather than running it before returning.
        Application.DocumentManager.MdiActiveDocument.PostCommand("_SAVEAS\n");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Attaches the cloud file URL to the active drawing; errors are logged and swallowed.
    /// </summary>
    private Task SaveFileUrl(CloudDocument document)
    {
        try
        {
            Application.DocumentManager.MdiActiveDocument.SetVeldalinFileUrl(document.FileUrl!);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Called by the generated UpdatesAvailable setter only when the value changes; the message
    /// carries no payload.
    /// </summary>
    partial void OnUpdatesAvailableChanged(bool value) =>
        PluginHost.Messenger.Send<ModelUpdatesAvailableChangedMessage>();
}
