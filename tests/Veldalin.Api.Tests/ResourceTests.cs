/*
 * Exercises the Veldalin API client's resource calls end to end against the server that
 * VeldalinServerFixture hosts, each test signing its client in before any call. Records that the
 * SDK is not used to create (bulk locations, segment items, permissions) are posted directly
 * through the fixture's SendAsync with the client's own access token, then read back through the
 * SDK. File content reaches the server through UploadAsync, which writes bytes into this
 * instance's temporary directory and returns the upload uuid that file and version creation take.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Xunit;
using File = System.IO.File;

namespace Veldalin.Api.Tests;

/// <summary>
/// The SDK's jobs against the stand-in; each test works in its own project id.
/// </summary>
[Collection("server")]
public class ResourceTests : IDisposable
{
    /// <summary>
    /// Company id for project creation and analytics; the other tests address project ids directly
    /// without creating those projects first.
    /// </summary>
    private const long CompanyId = 7;

    private readonly VeldalinServerFixture _server;
    private readonly VeldalinClient _client;
    /// <summary>
    /// A new temporary subdirectory per test, since xUnit constructs the class once for each test;
    /// it holds upload sources and downloads and is removed in Dispose.
    /// </summary>
    private readonly string _directory = Directory.CreateTempSubdirectory("veldalin-tests").FullName;

    public ResourceTests(VeldalinServerFixture server)
    {
        _server = server;
        // Each test gets its own client, disposed in Dispose, while the fixture is shared by the
        // "server" collection.
        _client = server.NewClient();
    }

    [Fact]
    public async Task ProjectsFoldersFilesAndVersions_AsThePluginsUseThem()
    {
        await _server.SignInAsync(_client);
        var project = (await _client.Projects.CreateAsync(CompanyId, new Project { Name = "Tower" })).ResponseObject;
        Assert.NotEqual(0, project.Id); // the SDK sends its unset id as 0
        Assert.Equal("Tower", (await _client.Projects.GetAsync(CompanyId, project.Id)).ResponseObject.Name);
        var root = (await _client.ProjectFolders.CreateAsync(project.Id, new Folder { Name = "Root" })).ResponseObject;

        // The first upload becomes version 1 of the new file, and the second upload is added as a
        // further version of that same file.
        var first = await UploadAsync(project.Id, new byte[] { 1, 2, 3 });
        var file = (await _client.ProjectFiles.CreateAsync(project.Id, new FileCreateBody { Name = "model.rvt", ParentId = root.Id, UploadUuid = first })).ResponseObject;
        var second = await UploadAsync(project.Id, new byte[] { 4, 5 });
        var version = (await _client.ProjectFileVersions.CreateAsync(project.Id, file.Id, new FileVersionCreateBody { UploadUuid = second })).ResponseObject;

        // Version number 2 confirms the second upload was attached to the existing file rather
        // than creating another.
        Assert.Equal((file.Id, 2), (version.FileId, version.Number));
        // With showLatestVersionOnly set, exactly one version is listed, and it must be the one
        // just created.
        var shown = (await _client.ProjectFiles.ShowAsync(project.Id, file.Id, showLatestVersionOnly: true)).ResponseObject;
        Assert.Equal(version.Id, Assert.Single(shown.FileVersions).Id);
        var folder = (await _client.ProjectFolders.ShowAsync(project.Id, root.Id)).ResponseObject;
        // A size of 2 is the length of the second upload (bytes 4, 5), not the first's 3, so the
        // folder reports the latest version's size.
        Assert.Equal(("model.rvt", 2L), (Assert.Single(folder.Files).Name, folder.Files[0].Size));
    }

    [Fact]
    public async Task AccidentLogs_CreateListUpdateDelete()
    {
        const long projectId = 21;
        await _server.SignInAsync(_client);

        var log = (await _client.AccidentLogs.CreateAsync(projectId, new AccidentLog { Name = "Slip" })).ResponseObject;
        log.Name = "Fall";
        // UpdateAsync takes the whole log after its name was changed locally; the list must then
        // show the same id under the new name.
        await _client.AccidentLogs.UpdateAsync(projectId, log);
        var listed = Assert.Single((await _client.AccidentLogs.ListAsync(projectId)).ResponseObject);
        Assert.Equal((log.Id, "Fall"), (listed.Id, listed.Name));

        await _client.AccidentLogs.DeleteAsync(projectId, log.Id);
        // The list is empty after the delete only because nothing else writes accident logs to
        // project 21.
        Assert.Empty((await _client.AccidentLogs.ListAsync(projectId)).ResponseObject);
    }

    [Fact]
    public async Task Albums_RenameAddressesTheAlbum()
    {
        const long projectId = 22;
        await _server.SignInAsync(_client);

        var album = (await _client.Albums.CreateAsync(projectId, new Album { Name = "Site" })).ResponseObject;
        album.Name = "Progress";
        await _client.Albums.RenameAsync(projectId, album);
        Assert.Equal("Progress", (await _client.Albums.ShowAsync(projectId, album.Id)).ResponseObject.Name);
    }

    [Fact]
    public async Task ListAll_GathersEveryPage()
    {
        // ListAll asks for 1000 a page, so 1001 locations take two.
        const long projectId = 31;
        await _server.SignInAsync(_client);
        var token = await _client.Auth.GetAccessTokenAsync();
        // All 1001 locations (L0 to L1000) are posted concurrently through the fixture rather than
        // the SDK.
        await Task.WhenAll(Enumerable.Range(0, 1001).Select(i => _server.SendAsync(HttpMethod.Post, $"rest/v1.0/projects/{projectId}/locations", new { name = $"L{i}" }, token)));

        var locations = await _client.Locations.ListAllAsync(projectId);
        // Counting distinct ids rather than items also fails if the two pages overlap or repeat
        // entries.
        Assert.Equal(1001, locations.Select(l => l.Id).Distinct().Count());
    }

    [Fact]
    public async Task SegmentItems_ListThePageAsked()
    {
        const long projectId = 32;
        await _server.SignInAsync(_client);
        var token = await _client.Auth.GetAccessTokenAsync();
        foreach (var name in new[] { "A", "B", "C" })
            await _server.SendAsync(HttpMethod.Post, $"rest/v1.0/projects/{projectId}/work_breakdown_structure/segments/5/segment_items", new { name }, token);

        // Segment 5 holds A, B, C in posting order; the single result B means the last two
        // arguments select page 2 with one item per page.
        var page = (await _client.SegmentItems.ListProjectSegmentItemsAsync(projectId, 5, 2, 1)).ResponseObject;
        Assert.Equal("B", Assert.Single(page).Name);
    }

    [Fact]
    public async Task UploadInSegments_CreateFile_DownloadSameBytes()
    {
        const long projectId = 41;
        await _server.SignInAsync(_client);
        // 5 × 1024 × 1024 + 1000 = 5,243,880 bytes, which the assertion below expects the upload
        // to split into exactly two segments.
        var bytes = new byte[(5 * 1024 * 1024) + 1000];
        // A fixed seed gives the same content on every run.
        new Random(4).NextBytes(bytes);

        var uuid = await UploadAsync(projectId, bytes);
        Assert.Equal(2, (await _client.ProjectUploads.ShowSegmentedUploadAsync(projectId, uuid)).ResponseObject.Segments.Count);
        var file = (await _client.ProjectFiles.CreateAsync(projectId, new FileCreateBody { Name = "big.nwd", UploadUuid = uuid })).ResponseObject;

        var target = Path.Combine(_directory, "down", "big.nwd");
        await _client.Storage.GetFileAsync(Assert.Single(file.FileVersions).Url, target);
        // The downloaded file must match the random buffer byte for byte.
        Assert.Equal(bytes, File.ReadAllBytes(target));
    }

    [Fact]
    public async Task Me_ProjectPermissions_AnalyticEvent()
    {
        const long projectId = 51;
        await _server.SignInAsync(_client);
        var token = await _client.Auth.GetAccessTokenAsync();

        // The signed-in user's login is the fixture's ClientId.
        Assert.Equal(VeldalinServerFixture.ClientId, (await _client.Me.ShowAsync()).ResponseObject.Login);

        await _server.SendAsync(HttpMethod.Put, $"rest/v1.0/settings/permissions?project_id={projectId}", new { tools = new[] { new { id = 9, name = "documents" } } }, token);
        var tool = Assert.Single((await _client.Permissions.GetProjectPermissionsAsync(projectId)).ResponseObject.Tools);
        Assert.Equal((9L, "documents"), (tool.Id, tool.Name));

        await _client.Analytics.CreateAsync(CompanyId, projectId, "model_exported", new { format = "ifc" });
        // The stored event is read back as raw JSON through the fixture; the null-forgiving
        // operators only quiet the compiler.
        var stored = Assert.Single((await _server.SendAsync(HttpMethod.Get, $"rest/v1.0/analytic_events?project_id={projectId}", token: token))!.AsArray())!;
        Assert.Equal(("model_exported", "ifc"), ((string)stored["event_name"]!, (string)stored["properties"]!["format"]!));
    }

    public void Dispose()
    {
        _client.Dispose();
        // The recursive delete also removes the "down" folder that the download created.
        Directory.Delete(_directory, true);
    }

    private async Task<string> UploadAsync(long projectId, byte[] bytes)
    {
        // A GUID in "N" format gives each source file a unique name, so several uploads in one
        // test never overwrite one another.
        var path = Path.Combine(_directory, Guid.NewGuid().ToString("N"));
        await File.WriteAllBytesAsync(path, bytes);
        // The same display name and content type are sent for every upload; only the returned uuid
        // ties the content to a file or version.
        return await _client.UploadProjectFileAsync(projectId, path, "upload.bin", "application/octet-stream");
    }
}
