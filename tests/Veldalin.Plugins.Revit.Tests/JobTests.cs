using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veldalin.Tests;
using Xunit;
using static Veldalin.Tests.DocumentSteps;

namespace Veldalin.Plugins.Revit.Tests;

/// <summary>
/// The plug-in's jobs through PluginHost on the Revit and API stand-ins. DocumentController's public job methods
/// (ExportFile, SaveFile, SaveLocal, AppendFiles) start by closing the dialog through UIManager, which Mono can't load (its
/// dialog field is a WPF window): those jobs run from the controller's step below that call.
/// </summary>
[Collection("revit")]
public class JobTests
{
    /// <summary>
    /// A model the cloud saved carries its file URL (DocumentController.SaveFileUrl writes it): opening it fetches the
    /// cloud document into the cache, makes its project the recent one and tells the pages.
    /// </summary>
    [Fact]
    public async Task OpeningACloudModelRecognisesItAndTellsThePages()
    {
        var cloud = await PluginCloud.SeedAsync();
        var tower = await cloud.AddFileAsync("Tower.rvt", "rvt");
        var path = Path.Combine(Path.GetDirectoryName(RevitSession.NewModel().Document.PathName), "Tower.rvt");
        var saved = new UIDocument(RevitSession.UIApplication.Application.NewProjectDocument(null));
        saved.SetFileUrl(tower.FileUrl);
        saved.Document.SaveAs(path);
        saved.Document.Close(false);
        var told = new TaskCompletionSource<bool>();
        var pages = new DocumentHostObject();
        pages.Subscribe("documentsChanged", new Action<object>(_ => told.TrySetResult(true)));

        var opened = RevitSession.UIApplication.OpenAndActivateDocument(path);

        Assert.Same(told.Task, await Task.WhenAny(told.Task, Task.Delay(10000)));
        Assert.True(CloudDocumentCache.TryGetValue(tower.FileUrl, out var cached));
        Assert.Equal(tower.DownloadUrl, cached.DownloadUrl);
        Assert.Equal(cloud.ProjectId, PluginHost.RecentProject.ProjectId);
        Assert.Equal(tower.FileUrl, (await PluginHost.Document.GetVeldalinFileUrl()).ToString());
    }

    /// <summary>
    /// Export and save to the cloud: DocumentController.NativeSave writes the file that gets uploaded, in the format its
    /// extension names; a cloud model's RVT is copied from Revit's local cache of it.
    /// </summary>
    [Fact]
    public async Task NativeSaveWritesIfcNwcAndRvtAndNoOtherFormat()
    {
        RevitSession.NewModel("Tower.rvt");
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        foreach (var file in new[] { "Tower.ifc", "Tower.nwc", "Tower.rvt" })
        {
            Assert.Equal(SaveResult.Success, await Below<SaveResult>("NativeSave", Path.Combine(folder, file), new SaveSettings()));
            Assert.True(File.Exists(Path.Combine(folder, file)));
        }
        Assert.Equal(SaveResult.NotImplemented, await Below<SaveResult>("NativeSave", Path.Combine(folder, "Tower.dwg"), new SaveSettings()));

        RevitSession.UIApplication.OpenAndActivateDocument("Autodesk Docs://Project/Annex.rvt");
        Assert.Equal(SaveResult.Success, await Below<SaveResult>("NativeSave", Path.Combine(folder, "Annex.rvt"), new SaveSettings()));
        Assert.True(File.Exists(Path.Combine(folder, "Annex.rvt")));
    }

    /// <summary>
    /// Link cloud files: DocumentController.NativeAppend downloads each file and links it; the host loads each link
    /// through the plug-in's resource server (VeldalinResourceServer.LoadResource), which App.OnStartup registers when the
    /// link flag is on at start-up.
    /// </summary>
    [Fact]
    public async Task LinkingCloudFilesDownloadsAndLinksThemThroughTheResourceServer()
    {
        var cloud = await PluginCloud.SeedAsync();
        var files = new[] { await cloud.AddFileAsync("Site.dwg", "dwg"), await cloud.AddFileAsync("Structure.ifc", "ifc"), await cloud.AddFileAsync("Annex.rvt", "rvt") };
        var service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService);
        if (service.GetServer(VeldalinResourceServer.ServerId) is null)
            service.AddServer(new VeldalinResourceServer());
        var model = RevitSession.NewModel();

        await Below("NativeAppend", files.AsEnumerable());

        var cad = Assert.Single(new FilteredElementCollector(model.Document).OfType<CADLinkType>());
        Assert.Equal(LinkedFileStatus.Loaded, cad.GetLinkedFileStatus());
        Assert.Single(new FilteredElementCollector(model.Document).OfType<ImportInstance>());
        Assert.Equal(new[] { "Structure.ifc", "Annex.rvt" }, new FilteredElementCollector(model.Document).OfType<RevitLinkInstance>().Select(x => x.Name));
        Assert.All(new FilteredElementCollector(model.Document).OfType<RevitLinkType>(), x => Assert.Equal(LinkedFileStatus.Loaded, x.GetLinkedFileStatus()));
        Assert.Equal("rvt", File.ReadAllText(Path.Combine(Path.GetTempPath(), "Annex.rvt")));
    }

    /// <summary>
    /// The issues pane's camera: CameraController sets the "Veldalin Issues" view from a BCF camera and tells the pages,
    /// reads it back, snaps it and sets its section box.
    /// </summary>
    [Fact]
    public async Task IssuesCameraSetsTheIssuesViewAndTellsThePages()
    {
        var model = RevitSession.NewModel();
        RevitSession.InTransaction(model.Document, () => new Wall(model.Document, new WallType(model.Document, "Generic")) { BoundingBox = Box(0, 0, 0, 30, 20, 10) });
        var told = 0;
        new CameraHostObject().Subscribe("cameraChanged", new Action<object>(_ => told++));
        var given = JsonConvert.DeserializeObject<BcfCamera>("{\"orthogonal_camera\":{\"camera_view_point\":{\"x\":3,\"y\":-1,\"z\":2},\"camera_direction\":{\"x\":0,\"y\":1,\"z\":0},\"camera_up_vector\":{\"x\":0,\"y\":0,\"z\":1},\"view_to_world_scale\":5,\"unit\":\"m\"}}");

        await PluginHost.Camera.SetBcfCamera(given);
        var read = (await PluginHost.Camera.GetBcfCamera()).OrthogonalCamera;
        var snapshot = await PluginHost.Camera.GetSnapshot();
        await PluginHost.Camera.SetSections(new[] { new BcfClippingPlane { Location = new BcfCoordinate(1.5, 0, 0), Direction = new BcfCoordinate(-1, 0, 0), Unit = "m" } });

        Assert.Equal(1, told);
        Assert.Equal("Veldalin Issues", model.ActiveView.Name);
        Assert.Equal(new[] { 3.0, -1.0, 2.0 }, read.CameraViewPoint.ToDoubleArray().Select(x => Math.Round(x, 6)));
        Assert.StartsWith("data:image/png;base64,iVBOR", snapshot);
        var view = (View3D)model.ActiveView;
        Assert.True(view.IsSectionBoxActive);
        Assert.Equal(1.5 / 0.3048, view.GetSectionBox().Max.X, 6);
        Assert.Equal(20, view.GetSectionBox().Max.Y);

        // The look-at direction turns the camera where it stands; the position moves it and keeps that direction.
        await PluginHost.Camera.SetLookAt(1, 0, 0);
        await PluginHost.Camera.SetPosition(4, 5, 6);
        Assert.Equal(new[] { 4.0, 5.0, 6.0 }, (await PluginHost.Camera.GetPosition()).ToDoubleArray());
        var forward = view.GetOrientation().ForwardDirection;
        Assert.Equal((1.0, 0.0, 0.0), (forward.X, forward.Y, forward.Z));
    }

    /// <summary>
    /// Grids, Locations and Insights panes: what ElementsController gives the pages, and the element updater it registers
    /// when the application is handed over, which tells the pages of each change.
    /// </summary>
    [Fact]
    public async Task ElementsControllerListsTheModelAndItsUpdaterTellsThePagesOfChanges()
    {
        var model = RevitSession.NewModel();
        var document = model.Document;
        var told = 0;
        new ElementsHostObject().Subscribe("elementsChanged", new Action<object>(_ => told++));
        RevitSession.InTransaction(document, () =>
        {
            document.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, new ProjectPosition(100, 50, 10, 0));
            var level = new Level(document, 12) { Name = "Level 2" };
            new Grid(document, Line.CreateBound(XYZ.Zero, new XYZ(40, 0, 0))) { Name = "A" };
            new Room(document, level) { Name = "Kitchen" };
            new Wall(document, new WallType(document, "Generic - 200mm"));
            new FamilyInstance(document, BuiltInCategory.OST_Doors, new FamilySymbol(document, "Door", "900 x 2100"));
            new FamilyInstance(document, BuiltInCategory.OST_Windows, new FamilySymbol(document, "Window", "1200 x 1500"));
        });
        var elements = PluginHost.Elements;

        var grid = Assert.Single(await elements.GetGrids());
        var level = Assert.Single(await elements.GetLevels());
        var room = Assert.Single(await elements.GetRooms());
        elements.OpenSiteDialog();

        Assert.Equal(1, told);
        Assert.Equal((40.0, 100.0, 50.0), (grid.Curve.End.X, grid.SharedCurve.Start.X, grid.SharedCurve.Start.Y));
        Assert.Equal((12.0, 22.0), (level.Elevation, level.SharedElevation));
        Assert.Equal(("Kitchen", "Level 2"), (room.Name, room.Level.Name));
        Assert.Single(await elements.GetWalls());
        Assert.Equal("900 x 2100", Assert.Single(await elements.GetDoors()).Type);
        Assert.Equal("1200 x 1500", Assert.Single(await elements.GetWindows()).Type);
        Assert.Equal("ID_GEO_MANAGE_LOCATIONS", RevitSession.UIApplication.PostedCommands.Last().Name);
    }

    /// <summary>The exports' failures end in their catches, which log through PluginHost and give Error.</summary>
    [Fact]
    public void ExportsThatThrowGiveError()
    {
        var model = RevitSession.NewModel();
        var missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Tower");

        Assert.Equal(SaveResult.Error, model.ExportIFC(missing + ".ifc", new SaveSettings()));
        Assert.Equal(SaveResult.Error, model.ExportNWC(missing + ".nwc", new SaveSettings()));
        Assert.Equal(SaveResult.Error, model.SaveRVT(missing + ".rvt"));
    }

    private static BoundingBoxXYZ Box(double x0, double y0, double z0, double x1, double y1, double z1) =>
        new() { Min = new XYZ(x0, y0, z0), Max = new XYZ(x1, y1, z1) };
}
