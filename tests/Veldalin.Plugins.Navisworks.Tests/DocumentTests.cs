using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.OdViewDll;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veldalin.Tests;
using Xunit;
using static Veldalin.Tests.DocumentSteps;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>
/// The document jobs (open, append, save, save as, export, file info) on a project, folder and files seeded on the API
/// stand-in. Mono can't compile DocumentController.OpenFile/AppendFiles/SaveFile/ExportFile (each calls UIManager, whose
/// dialog field is a WPF window) nor the native save's DocumentExtensions.Export*/SaveNWF (UIManager.Dispatcher), so those
/// jobs run the controller's steps below the UIManager calls; file info runs from DocumentHostObject.
/// </summary>
[Collection("navisworks")]
public class DocumentTests(NavisworksFixture navisworks) : IAsyncLifetime
{
    const string MimeType = "application/octet-stream";
    static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:5000/rest/v1.0/") };

    public async Task InitializeAsync()
    {
        await navisworks.SignInAsync();
        NavisworksHost.SetMainDocument(new Document());
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task OpenCloudFile()
    {
        var cloud = await PluginCloud.SeedAsync();
        var document = await cloud.AddFileAsync("Tower.nwd", DocumentJson("Level 1"));

        // DocumentHostObject.OpenDocument -> DocumentController.OpenFile, below its UIManager.CloseDialog.
        PluginHost.RecentProject.SetRecentProject(document);
        await Below("NativeOpen", CloudDocumentCache.AddOrUpdate(document.FileUrl, document));

        Assert.Equal(document.FileUrl, Application.MainDocument.FileName);
        Assert.Equal("Level 1", Application.MainDocument.Models.Single().RootItem.DisplayName);
        Assert.Equal(cloud.ProjectId, PluginHost.RecentProject.ProjectId);
        await AnalyticsAsync(cloud, "ux.windows.bim_plugins.open_document");
        var protocol = Application.Plugins.LoadedPlugins.OfType<VeldalinFileProtocol>().Single();
        var uri = new Uri(document.FileUrl);
        Assert.True(protocol.TryGetDisplayName(uri, out var displayName));
        Assert.True(protocol.TryGetMRUPath(uri, out var mruPath));
        Assert.Equal("Tower.nwd", displayName);

        // Reopened from the recent files in a new session: the protocol fetches the document from the cloud.
        CloudDocumentCache.Remove(document.FileUrl);
        NavisworksHost.SetMainDocument(new Document());
        Assert.True(NavisworksHost.OpenDocument(mruPath));
        Assert.Equal("Level 1", Application.MainDocument.Models.Single().RootItem.DisplayName);
        Assert.True(CloudDocumentCache.TryGetValue(document.FileUrl, out var fetched));
        Assert.Equal(document.DownloadUrl, fetched.DownloadUrl);
    }

    [Fact]
    public async Task AppendCloudFiles()
    {
        var cloud = await PluginCloud.SeedAsync();
        var tower = await cloud.AddFileAsync("Tower.nwd", DocumentJson("Level 1"));
        var annex = await cloud.AddFileAsync("Annex.nwd", DocumentJson("Roof"));
        await Below("NativeOpen", CloudDocumentCache.AddOrUpdate(tower.FileUrl, tower));

        // DocumentHostObject.AppendDocuments -> DocumentController.AppendFiles, below its UIManager.CloseDialog.
        var documents = JsonConvert.DeserializeObject<CloudDocument[]>(JsonConvert.SerializeObject(new[] { annex }));
        PluginHost.RecentProject.SetRecentProject(documents.First());
        await Below("NativeAppend", documents.Select(document => CloudDocumentCache.AddOrUpdate(document.FileUrl, document)));

        Assert.Equal(tower.FileUrl, Application.MainDocument.FileName);
        Assert.Equal(new[] { "Level 1", "Roof" }, Application.MainDocument.Models.Select(m => m.RootItem.DisplayName));
        var appended = await AnalyticsAsync(cloud, "ux.windows.bim_plugins.append_document");
        Assert.Equal(annex.FileUrl, (string)appended.Single()["properties"]["fileUrl"]);
    }

    [Fact]
    public async Task SaveAndSaveAs()
    {
        var cloud = await PluginCloud.SeedAsync();
        var tower = await cloud.AddFileAsync("Tower.nwd", DocumentJson("Level 1"));
        await Below("NativeOpen", CloudDocumentCache.AddOrUpdate(tower.FileUrl, tower));
        Application.MainDocument.TryAppendFile(WriteDocument("Site.nwd", "Site"));

        // Save: the name is in the folder (whatever its case), so a new version of that file.
        var saved = await SaveAsync(cloud, "TOWER.nwd", reopen: true);
        Assert.Equal((tower.DocumentId, 2L, tower.FileUrl), (saved.DocumentId, saved.RevisionNumber, Application.MainDocument.FileName));
        Assert.Equal(new[] { "Level 1", "Site" }, Application.MainDocument.Models.Select(m => m.RootItem.DisplayName));

        // Save As: a new name, so a new file, reopened from the cloud.
        var savedAs = await SaveAsync(cloud, "Tower B.nwd", reopen: true);
        Assert.NotEqual(tower.DocumentId, savedAs.DocumentId);
        Assert.Equal((1L, cloud.FolderId), (savedAs.RevisionNumber, savedAs.ParentId));
        Assert.Equal(savedAs.FileUrl, Application.MainDocument.FileName);
        Assert.Equal(new[] { "Level 1", "Site" }, Application.MainDocument.Models.Select(m => m.RootItem.DisplayName));
    }

    [Fact]
    public async Task Export()
    {
        var cloud = await PluginCloud.SeedAsync();
        var tower = await cloud.AddFileAsync("Tower.nwd", DocumentJson("Level 1"));
        await Below("NativeOpen", CloudDocumentCache.AddOrUpdate(tower.FileUrl, tower));

        // Like Save, without reopening: the open document stays what it was.
        var exported = await SaveAsync(cloud, "Tower export.nwd", reopen: false);
        Assert.Equal(1L, exported.RevisionNumber);
        Assert.Equal(tower.FileUrl, Application.MainDocument.FileName);

        // The failure path: a format the native save doesn't write, then the export page with its error type.
        var result = await Below<SaveResult>("NativeSave", Path.Combine(Path.GetTempPath(), "Tower.ifc"), null);
        Assert.Equal(SaveResult.NotImplemented, result);
        var page = new ExportPage { CompanyId = cloud.CompanyId, ErrorType = Enum.GetName(typeof(SaveResult), result), Filename = "Tower.ifc", FolderId = cloud.FolderId, ProjectId = cloud.ProjectId };
        var query = System.Web.HttpUtility.ParseQueryString(new Uri(page.GenerateUrl()).Query);
        Assert.Equal(("NotImplemented", "Tower", "ifc", $"{cloud.FolderId}"), (query["errorType"], query["filename"], query["fileType"], query["folderId"]));

        // A forbidden answer reaches the controller (its catch makes it InsufficientPermissions); other failures are null.
        await AnalyticsAsync(cloud, "ux.windows.bim_plugins.open_document");
        await FailNextAsync(403);
        await Assert.ThrowsAsync<Veldalin.Api.Exceptions.VeldalinForbiddenException>(() => PluginHost.Api.FindFileInFolder(cloud.CompanyId, cloud.ProjectId, cloud.FolderId, "Tower.nwd"));
        Assert.Null(await PluginHost.Api.CreateFileVersion(cloud.CompanyId, cloud.ProjectId, tower.DocumentId, "no-such-upload"));
    }

    [Fact]
    public async Task FileInfoAndUpdates()
    {
        var cloud = await PluginCloud.SeedAsync();
        var tower = await cloud.AddFileAsync("Tower.nwd", DocumentJson("Level 1"));
        var annex = await cloud.AddFileAsync("Annex.nwd", DocumentJson("Roof"));
        await Below("NativeOpen", CloudDocumentCache.AddOrUpdate(tower.FileUrl, tower));
        var site = WriteDocument("Site.nwd", "Site");
        Application.MainDocument.TryAppendFile(site);
        var host = new DocumentHostObject();

        // The main document first, then each model: cloud ones from the cache, local ones from disk.
        var files = JArray.Parse(await host.ListDocuments());
        Assert.Equal(new[] { tower.FileUrl, tower.FileUrl, site }, files.Select(f => (string)f["path"]));
        Assert.Equal(new long[] { 1, 1, 0 }, files.Select(f => (long)f["revisionNumber"]));

        // Someone saves a newer version: the page compares revisions and flags the update.
        var upload = await PluginHost.Api.UploadProjectFile(cloud.CompanyId, cloud.ProjectId, WriteDocument("Tower.nwd", "Level 2"), "Tower.nwd", MimeType);
        await PluginHost.Api.CreateFileVersion(cloud.CompanyId, cloud.ProjectId, tower.DocumentId, upload);
        var newer = await PluginHost.Api.GetCloudDocument(cloud.CompanyId, cloud.ProjectId, tower.DocumentId);
        var changes = 0;
        PluginHost.Messenger.Register<ModelUpdatesAvailableChangedMessage>(this, (_, _) => changes++);
        host.UpdatesAvailable = newer.RevisionNumber > (long)files[0]["revisionNumber"];
        Assert.True(PluginHost.Document.UpdatesAvailable);

        // Refreshing the open document reopens it at the new version; another document only redraws the view.
        await host.RefreshDocuments(JsonConvert.SerializeObject(new[] { newer }));
        host.UpdatesAvailable = false;
        PluginHost.Messenger.Unregister<ModelUpdatesAvailableChangedMessage>(this);
        Assert.Equal(2, changes);
        Assert.Equal("Level 2", Application.MainDocument.Models.Single().RootItem.DisplayName);
        Assert.Equal(2L, (long)JArray.Parse(await host.ListDocuments())[0]["revisionNumber"]);
        Bridge.Commands.Clear();
        await host.RefreshDocuments(JsonConvert.SerializeObject(new[] { annex }));
        Assert.Equal(Bridge.ECmdId.View_Refresh, Assert.Single(Bridge.Commands));
        Assert.Equal(tower.FileUrl, Application.MainDocument.FileName);
    }

    [Fact]
    public async Task NonNativeAndMissingCloudFiles()
    {
        var cloud = await PluginCloud.SeedAsync();

        // A Revit file opens through the Navisworks cache file converted from its download (cached under a .nwc link).
        var plant = await cloud.AddFileAsync("Plant Room.rvt", DocumentJson("Pumps"));
        var opened = CloudDocumentCache.AddOrUpdate(plant.FileUrl, plant);
        await Below("NativeOpen", opened);
        Assert.Equal(Path.ChangeExtension(plant.FileUrl, ".nwc"), Application.MainDocument.FileName);
        Assert.Equal("Pumps", Application.MainDocument.Models.Single().RootItem.DisplayName);
        Assert.Equal(".nwc", Path.GetExtension(opened.CachePath));
        Assert.Equal(new FileInfo(opened.CachePath).Length, opened.Size);

        // An uncached link is named from its URL, without a call; one whose file is gone doesn't open.
        var gone = await cloud.AddFileAsync("Old Tower.nwd", DocumentJson("Level 0"));
        await RestAsync(HttpMethod.Delete, $"files/{gone.DocumentId}?project_id={cloud.ProjectId}");
        var protocol = Application.Plugins.LoadedPlugins.OfType<VeldalinFileProtocol>().Single();
        Assert.True(protocol.TryGetDisplayName(new Uri(gone.FileUrl), out var displayName));
        Assert.Equal("Old Tower.nwd", displayName);
        Assert.False(NavisworksHost.OpenDocument(gone.FileUrl));
        Assert.Equal("Pumps", Application.MainDocument.Models.Single().RootItem.DisplayName);
    }

    /// <summary>
    /// DocumentController.SaveFile (reopen) or ExportFile, below their UIManager calls: the native save's DocumentExtensions.ExportNWD
    /// stops at UIManager.Dispatcher, so the document is published to the temp file (named as the target) by the call inside it.
    /// </summary>
    static async Task<CloudDocument> SaveAsync(PluginCloud cloud, string filename, bool reopen)
    {
        var tempPath = Path.Combine(Path.GetTempPath(), filename);
        Assert.True(Application.MainDocument.TryPublishFile(tempPath, new NwdExportOptions(), new PublishProperties()));
        var uploadId = await PluginHost.Api.UploadProjectFile(cloud.CompanyId, cloud.ProjectId, tempPath, filename, MimeType);
        File.Delete(tempPath);
        var fileId = await PluginHost.Api.FindFileInFolder(cloud.CompanyId, cloud.ProjectId, cloud.FolderId, filename);
        fileId = fileId.HasValue
            ? (await PluginHost.Api.CreateFileVersion(cloud.CompanyId, cloud.ProjectId, fileId.Value, uploadId)).FileId
            : (await PluginHost.Api.CreateFile(cloud.CompanyId, cloud.ProjectId, cloud.FolderId, filename, uploadId)).Id;
        var document = await PluginHost.Api.GetCloudDocument(cloud.CompanyId, cloud.ProjectId, fileId.Value);
        PluginHost.RecentProject.SetRecentProject(document);
        CloudDocumentCache.AddOrUpdate(document.FileUrl, document);
        if (reopen)
            await Below("NativeOpen", document);
        return document;
    }

    static Task FailNextAsync(int status) =>
        Http.PostAsync("/_stub/fail", new StringContent($"{{\"status\":{status},\"count\":1}}", Encoding.UTF8, "application/json"));

    static async Task<JObject> RestAsync(HttpMethod method, string path, object body = null)
    {
        using var request = new HttpRequestMessage(method, path);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await PluginHost.Api.GetAccessTokenAsync());
        if (body != null)
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        using var response = await Http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        var json = await response.Content.ReadAsStringAsync();
        return json.Length == 0 ? null : JToken.Parse(json) is JObject o ? o : new JObject { ["items"] = JArray.Parse(json) };
    }

    /// <summary>The analytic events the plug-in sent (fire and forget) for the seeded company.</summary>
    static async Task<JArray> AnalyticsAsync(PluginCloud cloud, string eventName)
    {
        for (var i = 0; i < 50; i++)
        {
            var events = (JArray)(await RestAsync(HttpMethod.Get, $"analytic_events?company_id={cloud.CompanyId}&event_name={eventName}"))["items"];
            if (events.Count > 0)
                return events;
            await Task.Delay(100);
        }
        throw new Xunit.Sdk.XunitException($"no {eventName} event");
    }

    /// <summary>A stand-in document file (one model with one item) of the given name.</summary>
    static string WriteDocument(string filename, string item)
    {
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, filename);
        File.WriteAllText(path, DocumentJson(item));
        return path;
    }

    /// <summary>A stand-in document (one model with one item), as its file holds it.</summary>
    static string DocumentJson(string item) =>
        new JObject { ["models"] = new JArray(new JObject { ["root"] = new JObject { ["name"] = item } }) }.ToString();
}
