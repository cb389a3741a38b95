using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Veldalin.Plugins.Resources;
using Xunit;

namespace Veldalin.Plugins.Revit.Tests;

/// <summary>
/// Issue 10's jobs, each run through the plug-in's own classes down from the highest one that runs here. What sits
/// above (DocumentController, the panes, the button VMs, App) needs PluginHost or WPF.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Export as RVT (job 1) and save to the cloud (job 2): DocumentController.NativeSave's RVT, the file that gets uploaded,
    /// for a local model and for a cloud model (copied from Revit's local cache of it).
    /// </summary>
    [Fact]
    public void SaveRvtCopiesLocalAndCloudModels()
    {
        var local = RevitSession.NewModel("Local.rvt");
        var cloud = RevitSession.UIApplication.OpenAndActivateDocument("Autodesk Docs://Project/Tower.rvt");
        var folder = Directory.CreateTempSubdirectory().FullName;

        Assert.Equal(SaveResult.Success, local.SaveRVT(Path.Combine(folder, "Local.rvt")));
        Assert.Equal(SaveResult.Success, cloud.SaveRVT(Path.Combine(folder, "Tower.rvt")));

        Assert.True(File.Exists(Path.Combine(folder, "Local.rvt")));
        Assert.True(File.Exists(Path.Combine(folder, "Tower.rvt")));
    }

    /// <summary>Link cloud files (job 3): NativeAppend's part after the download, for DWG, IFC and RVT.</summary>
    [Fact]
    public void LinkCreatesLinkTypesAndInstancesFromTheCloudReference()
    {
        var model = RevitSession.NewModel();
        var downloaded = Path.Combine(Path.GetDirectoryName(model.Document.PathName), "Site.dwg");
        File.WriteAllText(downloaded, "dwg");
        ExternalResourceReference Reference(string fileName) => new CloudDocument
        {
            CompanyId = 1, ProjectId = 2, DocumentId = 3, Filename = fileName, CachePath = downloaded,
            DownloadUrl = "http://127.0.0.1/files/3", FileUrl = $"veldalin://docs/v1/1/2/3/{fileName}",
        }.AsExternalResourceReference();

        model.LinkDWG(Reference("Site.dwg"));
        model.LinkIFC(Reference("Structure.ifc"));
        model.LinkRVT(Reference("Tower.rvt"));

        var cad = Assert.Single(new FilteredElementCollector(model.Document).OfType<CADLinkType>());
        Assert.Equal(LinkedFileStatus.Loaded, cad.GetLinkedFileStatus());
        Assert.Single(new FilteredElementCollector(model.Document).OfType<ImportInstance>());
        Assert.Equal(new[] { "Structure.ifc", "Tower.rvt" }, new FilteredElementCollector(model.Document).OfType<RevitLinkInstance>().Select(x => x.Name));
        Assert.True(new VeldalinResourceServer().IsResourceWellFormed(Reference("Tower.rvt")));
    }

    /// <summary>Issues pane camera (job 5): CameraController on the "Veldalin Issues" view.</summary>
    [Fact]
    public async Task CameraControllerReadsTheIssuesViewSnapsItAndSetsItsSectionBox()
    {
        var model = RevitSession.NewModel();
        RevitSession.InTransaction(model.Document, () => new Wall(model.Document, new WallType(model.Document, "Generic")) { BoundingBox = Box(0, 0, 0, 30, 20, 10) });
        var camera = new CameraController();
        // CameraController.SetBcfCamera then sends CameraChangedMessage through PluginHost: its Revit part is called here.
        var given = JsonConvert.DeserializeObject<BcfCamera>("{\"orthogonal_camera\":{\"camera_view_point\":{\"x\":3,\"y\":-1,\"z\":2},\"camera_direction\":{\"x\":0,\"y\":1,\"z\":0},\"camera_up_vector\":{\"x\":0,\"y\":0,\"z\":1},\"view_to_world_scale\":5,\"unit\":\"m\"}}");
        model.GetIssuesView().SetBcfCamera(model, given);

        var read = (await camera.GetBcfCamera()).OrthogonalCamera;
        var snapshot = await camera.GetSnapshot();
        await camera.SetSections(new[] { new BcfClippingPlane { Location = new BcfCoordinate(1.5, 0, 0), Direction = new BcfCoordinate(-1, 0, 0), Unit = "m" } });

        Assert.Equal("Veldalin Issues", model.ActiveView.Name);
        Assert.Equal(new[] { 3.0, -1.0, 2.0 }, read.CameraViewPoint.ToDoubleArray().Select(x => Math.Round(x, 6)));
        Assert.StartsWith("data:image/png;base64,iVBOR", snapshot);
        var view = (View3D)model.ActiveView;
        Assert.True(view.IsSectionBoxActive);
        Assert.Equal(1.5 / 0.3048, view.GetSectionBox().Max.X, 6);
        Assert.Equal(20, view.GetSectionBox().Max.Y);
    }

    /// <summary>Grids, Locations and Insights panes (job 6): what ElementsController gives the pages.</summary>
    [Fact]
    public async Task ElementsControllerListsGridsLevelsRoomsAndBuildingElements()
    {
        var model = RevitSession.NewModel();
        var document = model.Document;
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
        // Its constructor subscribes to PluginHost.ApplicationChanged (to register the element updater): made without it.
        var elements = (ElementsController)RuntimeHelpers.GetUninitializedObject(typeof(ElementsController));

        var grid = Assert.Single(await elements.GetGrids());
        var level = Assert.Single(await elements.GetLevels());
        var room = Assert.Single(await elements.GetRooms());
        elements.OpenSiteDialog();

        Assert.Equal((40.0, 100.0, 50.0), (grid.Curve.End.X, grid.SharedCurve.Start.X, grid.SharedCurve.Start.Y));
        Assert.Equal((12.0, 22.0), (level.Elevation, level.SharedElevation));
        Assert.Equal(("Kitchen", "Level 2"), (room.Name, room.Level.Name));
        Assert.Single(await elements.GetWalls());
        Assert.Equal("900 x 2100", Assert.Single(await elements.GetDoors()).Type);
        Assert.Equal("1200 x 1500", Assert.Single(await elements.GetWindows()).Type);
        Assert.Equal("ID_GEO_MANAGE_LOCATIONS", RevitSession.UIApplication.PostedCommands.Last().Name);
    }

    /// <summary>Ribbon and pane by flag (job 8): what IssuesPane does when coordination-issues turns off, then on.</summary>
    [Fact]
    public void FlagOffHidesTheButtonItsPanelAndThePaneAndFlagOnShowsTheButton()
    {
        var app = RevitSession.UIApplication;
        app.CreateRibbonTab(Strings.RibbonTabName);
        var panel = app.CreateRibbonPanel(Strings.RibbonTabName, Strings.RibbonPanelIssues);
        panel.AddItem(new PushButtonData("buttonIssues", Strings.RibbonButtonIssues, typeof(PluginHost).Assembly.Location, "Veldalin.Plugins.Revit.IssuesButtonVM"));
        app.RegisterDockablePane(IssuesPaneId, Strings.PanelTitleIssues, new Provider());
        app.GetDockablePane(IssuesPaneId).Show();

        app.HideButton(Strings.RibbonTabName, Strings.RibbonPanelIssues, Strings.RibbonButtonIssues);
        app.HidePane(IssuesPaneId);

        Assert.False(panel.Visible);
        Assert.False(app.IsPaneShown(IssuesPaneId));

        app.ShowButton(Strings.RibbonTabName, Strings.RibbonPanelIssues, Strings.RibbonButtonIssues);

        Assert.True(panel.Visible && panel.GetRibbonItem(Strings.RibbonButtonIssues).Visible);
        Assert.False(app.IsPaneShown(IssuesPaneId));
    }

    // IssuesPane.PaneId: IssuesPane itself is a WPF pane provider, which can't load here.
    private static readonly DockablePaneId IssuesPaneId = new(new Guid("db537b95-76ec-4685-8294-ed6bfff81133"));

    private static BoundingBoxXYZ Box(double x0, double y0, double z0, double x1, double y1, double z1) =>
        new() { Min = new XYZ(x0, y0, z0), Max = new XYZ(x1, y1, z1) };

    private sealed class Provider : IDockablePaneProvider
    {
        public void SetupDockablePane(DockablePaneProviderData data)
        {
        }
    }
}
