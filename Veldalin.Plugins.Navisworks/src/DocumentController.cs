/*
 * Connects cloud project documents to the Navisworks main document: it opens, appends and
 * refreshes them, and it saves or exports the current scene. Saving and exporting write the scene
 * to a temp file, upload it, and attach the upload as a new version of a matching file or as a new
 * file. Cloud documents are cached by file URL so that later model-change events can be matched
 * back to their company and project for analytics. SetDocument must be called to subscribe to
 * model-collection and file-resolving events. Those handlers share _cancelFileResolving,
 * _previousFileName and _previousModels to tell a fresh open from an append and to cancel
 * resolution after a failed login.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.OdViewDll;
using CommunityToolkit.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Models;
using Veldalin.Plugins.Navisworks;
using Veldalin.Plugins.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Model = Autodesk.Navisworks.Api.Model;
using File = System.IO.File;

namespace Veldalin.Plugins;

internal sealed partial class DocumentController : ObservableObject
{
    /// <summary>
    /// Sent with every upload, whatever the file extension is.
    /// </summary>
    const string MIME_TYPE = "application/octet-stream";
    /// <summary>
    /// Only SetDocument replaces this, and it detaches the old subscriptions before attaching new
    /// ones.
    /// </summary>
    Document? _document;

    /// <summary>
    /// The generated UpdatesAvailable property calls OnUpdatesAvailableChanged when its value
    /// changes.
    /// </summary>
    [ObservableProperty]
    bool _updatesAvailable;
    /// <summary>
    /// HandleFileResolving sets this after a failed login; the next interactive resolve of a cloud
    /// URL uses it and then resets it.
    /// </summary>
    bool _cancelFileResolving;
    /// <summary>
    /// The file name and model list as they were after the last model-collection change, so the
    /// next change can be classed as a new open or an append.
    /// </summary>
    string _previousFileName = string.Empty;
    List<Model> _previousModels = [];

    /// <summary>
    /// documents.First() throws on an empty sequence; the catch block then reports the failure with
    /// null ids.
    /// </summary>
    public async Task AppendFiles(IEnumerable<CloudDocument> documents)
    {
        try
        {
            UIManager.CloseDialog();

            PluginHost.RecentProject.SetRecentProject(documents.First());

            // Select is lazy, so the cache is updated only when NativeAppend enumerates the
            // sequence, and each item becomes the instance returned by the cache.
            documents = documents.Select(document =>
            {
                return CloudDocumentCache.AddOrUpdate(document.FileUrl, document);
            });

            await NativeAppend(documents);
        }
        catch (Exception e)
        {
            var companyId = documents.FirstOrDefault()?.CompanyId;
            var projectId = documents.FirstOrDefault()?.ProjectId;

            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.append_document.failed").FireAndForget();
            PluginHost.Log.Error(e);
        }
    }

    /// <summary>
    /// Unlike SaveFile, this does not reopen the uploaded document, so the scene stays bound to its
    /// current source.
    /// </summary>
    public async Task ExportFile(long companyId, long projectId, long parentId, FileParentType parentType, string filename, SaveSettings settings = null)
    {
        UIManager.CloseDialog();

        // This throws for a file name that escapes the temp folder; because it runs before the try
        // block, that exception goes to the caller with no dialog or analytics.
        var tempPath = GetTempFilePath(filename);
        Directory.CreateDirectory(Path.GetDirectoryName(tempPath));

        // Starts as Error so that a failure before NativeSave returns still produces an error
        // dialog.
        var result = SaveResult.Error;

        try
        {
            PluginHost.Messenger.Send(new ProgressStartedMessage
            {
                Message = Strings.Exporting
            });

            // The extension of filename selects the format; an unsupported one returns
            // NotImplemented, which becomes the dialog's error type.
            result = await NativeSave(tempPath, settings);
            if (result is not SaveResult.Success)
            {
                throw new ExportDocumentFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage
            {
                Message = Strings.Exporting,
                Progress = 25
            });

            var uploadId = await PluginHost.Api.UploadProjectFile(companyId, projectId, tempPath, filename, MIME_TYPE);
            // result is set before the throw so the dialog shows UploadFailed rather than the
            // generic Error.
            if (string.IsNullOrEmpty(uploadId))
            {
                result = SaveResult.UploadFailed;
                throw new UploadFileFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage
            {
                Message = Strings.Exporting,
                Progress = 75
            });

            // For a project parent, parentId is used directly as the id of the file to version.
            // For a folder parent, the folder is searched for a file with the same name, and null
            // means a new file is created.
            long? fileId = parentType switch
            {
                FileParentType.Project => parentId,
                _ => await PluginHost.Api.FindFileInFolder(companyId, projectId, parentId, filename),
            };

            if (fileId.HasValue)
            {
                var fileRevision = await PluginHost.Api.CreateFileVersion(companyId, projectId, fileId.Value, uploadId);
                if (fileRevision == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileRevisionFailedException();
                }

                fileId = fileRevision.FileId;
            }
            else
            {
                var file = await PluginHost.Api.CreateFile(companyId, projectId, parentId, filename, uploadId);
                if (file == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileFailedException();
                }

                fileId = file.Id;
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage
            {
                Message = Strings.Exporting,
                Progress = 100
            });

            // The new document is cached and recorded as the recent project so that later opens
            // and model events can find it.
            var document = await PluginHost.Api.GetCloudDocument(companyId, projectId, fileId.Value);

            PluginHost.RecentProject.SetRecentProject(document);
            CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.export_document", document.ToDictionary()).FireAndForget();
            await SaveFileUrl(document);
        }
        catch (Exception e)
        {
            // A forbidden error overrides any earlier result. If result is still Success, the
            // failure came after the native save, so it is downgraded to Error.
            if (e is VeldalinForbiddenException)
            {
                result = SaveResult.InsufficientPermissions;
            }
            else if (result == SaveResult.Success)
            {
                result = SaveResult.Error;
            }

            var properties = new Dictionary<string, object>()
            {
                { nameof(filename), filename },
                { nameof(parentId), parentId },
                { nameof(parentType), Enum.GetName(typeof(FileParentType), parentType) },
                { nameof(tempPath), tempPath },
            };

            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.export_document.failed", properties).FireAndForget();
            PluginHost.Log.Error(e);
        }
        finally
        {
            // This runs on success and failure alike, so the progress indicator always stops and
            // the temp file is always removed.
            PluginHost.Messenger.Send(new ProgressStoppedMessage());

            TryDeleteFile(tempPath);
        }

        // Render Export Page
        if (result is not SaveResult.Success)
        {
            // The dialog is shown after the finally block, once progress has already stopped.
            UIManager.ShowDialog(new ExportPage
            {
                CompanyId = companyId,
                ErrorType = Enum.GetName(typeof(SaveResult), result),
                Filename = filename,
                FolderId = parentType is FileParentType.Folder ? parentId : null,
                ProjectId = projectId,
            });
        }
    }

    /// <summary>
    /// Runs synchronously and returns a completed task. The catch block uses the parameter, which
    /// by then may already be the cached instance.
    /// </summary>
    public Task OpenFile(CloudDocument document)
    {
        try
        {
            UIManager.CloseDialog();

            PluginHost.RecentProject.SetRecentProject(document);

            document = CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

            NativeOpen(document);
        }
        catch (Exception e)
        {
            PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId,
                "ux.windows.bim_plugins.open_document.failed", document.ToDictionary()).FireAndForget();
            PluginHost.Log.Error(e);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Follows the same pipeline as ExportFile, but with Saving messages. On success it reopens the
    /// uploaded document so the scene is loaded from its cloud URL.
    /// </summary>
    public async Task SaveFile(long companyId, long projectId, long parentId, FileParentType parentType, string filename, SaveSettings settings = null)
    {
        UIManager.CloseDialog();

        var tempPath = GetTempFilePath(filename);
        Directory.CreateDirectory(Path.GetDirectoryName(tempPath));

        var result = SaveResult.Error;

        try
        {
            PluginHost.Messenger.Send(new ProgressStartedMessage
            {
                Message = Strings.Saving
            });

            result = await NativeSave(tempPath, settings);
            if (result is not SaveResult.Success)
            {
                throw new SaveDocumentFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage
            {
                Message = Strings.Saving,
                Progress = 25
            });

            var uploadId = await PluginHost.Api.UploadProjectFile(companyId, projectId, tempPath, filename, MIME_TYPE);
            if (string.IsNullOrEmpty(uploadId))
            {
                result = SaveResult.UploadFailed;
                throw new UploadFileFailedException();
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage
            {
                Message = Strings.Saving,
                Progress = 75
            });

            long? fileId = parentType switch
            {
                FileParentType.Project => parentId,
                _ => await PluginHost.Api.FindFileInFolder(companyId, projectId, parentId, filename),
            };

            if (fileId.HasValue)
            {
                var fileRevision = await PluginHost.Api.CreateFileVersion(companyId, projectId, fileId.Value, uploadId);
                if (fileRevision == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileRevisionFailedException();
                }

                fileId = fileRevision.FileId;
            }
            else
            {
                var file = await PluginHost.Api.CreateFile(companyId, projectId, parentId, filename, uploadId);
                if (file == null)
                {
                    result = SaveResult.Error;
                    throw new CreateFileFailedException();
                }

                fileId = file.Id;
            }

            PluginHost.Messenger.Send(new ProgressChangedMessage
            {
                Message = Strings.Saving,
                Progress = 100
            });

            var document = await PluginHost.Api.GetCloudDocument(companyId, projectId, fileId.Value);

            PluginHost.RecentProject.SetRecentProject(document);
            CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.save_document", document.ToDictionary()).FireAndForget();

            if (result is SaveResult.Success)
            {
                // NativeOpen clears the scene and then loads it again from the cloud URL.
                await NativeOpen(document);
            }
        }
        catch (Exception e)
        {
            if (e is VeldalinForbiddenException)
            {
                result = SaveResult.InsufficientPermissions;
            }
            else if (result == SaveResult.Success)
            {
                result = SaveResult.Error;
            }

            var properties = new Dictionary<string, object>()
            {
                { nameof(filename), filename },
                { nameof(parentId), parentId },
                { nameof(parentType), Enum.GetName(typeof(FileParentType), parentType) },
                { nameof(tempPath), tempPath },
            };

            PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.save_document.failed", properties).FireAndForget();
            PluginHost.Log.Error(e);
        }
        finally
        {
            PluginHost.Messenger.Send(new ProgressStoppedMessage());

            TryDeleteFile(tempPath);
        }

        // Render Save Page
        if (result is not SaveResult.Success)
        {
            UIManager.ShowDialog(new SavePage
            {
                CompanyId = companyId,
                ErrorType = Enum.GetName(typeof(SaveResult), result),
                Filename = filename,
                FolderId = parentType is FileParentType.Folder ? parentId : null,
                ProjectId = projectId,
            });
        }
    }

    /// <summary>
    /// Reports an analytic for the current main document, then issues the native save command. Any
    /// exception is logged, and the command is skipped.
    /// </summary>
    public async Task SaveLocal()
    {
        try
        {
            UIManager.CloseDialog();

            var document = await GetBimDocument();
            PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.native_save", document.ToDictionary()).FireAndForget();

            await NativeSaveLocal();
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    /// <summary>
    /// Reports only when the open document's URL is in the cache, that is, for documents that
    /// passed through this controller.
    /// </summary>
    async Task ReportDocumentOpened()
    {
        try
        {
            var fileUrl = await GetVeldalinFileUrl();
            if (CloudDocumentCache.TryGetValue(fileUrl, out var document))
            {
                PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.open_document", document.ToDictionary()).FireAndForget();
            }
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    /// <summary>
    /// Returns the cached document or fetches it by the URL's company, project and file ids; a
    /// fetched document is not added to the cache.
    /// </summary>
    static async Task<CloudDocument?> FetchIfNotCached(VeldalinFileUrl fileUrl)
    {
        if (CloudDocumentCache.TryGetValue(fileUrl, out var document))
        {
            return document;
        }

        return await PluginHost.Api.GetCloudDocument(fileUrl.CompanyId, fileUrl.ProjectId, fileUrl.FileId);
    }

    /// <summary>
    /// For example, "model.nwd" resolves inside the temp folder and is returned, while
    /// "..\model.nwd" resolves to its parent and is rejected; subfolder names are allowed, which is
    /// why callers create the directory.
    /// </summary>
    static string GetTempFilePath(string filename)
    {
        var tempPath = Path.GetFullPath(Path.GetTempPath());
        var path = Path.GetFullPath(Path.Combine(tempPath, filename));
        // The comparison is case-insensitive because Windows paths are.
        if (!path.StartsWith(tempPath, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException($"File name '{filename}' resolves outside the temporary folder.");
        }

        return path;
    }

    /// <summary>
    /// Errors are swallowed so that cleanup never replaces the outcome of the calling operation.
    /// </summary>
    static void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch { }
    }

    static void RaiseDocumentsChanged() => PluginHost.Messenger.Send(new DocumentsChangedMessage());

    /// <summary>
    /// The generated property setter calls this hook.
    /// </summary>
    partial void OnUpdatesAvailableChanged(bool value) => PluginHost.Messenger.Send(new ModelUpdatesAvailableChangedMessage());

#region Document

    /// <summary>
    /// Reads the URL synchronously from the main document and wraps it in a completed task.
    /// </summary>
    public Task<VeldalinFileUrl?> GetVeldalinFileUrl()
    {
        return Task.FromResult(Application.MainDocument.GetVeldalinFileUrl());
    }

    /// <summary>
    /// Returns a fresh default settings object on every call.
    /// </summary>
    public Task<NavisworksSettings> GetSettings()
    {
        var settings = new NavisworksSettings();

        return Task.FromResult(settings);
    }

    /// <summary>
    /// The main document comes first, followed by each of its models; any error yields an empty
    /// list rather than a partial one.
    /// </summary>
    public Task<IEnumerable<BimDocument>> ListFiles()
    {
        try
        {
            var files = new List<BimDocument>()
            {
                Application.MainDocument.ToBimDocument(),
            };

            foreach (var model in Application.MainDocument.Models)
            {
                files.Add(model.ToBimDocument());
            }

            return Task.FromResult<IEnumerable<BimDocument>>(files);
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }

        return Task.FromResult<IEnumerable<BimDocument>>([]);
    }

    /// <summary>
    /// Caches and reports every document. If one matches the open document's URL, compared as
    /// strings, the scene is reopened from it; with several matches the last one wins.
    /// </summary>
    public async Task RefreshFiles(IEnumerable<CloudDocument> documents)
    {
        try
        {
            var documentUrl = await GetVeldalinFileUrl();

            CloudDocument? refresh = null;

            foreach (var iterate in documents)
            {
                if (iterate.FileUrl == documentUrl?.ToString())
                {
                    refresh = iterate;
                }

                CloudDocumentCache.AddOrUpdate(iterate.FileUrl, iterate);

                PluginHost.Api.ReportAnalytic(iterate.CompanyId, iterate.ProjectId, "ux.windows.bim_plugins.refresh_document", iterate.ToDictionary()).FireAndForget();
            }

            if (refresh is not null)
            {
                await NativeOpen(refresh);
            }
            else
            {
                // No match means the open document is not among the refreshed ones, so only the
                // view refresh command runs.
                Bridge.DoCmd((Bridge.ECmdId)43557); // View_Refresh
            }
        }
        catch (Exception e)
        {
            PluginHost.Api.ReportAnalytic(documents.FirstOrDefault()?.CompanyId, documents.FirstOrDefault()?.ProjectId,
                "ux.windows.bim_plugins.refresh_document.failed").FireAndForget();
            PluginHost.Log.Error(e);
        }
    }

    /// <summary>
    /// The old handlers are detached first so they are never subscribed twice; passing null only
    /// detaches them. The application-wide resolving events are attached and detached together with
    /// the document.
    /// </summary>
    internal void SetDocument(Document document)
    {
        if (_document is not null)
        {
            _document.Models.CollectionChanged -= HandleModelsCollectionChanged;
            Application.FileResolving -= HandleFileResolving;
            Application.FileInteractiveResolving -= HandleFileInteractiveResolving;
        }

        _document = document;

        if (_document is not null)
        {
            _document.Models.CollectionChanged += HandleModelsCollectionChanged;
            Application.FileResolving += HandleFileResolving;
            Application.FileInteractiveResolving += HandleFileInteractiveResolving;
        }
    }

    Task<BimDocument?> GetBimDocument()
    {
        return Task.FromResult(Application.MainDocument.ToBimDocument());
    }

    /// <summary>
    /// For cloud URLs, this cancels the interactive prompt once if the last resolving pass flagged
    /// a failed login; the flag is cleared on every cloud URL.
    /// </summary>
    void HandleFileInteractiveResolving(object? sender, FileInteractiveResolvingEventArgs e)
    {
        if (VeldalinFileUrl.IsVeldalinUrl(e.FileReference))
        {
            if (_cancelFileResolving)
            {
                e.Response = FileResolutionResponse.Cancel;
                e.Handled = true;
            }

            _cancelFileResolving = false;
        }
    }

    /// <summary>
    /// Acts only on cloud URLs that are resolved for a purpose other than opening while the user is
    /// not authenticated. Progress is hidden during the login prompt and restored in finally, even
    /// if the login throws.
    /// </summary>
    async void HandleFileResolving(object? sender, FileResolvingEventArgs e)
    {
        var isAuthenticated = await PluginHost.Api.IsAuthenticated();
        if (!VeldalinFileUrl.IsVeldalinUrl(e.FileReference) || e.ResolveToOpen || isAuthenticated)
        {
            return;
        }

        try
        {
            Bridge.HideProgress();

            if (!await PluginHost.EnsureLoggedIn())
            {
                _cancelFileResolving = true;
            }
        }
        finally
        {
            Bridge.ShowProgress();
        }
    }

    /// <summary>
    /// If the main document's file name differs from the snapshot, the change is treated as a newly
    /// opened document; otherwise models were appended. The snapshot is updated afterwards for the
    /// next change.
    /// </summary>
    async void HandleModelsCollectionChanged(object? sender, EventArgs e)
    {
        RaiseDocumentsChanged();

        if (_previousFileName != Application.MainDocument.FileName)
        {
            await ReportDocumentOpened();
        }
        else
        {
            ReportModelsAppended();
        }

        _previousFileName = Application.MainDocument.FileName;
        _previousModels = [.. Application.MainDocument.Models];
    }

    /// <summary>
    /// Cloud file URLs are passed where file paths are expected, and resolution goes through the
    /// FileResolving handlers.
    /// </summary>
    Task NativeAppend(IEnumerable<CloudDocument> documents)
    {
        var filePaths = documents.Select(document => document.FileUrl);

        Application.MainDocument.TryAppendFiles(filePaths);

        return Task.CompletedTask;
    }

    /// <summary>
    /// The scene is cleared first so the opened file replaces it rather than being merged in.
    /// </summary>
    Task NativeOpen(CloudDocument document)
    {
        Application.MainDocument.Clear();
        Application.MainDocument.TryOpenFile(document.FileUrl);

        return Task.CompletedTask;
    }

    /// <summary>
    /// For example, "Site.nwd" yields ".NWD" and goes to ExportNWD. Exceptions are logged and leave
    /// the result as Error.
    /// </summary>
    Task<SaveResult> NativeSave(string savePath, SaveSettings settings = null)
    {
        var result = SaveResult.Error;

        try
        {
            var extension = Path.GetExtension(savePath).ToUpperInvariant();

            result = extension switch
            {
                SupportedFileTypes.TYPE_DWF => Application.MainDocument.ExportDWF(savePath),
                SupportedFileTypes.TYPE_NWD => Application.MainDocument.ExportNWD(savePath),
                SupportedFileTypes.TYPE_NWF => Application.MainDocument.SaveNWF(savePath),
                _ => SaveResult.NotImplemented,
            };
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }

        return Task.FromResult(result);
    }

    Task NativeSaveLocal()
    {
        // The save path and any prompts are left to the application's own save command.
        Bridge.DoCmd((Bridge.ECmdId)57604); // File_Save

        return Task.CompletedTask;
    }

    /// <summary>
    /// Reports only models missing from the previous snapshot, looking each one up in the cache by
    /// its file name.
    /// </summary>
    void ReportModelsAppended()
    {
        try
        {
            foreach (var model in Application.MainDocument.Models.Except(_previousModels))
            {
                if (CloudDocumentCache.TryGetValue(model.FileName, out var document))
                {
                    PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.append_document", document.ToDictionary()).FireAndForget();
                }
            }
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    Task SaveFileUrl(CloudDocument document)
    {
        return Task.CompletedTask;
    }
#endregion
}
