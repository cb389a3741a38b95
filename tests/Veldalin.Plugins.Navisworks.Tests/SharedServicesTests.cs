/*
 * Drives the services PluginHost shares through the fixture's local API server, the plug-in's
 * messenger and the host objects the page talks to. Every test in the "navisworks" collection
 * shares one fixture, so one server, one PluginHost and one flag file. Tests that change server
 * config, flags or update state put them back in finally blocks. A MessageInbox is always opened
 * before the action that sends its message, because it only queues messages sent after it
 * registers. Probe.Eventually polls conditions that settle on other threads.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using Autodesk.Navisworks.Api;
using Newtonsoft.Json.Linq;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api.Wrappers;
using Veldalin.Tests;
using File = System.IO.File;
using User = Veldalin.Api.Models.User;
using Xunit;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>The services PluginHost joins for all three plug-ins: rate limits, flags, update, logging, recent project, host objects.</summary>
[Collection("navisworks")]
public class SharedServicesTests(NavisworksFixture navisworks)
{
    [Fact]
    public async Task RateLimitPausesApiCallsUntilItsResetTime()
    {
        // Waits until the session holds the user, so no sign-in call still in flight can be the
        // request that meets the failure set up below.
        await navisworks.SignInQuietlyAsync();
        // Opened before the forced 429, so both the limit and its lifting are caught.
        using var changes = new MessageInbox<RateLimitChangedMessage>();
        // A 3 s window puts the reset only seconds away; the finally block restores 3600 for the
        // other tests on the shared server.
        await navisworks.Stub("_stub/config", "{\"rate_window\":3}");
        try
        {
            var answer = await navisworks.Stub("_stub/fail", "{\"status\":429,\"count\":1}");
            // The control endpoint returns the reset time as Unix seconds, which is later used to
            // prove the user came back no earlier.
            var reset = DateTimeOffset.FromUnixTimeSeconds(long.Parse(answer.Headers.GetValues("X-Rate-Limit-Reset").First()));

            // The 429 surfaces as a null result rather than an exception, and it switches the
            // client into its rate-limited state.
            Assert.Null(await PluginHost.Api.GetCurrentUser());
            Assert.True(PluginHost.Api.IsRateLimited);
            Assert.NotNull(await changes.Next());
            // Held back: the stand-in would answer this one.
            Assert.Null(await PluginHost.Api.GetCurrentUser());

            User user = null;
            // Polls up to 100 times at 50 ms intervals, about 5 s plus call time, which outlasts
            // the 3 s window.
            for (var i = 0; i < 100 && (user = await PluginHost.Api.GetCurrentUser()) == null; i++)
            {
                await Task.Delay(50);
            }
            Assert.Equal("YOUR_CLIENT_ID", user?.Login);
            Assert.True(DateTimeOffset.UtcNow >= reset);
            Assert.False(PluginHost.Api.IsRateLimited);
            // The second message announces that the limit was lifted.
            Assert.NotNull(await changes.Next());
        }
        finally
        {
            await navisworks.Stub("_stub/config", "{\"rate_window\":3600}");
        }
    }

    [Fact]
    public async Task GatekeeperClosesBelowTenRemainingUntilTheReset()
    {
        // A fresh gatekeeper, not PluginHost's, so its events and counts start empty and no server
        // is involved.
        var gatekeeper = new ApiGatekeeper();
        var hits = new List<DateTimeOffset>();
        var resets = 0;
        gatekeeper.RateLimitHit += (_, e) => hits.Add(e.RateLimitResetTime);
        gatekeeper.RateLimitReset += (_, _) => resets++;
        var reset = DateTimeOffset.UtcNow.AddSeconds(1);
        var sent = 0;
        // Counts every call the gatekeeper lets through, so `sent` shows which calls were held
        // back.
        Task<VeldalinResponse<string>> Reply(int remaining)
        {
            sent++;
            return Task.FromResult(new VeldalinResponse<string>(HttpStatusCode.OK, "ok") { RateLimitCount = 3600, RateLimitRemaining = remaining, RateLimitResetTime = reset });
        }

        // Ten remaining does not close the gate; only fewer than ten does.
        Assert.NotNull(await gatekeeper.ExecuteApi(() => Reply(10)));
        Assert.Empty(hits);
        // The answer that leaves 9 is still returned; the calls after it wait for the reset.
        Assert.NotNull(await gatekeeper.ExecuteApi(() => Reply(9)));
        // The hit carries the reset time taken from the answer that left 9.
        Assert.Equal([reset], hits);
        // Held back: null comes back without the delegate running, so `sent` stays at 2.
        Assert.Null(await gatekeeper.ExecuteApi(() => Reply(3600)));
        Assert.Equal(2, sent);

        // Sleeps until 50 ms past the reset; the next call passes and raises RateLimitReset once.
        await Task.Delay(reset - DateTimeOffset.UtcNow + TimeSpan.FromMilliseconds(50));
        Assert.NotNull(await gatekeeper.ExecuteApi(() => Reply(3600)));
        Assert.Equal((3, 1), (sent, resets));
    }

    [Fact]
    public async Task FeatureFlagsComeFromTheFlagFileElseTheirDefaults()
    {
        // The shared PluginHost instance; ResetAsync in finally restores the defaults, so later
        // tests start with auto-refresh off.
        var flags = PluginHost.FeatureFlags;
        try
        {
            // WriteAsync returns only after the change message for this flag arrives, so the reads
            // below see the new file.
            await FlagFile.WriteAsync("{\"coordination-issues\":true}", FeatureFlag.CoordinationIssues, true);
            Assert.True(flags.IsCoordinationIssuesEnabled);
            // Not in the file: the default, which is on for export-models and off for the others.
            Assert.True(flags.IsExportModelsEnabled);
            Assert.False(flags.IsExportGridsEnabled);

            // Waits on export-models, the one flag this write changes.
            await FlagFile.WriteAsync("{\"coordination-issues\":true,\"export-models\":false}", FeatureFlag.ExportModels, false);
            Assert.False(flags.IsExportModelsEnabled);
        }
        finally
        {
            await FlagFile.ResetAsync();
        }
    }

    [Fact]
    public async Task PluginUpdateIsAnnouncedAndDownloadedWithProgress()
    {
        // 300,000 bytes from fixed seed 6, so the content repeats between runs and the byte
        // comparison at the end catches truncation or corruption.
        var update = new byte[300_000];
        new Random(6).NextBytes(update);
        // Uploaded to the server's blob storage, from which the downloader then reads.
        var url = new Uri(navisworks.Server.Uri, "_storage/blobs/updates/Veldalin.Navisworks-2.0.msi");
        using (var http = new HttpClient())
        {
            (await http.PutAsync(url, new ByteArrayContent(update))).EnsureSuccessStatusCode();
        }
        using var host = new HostHostObject();
        using var announced = new MessageInbox<PluginUpdateAvailableChangedMessage>();
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        try
        {
            // The page found a newer plug-in; the download runs below UpdateManager's folder dialog.
            host.UpdateAvailable = true;
            // Setting the host object's property sends the message that UpdateManager's flag
            // follows.
            Assert.NotNull(await announced.Next());
            Assert.True(PluginHost.UpdateManager.UpdateAvailable);

            // Reports can land after DownloadAsync completes, so they go into a thread-safe queue.
            var progress = new ConcurrentQueue<int>();
            using (var downloader = new FileDownloader(url, path))
            {
                await downloader.DownloadAsync(progress.Enqueue);
                // WebClient posts its reports to the test's synchronization context, which may run the last after
                // completion: the downloader stays undisposed (its handlers attached) until that one arrives.
                Assert.True(await Probe.Eventually(() => progress.Contains(100)), string.Join(",", progress));
            }
            Assert.Equal(update, File.ReadAllBytes(path));
        }
        finally
        {
            // Cleared so other tests don't start with an update announced.
            host.UpdateAvailable = false;
            File.Delete(path);
        }
    }

    [Fact]
    public async Task UpdateFailuresReachThePage()
    {
        using var host = new HostHostObject();
        var pageHeard = new ConcurrentQueue<string>();
        // Subscribed before the call, so the event raised during it is heard.
        host.Subscribe("updateFailed", new Action<object>(_ => pageHeard.Enqueue("updateFailed")));

        // Not an absolute URL: refused before the folder dialog.
        Assert.True(await host.DownloadUpdate("Veldalin.msi", "updates/Veldalin.msi"));
        // The call still returns true; the failure reaches the page only as a single updateFailed
        // event.
        Assert.Equal(["updateFailed"], pageHeard);

        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // A blob that was never uploaded, so the server refuses it.
        using var downloader = new FileDownloader(new Uri(navisworks.Server.Uri, "_storage/blobs/updates/missing.msi"), path);
        // The failure comes as DownloadFailedException wrapping WebClient's WebException.
        var failure = await Assert.ThrowsAsync<DownloadFailedException>(() => downloader.DownloadAsync());
        Assert.IsType<System.Net.WebException>(failure.InnerException);
        // Removes whatever the failed download left; File.Delete on a missing file does not throw.
        File.Delete(path);
    }

    [Fact]
    public async Task LoggerReportsToBugsnagWithTheUserAndProduct()
    {
        // Signed in so the report carries the user's email.
        await navisworks.SignInQuietlyAsync();
        using var bugsnag = new BugsnagListener();
        // Saved and restored in finally because the Logger built below reconfigures Serilog's
        // global logger.
        var previous = Serilog.Log.Logger;
        try
        {
            // The listener's URL as the endpoint; "6.0.0" is the product version each report must
            // carry.
            new Logger(new BugsnagConfig { Endpoint = bugsnag.Url, ReleaseStage = "production", AutoCaptureSessions = false }, "6.0.0");

            // Below the configured minimum (Warning): not reported.
            PluginHost.Log.Info(new InvalidOperationException("still fine"));
            // Because the Info call was dropped, the first report the listener gets is this error.
            PluginHost.Log.Error(new InvalidOperationException("export failed"));
            var report = await bugsnag.Next();
            Assert.Contains("export failed", report);
            Assert.Contains("\"severity\":\"error\"", report);
            Assert.Contains("\"email\":\"YOUR_CLIENT_ID\"", report);
            Assert.Contains("\"name\":\"Navisworks\"", report);
            Assert.Contains("6.0.0", report);

            // The page's errors go the same way.
            using var host = new HostHostObject();
            host.ReportError("page failed", "at page.js:1");
            report = await bugsnag.Next();
            Assert.Contains("page failed", report);
            // Page errors get their own error class, telling them apart from the plug-in's
            // exceptions.
            Assert.Contains("\"errorClass\":\"Veldalin.Plugins.WebException\"", report);
        }
        finally
        {
            Serilog.Log.Logger = previous;
        }
    }

    [Fact]
    public void RecentProjectIsStoredAndReloaded()
    {
        // Stored through the shared manager, then read back two ways below.
        PluginHost.RecentProject.SetRecentProject(new CloudDocument { CompanyId = 61, ProjectId = 62, ParentId = 63 });

        using var host = new HostHostObject();
        // A new host object exposes the stored ids.
        Assert.Equal((61L, 62L), (host.CompanyId, host.ProjectId));
        // A second manager built from scratch sees the same three ids, so they come from the store
        // and not from the first manager's memory.
        var reloaded = new RecentProjectManager(PluginHost.Api, PluginHost.Messenger);
        Assert.Equal((61L, 62L, (long?)63), (reloaded.CompanyId, reloaded.ProjectId, reloaded.ParentId));
    }

    [Fact]
    public async Task HostObjectsReachTheControllersAndPassTheirEventsOn()
    {
        using var documents = new DocumentHostObject();
        using var camera = new CameraHostObject();
        using var elements = new ElementsHostObject();
        var pageHeard = new ConcurrentQueue<string>();
        documents.Subscribe("documentsChanged", new Action<object>(_ => pageHeard.Enqueue("documentsChanged")));
        camera.Subscribe("cameraChanged", new Action<object>(_ => pageHeard.Enqueue("cameraChanged")));
        elements.Subscribe("elementsChanged", new Action<object>(_ => pageHeard.Enqueue("elementsChanged")));
        using var updates = new MessageInbox<ModelUpdatesAvailableChangedMessage>();

        // The main document first, then each of its models.
        var listed = JArray.Parse(await documents.ListDocuments());
        // The main document is listed first, ahead of its models, hence the plus one.
        Assert.Equal(Application.MainDocument.Models.Count + 1, listed.Count);
        Assert.Equal("{}", await documents.GetSettings());
        // The host object passes the flag to PluginHost.Document and sends the message awaited
        // below; reset in finally.
        documents.UpdatesAvailable = true;
        try
        {
            Assert.True(PluginHost.Document.UpdatesAvailable);
            Assert.NotNull(await updates.Next());
        }
        finally
        {
            documents.UpdatesAvailable = false;
        }

        // Each host object relays its message to the page during Send, so the order holds with no
        // wait.
        PluginHost.Messenger.Send(new DocumentsChangedMessage());
        PluginHost.Messenger.Send(new CameraChangedMessage());
        PluginHost.Messenger.Send(new ElementsChangedMessage());
        Assert.Equal(["documentsChanged", "cameraChanged", "elementsChanged"], pageHeard);
    }

    [Fact]
    public void VeldalinFileUrlsAreParsedAndOtherUrlsRefused()
    {
        // Ids parse as longs and the %20 in the path decodes to a space in Filename.
        Assert.True(VeldalinFileUrl.TryCreate("veldalin://docs/v1/12/34/56/level%201.rvt", out var url));
        Assert.Equal((12L, 34L, 56L, "level 1.rvt"), (url.CompanyId, url.ProjectId, url.FileId, url.Filename));
        // Round-trips through the Uri overload and back to the same string.
        Assert.True(VeldalinFileUrl.TryCreate(new Uri(url.ToString()), out var again));
        Assert.Equal(url.ToString(), again.ToString());

        // Refused, in order: wrong scheme, wrong service, wrong version, a missing id, a
        // non-numeric id, empty.
        foreach (var other in new[] { "https://docs/v1/12/34/56/a.rvt", "veldalin://rfis/v1/12/34/56/a.rvt", "veldalin://docs/v2/12/34/56/a.rvt",
                     "veldalin://docs/v1/12/34/a.rvt", "veldalin://docs/v1/12/x/56/a.rvt", "" })
        {
            Assert.False(VeldalinFileUrl.TryCreate(other, out _), other);
        }
    }

    [Fact]
    public void CloudDocumentCacheKeepsOtherFormatsUnderTheirNwcUrlToo()
    {
        var revit = new CloudDocument { CompanyId = 61, FileUrl = "veldalin://docs/v1/61/62/1/level.rvt" };
        // A non-Navisworks file comes back as a new entry whose URL swaps the extension for .nwc,
        // and both URLs are cached.
        var converted = CloudDocumentCache.AddOrUpdate(revit.FileUrl, revit);

        Assert.Equal("veldalin://docs/v1/61/62/1/level.nwc", converted.FileUrl);
        Assert.True(CloudDocumentCache.TryGetValue(revit.FileUrl, out var cached));
        // The cache holds the instance passed in, not a copy.
        Assert.Same(revit, cached);
        Assert.True(CloudDocumentCache.TryGetValue(converted.FileUrl, out cached));
        Assert.Same(converted, cached);

        // A Navisworks format (in any case) is kept once, as it is.
        VeldalinFileUrl.TryCreate("veldalin://docs/v1/61/62/2/site.NWD", out var url);
        var native = new CloudDocument { FileUrl = url.ToString() };
        // An .NWD url is kept as is: the same instance comes back and no .nwc alias is added.
        Assert.Same(native, CloudDocumentCache.AddOrUpdate(url, native));
        Assert.True(CloudDocumentCache.TryGetValue(url, out cached));
        Assert.False(CloudDocumentCache.TryGetValue("veldalin://docs/v1/61/62/2/site.nwc", out _));
    }
}
