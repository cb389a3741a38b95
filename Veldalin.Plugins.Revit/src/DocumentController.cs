/*
 * Moves Revit models between the open Revit session and cloud project storage: it exports or saves
 * the active document to a temporary file, uploads it, and records it as a new file or a new
 * version; it downloads cloud files to link into the active model; and it tracks which opened
 * documents came from the cloud. Every call into the Revit API goes through RunAsync, so it runs
 * in Revit's API context. Cloud metadata is shared through CloudDocumentCache, keyed by file URL,
 * and the recent-project record is updated on each cloud operation. Progress and change
 * notifications go out as messenger messages, and failures are logged and reported as analytics.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api.Exceptions;
using Veldalin.Plugins.Resources;
using Veldalin.Plugins.Revit;
using System.Globalization;
using static Revit.Async.RevitTask;

namespace Veldalin.Plugins;

internal sealed partial class DocumentController : ObservableObject
{
	/// <summary>
	/// Every upload is sent with this generic binary content type, whatever the file format.
	/// </summary>
	private const string MIME_TYPE = "application/octet-stream";

	/// <summary>
	/// The source generator turns this field into an UpdatesAvailable property, and each change
	/// calls OnUpdatesAvailableChanged.
	/// </summary>
	[ObservableProperty]
	private bool _updatesAvailable;

	public DocumentController()
	{
		// Document-open tracking can only be attached once an application exists, so the hook is
		// deferred to the first ApplicationChanged event.
		PluginHost.ApplicationChanged += HandleApplicationChanged;
	}

	public async Task AppendFiles(IEnumerable<CloudDocument> documents)
	{
		try
		{
			UIManager.CloseDialog();
			PluginHost.RecentProject.SetRecentProject(documents.First());

			// Select is deferred, so the cache updates run when NativeAppend enumerates the
			// sequence, not on this line.
			documents = documents.Select(document => CloudDocumentCache.AddOrUpdate(document.FileUrl, document));

			await NativeAppend(documents);
		}
		catch (Exception e)
		{
			// If the sequence was empty, First above threw, and these ids are null in the report.
			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(documents.FirstOrDefault()?.CompanyId, documents.FirstOrDefault()?.ProjectId, "ux.windows.bim_plugins.append_document.failed", null));

			PluginHost.Log.Error(e);
		}
	}

	public async Task ExportFile(long companyId, long projectId, long parentId, FileParentType parentType, string filename, SaveSettings settings = null)
	{
		UIManager.CloseDialog();

		// This runs outside the try, so a filename that escapes the temp folder throws to the
		// caller before any progress is shown.
		var path = GetTempFilePath(filename);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// The result starts as Error and is overwritten at each stage, so the catch block can tell
		// which stage failed.
		var result = SaveResult.Error;
		try
		{
			PluginHost.Messenger.Send(new ProgressStartedMessage() { Message = Strings.Exporting });

			result = await NativeSave(path, settings);

			// For example, exporting to ".dwg" makes NativeSave return NotImplemented; that value
			// survives the catch, and the dialog shows ErrorType "NotImplemented".
			if (result != SaveResult.Success)
			{
				throw new ExportDocumentFailedException();
			}

			PluginHost.Messenger.Send(new ProgressChangedMessage() { Message = Strings.Exporting, Progress = 25 });

			var cloudPath = await PluginHost.Api.UploadProjectFile(companyId, projectId, path, filename, MIME_TYPE);
			if (string.IsNullOrEmpty(cloudPath))
			{
				result = SaveResult.UploadFailed;
				throw new UploadFileFailedException();
			}

			PluginHost.Messenger.Send(new ProgressChangedMessage() { Message = Strings.Exporting, Progress = 75 });

			// A File parent means this upload versions that exact file. For a folder, a file with
			// the same name is looked up, and a new file is created only when none exists.
			var fileId = parentType == FileParentType.File
				? parentId
				: await PluginHost.Api.FindFileInFolder(companyId, projectId, parentId, filename);
			if (fileId.HasValue)
			{
				var version = await PluginHost.Api.CreateFileVersion(companyId, projectId, fileId.Value, cloudPath);
				if (version is null)
				{
					result = SaveResult.Error;
					throw new CreateFileRevisionFailedException();
				}

				// The id is taken from the returned version rather than kept from fileId.
				fileId = version.FileId;
			}
			else
			{
				var file = await PluginHost.Api.CreateFile(companyId, projectId, parentId, filename, cloudPath);
				if (file is null)
				{
					result = SaveResult.Error;
					throw new CreateFileFailedException();
				}

				fileId = file.Id;
			}

			PluginHost.Messenger.Send(new ProgressChangedMessage() { Message = Strings.Exporting, Progress = 100 });

			// The metadata is fetched again after versioning so that the cache and recent project
			// hold the server's view, including its FileUrl.
			var document = await PluginHost.Api.GetCloudDocument(companyId, projectId, fileId.Value);

			PluginHost.RecentProject.SetRecentProject(document);

			CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.export_document", document.ToDictionary()));

			// SaveFileUrl logs its own errors, so a failure to tag the model does not turn a
			// completed export into a failure.
			await SaveFileUrl(document);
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

			var metadata = new Dictionary<string, object>()
			{
				{ nameof(filename), filename },
				{ nameof(parentId), parentId },
				{ nameof(parentType), Enum.GetName(typeof(FileParentType), parentType) },
				{ "tempPath", path }
			};
			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.export_document.failed", metadata));

			PluginHost.Log.Error(e);
		}
		finally
		{
			PluginHost.Messenger.Send(new ProgressStoppedMessage());

			// The temp copy is deleted whether the upload succeeded or not; the cloud copy is the
			// only one kept.
			TryDeleteFile(path);
		}

		// The dialog opens after the progress indicator has stopped, and its ErrorType is the enum
		// name of the failing stage.
		if (result != SaveResult.Success)
		{
			var page = new ExportPage();
			page.CompanyId = companyId;
			page.ErrorType = Enum.GetName(typeof(SaveResult), result);
			page.FolderId = parentType == FileParentType.Folder ? parentId : null;
			page.Filename = filename;
			page.ProjectId = projectId;
			UIManager.ShowDialog(page);
		}
	}

	public Task OpenFile(CloudDocument document)
	{
		try
		{
			UIManager.CloseDialog();

			PluginHost.RecentProject.SetRecentProject(document);

			// The instance returned by the cache replaces the argument, so later steps use the
			// cached copy.
			document = CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

			NativeOpen(document);
		}
		catch (Exception e)
		{
			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.open_document.failed", document.ToDictionary()));

			PluginHost.Log.Error(e);
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Follows the same stages, progress steps and error mapping as ExportFile. On success it
	/// passes the uploaded document to NativeOpen instead of tagging the model, and failures open a
	/// SavePage.
	/// </summary>
	public async Task SaveFile(long companyId, long projectId, long parentId, FileParentType parentType, string filename, SaveSettings settings = null)
	{
		UIManager.CloseDialog();

		var path = GetTempFilePath(filename);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		var result = SaveResult.Error;

		try
		{
			PluginHost.Messenger.Send(new ProgressStartedMessage() { Message = Strings.Saving });

			result = await NativeSave(path, settings);

			if (result != SaveResult.Success)
			{
				throw new SaveDocumentFailedException();
			}

			PluginHost.Messenger.Send(new ProgressChangedMessage() { Message = Strings.Saving, Progress = 25 });

			var cloudPath = await PluginHost.Api.UploadProjectFile(companyId, projectId, path, filename, MIME_TYPE);
			if (string.IsNullOrEmpty(cloudPath))
			{
				result = SaveResult.UploadFailed;
				throw new UploadFileFailedException();
			}

			PluginHost.Messenger.Send(new ProgressChangedMessage() { Message = Strings.Saving, Progress = 75 });

			var fileId = parentType == FileParentType.File
				? parentId
				: await PluginHost.Api.FindFileInFolder(companyId, projectId, parentId, filename);
			if (fileId.HasValue)
			{
				var version = await PluginHost.Api.CreateFileVersion(companyId, projectId, fileId.Value, cloudPath);
				if (version is null)
				{
					result = SaveResult.Error;
					throw new CreateFileRevisionFailedException();
				}

				fileId = version.FileId;
			}
			else
			{
				var file = await PluginHost.Api.CreateFile(companyId, projectId, parentId, filename, cloudPath);
				if (file is null)
				{
					result = SaveResult.Error;
					throw new CreateFileFailedException();
				}

				fileId = file.Id;
			}

			PluginHost.Messenger.Send(new ProgressChangedMessage() { Message = Strings.Saving, Progress = 100 });

			var document = await PluginHost.Api.GetCloudDocument(companyId, projectId, fileId.Value);

			PluginHost.RecentProject.SetRecentProject(document);

			CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.save_document", document.ToDictionary()));

			if (result == SaveResult.Success)
			{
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

			var metadata = new Dictionary<string, object>()
			{
				{ nameof(filename), filename },
				{ nameof(parentId), parentId },
				{ nameof(parentType), Enum.GetName(typeof(FileParentType), parentType) },
				{ "tempPath", path }
			};
			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(companyId, projectId, "ux.windows.bim_plugins.save_document.failed", metadata));

			PluginHost.Log.Error(e);
		}
		finally
		{
			PluginHost.Messenger.Send(new ProgressStoppedMessage());

			TryDeleteFile(path);
		}

		if (result != SaveResult.Success)
		{
			var page = new SavePage();
			page.CompanyId = companyId;
			page.ErrorType = Enum.GetName(typeof(SaveResult), result);
			page.FolderId = parentType == FileParentType.Folder ? parentId : null;
			page.Filename = filename;
			page.ProjectId = projectId;
			UIManager.ShowDialog(page);
		}
	}

	public async Task SaveLocal()
	{
		try
		{
			UIManager.CloseDialog();

			// The analytic is reported before the native save, so it is sent even if the user
			// cancels the save dialog.
			var document = await GetBimDocument();

			ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.native_save", document.ToDictionary()));

			await NativeSaveLocal();
		}
		catch (Exception e)
		{
			PluginHost.Log.Error(e);
		}
	}

	private async Task ReportDocumentOpened()
	{
		try
		{
			var fileUrl = await GetVeldalinFileUrl();
			if (CloudDocumentCache.TryGetValue(fileUrl, out var document))
			{
				ThreadingExtensions.FireAndForget(PluginHost.Api.ReportAnalytic(document.CompanyId, document.ProjectId, "ux.windows.bim_plugins.open_document", document.ToDictionary()));
			}
		}
		catch (Exception e)
		{
			PluginHost.Log.Error(e);
		}
	}

	/// <summary>
	/// Prefers cached metadata and only goes to the API when the URL is not cached yet.
	/// </summary>
	private static async Task<CloudDocument> FetchIfNotCached(VeldalinFileUrl fileUrl)
	{
		if (CloudDocumentCache.TryGetValue(fileUrl, out var cached))
		{
			return cached;
		}

		return await PluginHost.Api.GetCloudDocument(fileUrl.CompanyId, fileUrl.ProjectId, fileUrl.FileId);
	}

	private static string GetTempFilePath(string filename)
	{
		// Path.GetTempPath ends with a separator, so the prefix check below also rejects sibling
		// folders whose names start with the temp folder's name.
		var tempPath = Path.GetFullPath(Path.GetTempPath());
		var path = Path.GetFullPath(Path.Combine(tempPath, filename));
		// A name such as "..\x.rvt" resolves to the temp folder's parent, fails this check and
		// throws, while "sub\x.rvt" stays inside and is allowed.
		if (!path.StartsWith(tempPath, StringComparison.OrdinalIgnoreCase))
		{
			throw new InvalidDataException($"File name '{filename}' resolves outside the temporary folder.");
		}

		return path;
	}

	private static void TryDeleteFile(string path)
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

	/// <summary>
	/// Download errors propagate to the caller after the progress indicator has been stopped;
	/// reaching the return means the file was written.
	/// </summary>
	private static async Task<bool> DownloadCloudFile(CloudDocument document, string localPath)
	{
		try
		{
			PluginHost.Messenger.Send(new ProgressStartedMessage() { FileName = document.Filename, Message = string.Format(CultureInfo.CurrentCulture, Strings.DownloadingFile, document.Filename) });

			await PluginHost.Api.Storage.GetFileAsync(document.DownloadUrl, localPath);
		}
		finally
		{
			PluginHost.Messenger.Send(new ProgressStoppedMessage());
		}

		return true;
	}

	private void HandleApplicationChanged(object sender, UIApplication e)
	{
		// The handler removes itself so that DocumentOpened is subscribed only once, on the first
		// application reported.
		PluginHost.ApplicationChanged -= HandleApplicationChanged;
		e.Application.DocumentOpened += HandleDocumentOpened;
	}

	/// <summary>
	/// This is an async void event handler, so every exception must be caught here or it would
	/// escape onto Revit's event thread.
	/// </summary>
	private async void HandleDocumentOpened(object sender, DocumentOpenedEventArgs e)
	{
		try
		{
			if (e.Status != RevitAPIEventStatus.Succeeded)
			{
				return;
			}

			if (e.Document.GetVeldalinFileUrl() is not { } fileUrl)
			{
				// Document has not been opened by the plugin.
				// Ignore event and allow the plugin to continue as the user normally expects.
				return;
			}

			if (await FetchIfNotCached(fileUrl) is { } document)
			{
				CloudDocumentCache.AddOrUpdate(fileUrl, document);
				PluginHost.RecentProject.SetRecentProject(document);
			}
		}
		catch (Exception e2)
		{
			PluginHost.Log.Error(e2);
		}
		finally
		{
			// This also runs on the early returns, so listeners refresh after every open attempt,
			// including failed opens and documents without a cloud URL.
			RaiseDocumentsChanged();
		}
	}

	private static void RaiseDocumentsChanged()
	{
		PluginHost.Messenger.Send<DocumentsChangedMessage>();
	}

	private async Task NativeAppend(IEnumerable<CloudDocument> documents)
	{
		await RunAsync(async app =>
		{
			foreach (var document in documents)
			{
				var path = GetTempFilePath(document.Filename);
				Directory.CreateDirectory(Path.GetDirectoryName(path));

				// CachePath records where the local copy lives, and the cache is updated so that
				// later lookups by URL can find it.
				if (await DownloadCloudFile(document, path))
				{
					document.CachePath = path;
					CloudDocumentCache.AddOrUpdate(document.FileUrl, document);

					var linkRef = document.AsExternalResourceReference();

					// Only DWG, IFC and RVT are linked; files with other extensions are downloaded
					// and cached but not linked. The comparison is case-insensitive through
					// ToUpperInvariant.
					switch (document.FileExtension.ToUpperInvariant())
					{
						case ".DWG": app.ActiveUIDocument.LinkDWG(linkRef); break;
						case ".IFC": app.ActiveUIDocument.LinkIFC(linkRef); break;
						case ".RVT": app.ActiveUIDocument.LinkRVT(linkRef); break;
					}
				}
			}
		});
	}

	private Task NativeOpen(CloudDocument document)
	{
		return Task.CompletedTask;
	}

	private async Task<SaveResult> NativeSave(string savePath, SaveSettings settings = null)
	{
		return await RunAsync(app =>
		{
			// The format comes from the temp file's extension, which comes from the caller's
			// filename, so "model.nwc" selects the NWC export.
			var extension = Path.GetExtension(savePath).ToUpperInvariant();
			var result = extension switch
			{
				".IFC" => app.ActiveUIDocument.ExportIFC(savePath, settings),
				".NWC" => app.ActiveUIDocument.ExportNWC(savePath, settings),
				".RVT" => app.ActiveUIDocument.SaveRVT(savePath),
				_ => SaveResult.NotImplemented
			};

			return result;
		});
	}

	private Task NativeSaveLocal()
	{
		return RunAsync(app =>
		{
			app.ActiveUIDocument.SaveAs();
		});
	}

	private async Task SaveFileUrl(CloudDocument document)
	{
		await RunAsync(app =>
		{
			try
			{
				// Writes the cloud URL into the active document, which HandleDocumentOpened later
				// reads back through GetVeldalinFileUrl.
				app.ActiveUIDocument.SetFileUrl(document.FileUrl);
			}
			catch (Exception e)
			{
				PluginHost.Log.Error(e);
			}
		});
	}

	/// <summary>
	/// Generated partial hook, invoked only when UpdatesAvailable actually changes value.
	/// </summary>
	partial void OnUpdatesAvailableChanged(bool value)
	{
		PluginHost.Messenger.Send(new ModelUpdatesAvailableChangedMessage());
	}

	public async Task<VeldalinFileUrl> GetVeldalinFileUrl()
	{
		return await RunAsync(app => app.ActiveUIDocument.GetVeldalinFileUrl());
	}

	public async Task<RevitSettings> GetSettings()
	{
		// Both export setting sets are read in one API-context call against the active document.
		return await RunAsync(app => new RevitSettings()
		{
			ExportIFC = app.ActiveUIDocument.GetExportIFCSettings(),
			ExportNWC = app.ActiveUIDocument.GetExportNWCSettings()
		});
	}

	public Task<IEnumerable<BimDocument>> ListFiles()
	{
		return Task.FromResult(Array.Empty<BimDocument>() as IEnumerable<BimDocument>);
	}

	public Task RefreshFiles(IEnumerable<CloudDocument> documents)
	{
		return Task.CompletedTask;
	}

	private async Task<BimDocument> GetBimDocument()
	{
		return await RunAsync(app => app.ActiveUIDocument.ToBimDocument());
	}
}
