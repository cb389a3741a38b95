using System.IO.Compression;
using Veldalin.Plugins.AutoCAD;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Veldalin.Plugins.AutoCAD.Tests;

/// <summary>
/// Issue 11's jobs, each run through the plug-in's own classes down from the highest one that runs here: every
/// DocumentController job method starts with UIManager.CloseDialog (WPF), then needs PluginHost.Api.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The start: NETLOAD creates the plug-in's App and runs Initialize, which sets the product; the UI waits for an idle
    /// with the ribbon, which the stand-in can't build here (WPF).
    /// </summary>
    [Fact]
    public void NetloadStartsThePlugin()
    {
        var drawing = AutoCADSession.OpenDrawing("Start.dwg");

        drawing.Editor.Command("NETLOAD", typeof(App).Assembly.Location);

        Assert.Equal("AutoCAD", PluginHost.ProductName);
        Assert.Equal(ProductType.AutoCAD, PluginHost.ProductType);
    }

    /// <summary>
    /// Export (job 1) and save to the cloud (job 2): DocumentController.NativeSave's exports of the active drawing, the files
    /// that get uploaded.
    /// </summary>
    [Fact]
    public void DocumentExtensionsExportTheDrawingInEachFormat()
    {
        var drawing = AutoCADSession.OpenDrawing("Site Plan.dwg");
        Application.SetSystemVariable("BACKGROUNDPLOT", (short)2);
        var name = drawing.Name;
        var folder = Directory.CreateTempSubdirectory().FullName;
        string In(string file) => Path.Combine(folder, file);

        Assert.Equal(SaveResult.Success, drawing.SaveDWG(In("Site Plan.dwg")));
        Assert.Equal(SaveResult.Success, drawing.ExportDWF(In("Site Plan.dwf")));
        Assert.Equal(SaveResult.Success, drawing.ExportDWFx(In("Site Plan.dwfx")));
        Assert.Equal(SaveResult.Success, drawing.ExportPDF(In("Site Plan.pdf")));
        Assert.Equal(SaveResult.Success, drawing.ExportNWC(In("Site Plan.nwc")));

        Assert.Equal(name, drawing.Name);
        Assert.True(File.Exists(In("Site Plan.dwg")));
        Assert.StartsWith("(DWF V06.00)", File.ReadAllText(In("Site Plan.dwf")));
        using (ZipFile.OpenRead(In("Site Plan.dwfx"))) { }
        Assert.StartsWith("%PDF", File.ReadAllText(In("Site Plan.pdf")));
        Assert.StartsWith("NWC Site Plan.dwg", File.ReadAllText(In("Site Plan.nwc")));
        Assert.Equal((short)2, Application.GetSystemVariable("BACKGROUNDPLOT"));
    }

    /// <summary>Save locally (job 3): DocumentController.NativeSaveLocal's SAVEAS, which AutoCAD runs once idle.</summary>
    [Fact]
    public void PostCommandSavesTheDrawingWhenAutoCADIsIdle()
    {
        var drawing = AutoCADSession.OpenDrawing("Local.dwg");
        File.Delete(drawing.Name);

        drawing.PostCommand("_SAVEAS\n");
        Assert.False(File.Exists(drawing.Name));
        Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();

        Assert.True(File.Exists(drawing.Name));
    }

    /// <summary>
    /// Recognise drawings opened from the cloud (job 4): DocumentController follows opened drawings, reads the file URL
    /// the export wrote, and the page hears documentsChanged. Fetching the cloud document and setting the recent project
    /// need PluginHost.Api and PluginHost.RecentProject.
    /// </summary>
    [Fact]
    public async Task OpeningAnExportedDrawingTellsThePageAndItsFileUrlIsRead()
    {
        var exported = AutoCADSession.NewDrawingFile("Tower.dwg", drawing => drawing.SetVeldalinFileUrl("veldalin://docs/v1/1/2/3/Tower.dwg"));
        var controller = new DocumentController();
        var page = new DocumentHostObject();
        var told = new List<string>();
        page.Subscribe("documentsChanged", new Action<object>(_ => told.Add("documentsChanged")));

        Application.DocumentManager.Open(exported);

        Assert.Equal(new[] { "documentsChanged" }, told);
        var url = await controller.GetVeldalinFileUrl();
        Assert.Equal((1L, 2L, 3L, "Tower.dwg"), (url.CompanyId, url.ProjectId, url.FileId, url.Filename));
        page.Dispose();
    }
}
