using System.IO.Compression;
using Veldalin.Plugins.AutoCAD;
using Veldalin.Tests;
using Xunit;
using static Veldalin.Tests.DocumentSteps;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Veldalin.Plugins.AutoCAD.Tests;

/// <summary>
/// The plug-in's jobs through PluginHost on the AutoCAD and API stand-ins. DocumentController's public job methods
/// (ExportFile, SaveFile, SaveLocal) start by closing the dialog through UIManager, which Mono can't load (its dialog
/// field is a WPF window): those jobs run from the controller's step below that call.
/// </summary>
[Collection("autocad")]
public class JobTests
{
    /// <summary>
    /// The start: NETLOAD creates the plug-in's App and runs Initialize, which sets the product and builds every module
    /// of PluginHost; the UI waits for an idle with the ribbon, which the stand-in can't build here (WPF).
    /// </summary>
    [Fact]
    public void NetloadStartsThePlugin()
    {
        var drawing = AutoCADSession.OpenDrawing("Start.dwg");

        drawing.Editor.Command("NETLOAD", typeof(App).Assembly.Location);

        Assert.Equal("AutoCAD", PluginHost.ProductName);
        Assert.Equal(ProductType.AutoCAD, PluginHost.ProductType);
        Assert.NotNull(PluginHost.Document);
    }

    /// <summary>
    /// Export and save to the cloud: DocumentController.NativeSave writes the file that gets uploaded, in the format its
    /// extension names, and leaves the open drawing as it was.
    /// </summary>
    [Fact]
    public async Task NativeSaveWritesEachFormatOfTheActiveDrawing()
    {
        var drawing = AutoCADSession.OpenDrawing("Site Plan.dwg");
        Application.SetSystemVariable("BACKGROUNDPLOT", (short)2);
        var name = drawing.Name;
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        async Task<string> Save(string file)
        {
            Assert.Equal(SaveResult.Success, await Below<SaveResult>("NativeSave", Path.Combine(folder, file), null));
            return File.ReadAllText(Path.Combine(folder, file));
        }

        Assert.Equal(File.ReadAllText(name), await Save("Site Plan.dwg"));
        Assert.StartsWith("(DWF V06.00)", await Save("Site Plan.dwf"));
        await Save("Site Plan.dwfx");
        using (ZipFile.OpenRead(Path.Combine(folder, "Site Plan.dwfx"))) { }
        Assert.StartsWith("%PDF", await Save("Site Plan.pdf"));
        Assert.StartsWith("NWC Site Plan.dwg", await Save("Site Plan.nwc"));
        Assert.Equal(SaveResult.NotImplemented, await Below<SaveResult>("NativeSave", Path.Combine(folder, "Site Plan.ifc"), null));

        Assert.Equal(name, drawing.Name);
        Assert.Equal((short)2, Application.GetSystemVariable("BACKGROUNDPLOT"));
    }

    /// <summary>Save locally: DocumentController.NativeSaveLocal posts SAVEAS, which AutoCAD runs once idle.</summary>
    [Fact]
    public async Task NativeSaveLocalSavesTheDrawingWhenAutoCADIsIdle()
    {
        var drawing = AutoCADSession.OpenDrawing("Local.dwg");
        File.Delete(drawing.Name);

        await Below("NativeSaveLocal");
        Assert.False(File.Exists(drawing.Name));
        Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();

        Assert.True(File.Exists(drawing.Name));
    }

    /// <summary>
    /// A drawing the cloud saved carries its file URL (DocumentController.SaveFileUrl writes it): opening it fetches the
    /// cloud document into the cache, makes its project the recent one and tells the pages.
    /// </summary>
    [Fact]
    public async Task OpeningACloudDrawingRecognisesItAndTellsThePages()
    {
        var cloud = await PluginCloud.SeedAsync();
        var tower = await cloud.AddFileAsync("Tower.dwg", "dwg");
        var saved = AutoCADSession.NewDrawingFile("Tower.dwg", drawing => drawing.SetVeldalinFileUrl(tower.FileUrl));
        var told = new TaskCompletionSource<bool>();
        var pages = new DocumentHostObject();
        pages.Subscribe("documentsChanged", new Action<object>(_ => told.TrySetResult(true)));

        Application.DocumentManager.Open(saved);

        Assert.Same(told.Task, await Task.WhenAny(told.Task, Task.Delay(10000)));
        Assert.True(CloudDocumentCache.TryGetValue(tower.FileUrl, out var cached));
        Assert.Equal(tower.DownloadUrl, cached.DownloadUrl);
        Assert.Equal(cloud.ProjectId, PluginHost.RecentProject.ProjectId);
        Assert.Equal(tower.FileUrl, (await PluginHost.Document.GetVeldalinFileUrl()).ToString());
    }
}
