/*
 * Drives the Clash Manager's features against documents that ClashDocument.Open builds from JSON,
 * with many tests first editing that JSON to move clash centres, add tests, groups or viewpoints.
 * Plugins are reached through PluginHost records, clashes are selected through the results tab
 * view model, and private members are invoked by reflection where a dialog would normally call
 * them. Tests share host state such as the model context, the main document, the selection and
 * IsolateRenderer's static fields, so each one sets what it needs and clears the context and
 * selection it used. Behaviour that waits for Idle is triggered with NavisworksHost.RaiseIdle, and
 * the tests that call the API sign in through the fixture and check stored records with
 * ClashDocument.ApiAsync.
 */
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Clash;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;
using Veldalin.Plugins.Navisworks.ClashManager;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.ClashManager.IssueOptions;
using Veldalin.Plugins.Navisworks.ClashManager.Connections;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;
using Veldalin.Plugins.Navisworks.ClashManager.Database;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using Veldalin.Plugins.Navisworks.ClashManager.Isolate;
using Veldalin.Plugins.Navisworks.ClashManager.Orient;
using Veldalin.Plugins.Navisworks.ClashManager.Rename;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using Veldalin.Plugins.Navisworks.ClashManager.Viewpoints;
using Xunit;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>
/// The Clash Manager's jobs on a stand-in document, each from its entry down to its core. Where a window (WPF) sits on
/// the path, the job runs from the view model or class below it, as the window's code joins them.
/// </summary>
[Collection("navisworks")]
public class ClashManagerTests(NavisworksFixture navisworks)
{
    /// <summary>
    /// The cast goes through object so any record type can be requested; it throws at runtime if
    /// the record is not a T.
    /// </summary>
    private static T Plugin<T>(string name) => (T)(object)PluginHost.GetPluginRecord(name);

    /// <summary>
    /// The clash window view model is fetched first, for its effect, before the results tab is
    /// resolved; calling Select with no clashes clears the selection, which tests do before they
    /// end.
    /// </summary>
    private static void Select(params SavedItem[] clashes)
    {
        ClashDetective.GetClashWindowVM();
        ClashDockPane.Resolve<ResultsTabVM>().Select(clashes);
    }

    /// <summary>
    /// The named method must exist as a non-public instance method with a unique name; otherwise
    /// GetMethod returns null or throws.
    /// </summary>
    private static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);

    [Fact]
    public async Task ModelLinkSetsTheContextWhoseProjectPermissionGatesTheTab()
    {
        await navisworks.SignInAsync();
        var document = ClashDocument.Open();
        var guid = document.DocumentInfo.Value.SourceGuid.ToString();
        // Registering a BIM file under the document's source GUID links this document to company
        // 41 and project 43.
        var file = await ClashDocument.ApiAsync(HttpMethod.Post, "bim_files", new { name = "Site.nwd", uuid = guid, company_id = 41, project_id = 43 });
        await ClashDocument.ApiAsync(HttpMethod.Put, "settings/permissions?project_id=43", new
        {
            tools = new[] { new { id = 1, name = "coordination_issues", user_access_level = new { id = 2, name = "Standard" } } },
        });
        var changed = 0;
        var recipient = new object();
        // Counts ModelContextChangedMessage deliveries; UpdateModelContext is not awaited, so the
        // test polls this counter with Until.
        PluginHost.Messenger.Register<object, ModelContextChangedMessage>(recipient, (_, _) => changed++);

        Plugin<App>("Veldalin.Plugins.Navisworks.VeldalinEventWatcher").UpdateModelContext();
        await ClashDocument.Until(() => changed == 1);

        // The context holds company 41, project 43 and the id from the BIM file creation response.
        Assert.Equal((41L, 43L, (long)file["id"]), (PluginHost.CurrentModelCompany, PluginHost.CurrentModelProject, PluginHost.CurrentModelBIMFileId));
        // App's ModelContextChanged handler shows or hides the tab by this level through the WPF dispatcher, which can't
        // run here (App is not registered either: it registers on the first Idle with a ribbon).
        var permissions = await PluginHost.Api.GetProjectPermissions(PluginHost.CurrentModelCompany, PluginHost.CurrentModelProject);
        Assert.Equal("Standard", permissions.Tools.Single(t => t.Name == "coordination_issues").UserAccessLevel.Name);

        // A document no BIM file knows clears the context.
        ClashDocument.Open();
        // The second update, on a document with no matching BIM file, sends a second message and
        // sets the file id back to 0.
        Plugin<App>("Veldalin.Plugins.Navisworks.VeldalinEventWatcher").UpdateModelContext();
        await ClashDocument.Until(() => changed == 2);
        // Unregisters so context changes in later tests do not reach this counter.
        PluginHost.Messenger.UnregisterAll(recipient);
        Assert.Equal(0, PluginHost.CurrentModelBIMFileId);
    }

    [Fact]
    public void HeatMapRanksClusterColoursAndRemovesPublishedData()
    {
        var document = ClashDocument.Open(json =>
        {
            // What a publish left: a tagged result and a "HotSpot 1" test.
            json["clashTests"][0]["results"][0]["name"] = "HotSpot 1 Clash1";
            json["clashTests"].Value<JArray>().Add(new JObject { ["name"] = "HotSpot 1", ["results"] = new JArray() });
        });
        // The heat map button is enabled once a document is open.
        Assert.True(new HeatmapButtonVM().CanExecute());
        var heatMap = ((HeatMapPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO")).HeatMap;

        // HeatMap.ToggleMap below its HeatMapDialog.
        Assert.True(heatMap.ShowMap());

        // Resolved clashes are left out; the two clusters of two clashes over two models are equally hot.
        var ellipses = (List<Ellipse>)typeof(HeatMap).GetField("_heatEllipses", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(heatMap);
        Assert.Equal(new[] { 2, 2 }, ellipses.Select(e => e.NumberOfClashes));
        Assert.Equal(new[] { 1.0, 1.0 }, ellipses.Select(e => e.Hotness));
        // Equal hotness still yields different colours by position: the first cluster is pure red
        // (1, 0, 0) and the second has green at 0.5.
        Assert.Equal((1.0, 0.0, 0.0), (ellipses[0].Color.R, ellipses[0].Color.G, ellipses[0].Color.B));
        Assert.Equal(0.5, ellipses[1].Color.G);
        // Toggling while the map is showing hides it.
        heatMap.ToggleMap();
        Assert.False(heatMap.Showing);

        heatMap.RemoveAllHeatMapPublishedData();
        // Removing the published data deletes the "HotSpot 1" test, leaving only the original
        // test.
        Assert.Equal(new[] { "Ducts vs Beams" }, document.GetClash().TestsData.Tests.Select(t => t.DisplayName));
        // The "HotSpot 1 " tag is also stripped from the result's name, so "Clash1" appears again.
        Assert.Contains(document.Test().Children, c => c.DisplayName == "Clash1");
    }

    [Fact]
    public void ClashEditsReachTheSameClashInOtherTestsOnIdleWhilePropagationIsOn()
    {
        // Main document created, then a document opened whose second test shares Clash4 (the same two items).
        NavisworksHost.SetMainDocument(new Document());
        var document = ClashDocument.Open(json =>
        {
            // The copy of Clash4 (results[3]) gets a new guid, so the second test holds a distinct
            // clash over the same two items.
            var shared = json["clashTests"][0]["results"][3].DeepClone();
            shared["guid"] = Guid.NewGuid().ToString();
            json["clashTests"].Value<JArray>().Add(new JObject { ["name"] = "Ducts vs Beams again", ["results"] = new JArray(shared) });
        });
        var data = document.GetClash().TestsData;
        var (clash, same) = (document.Result("Clash4"), (ClashResult)((ClashTest)data.Tests[1]).Children[0]);

        data.TestsEditResultStatus(clash, ClashResultStatus.Approved);
        data.TestsEditResultAssignedTo(clash, "Bob");
        // Both edits reach the copy only when Idle is raised; Clash3, which has no copy, stays
        // New.
        NavisworksHost.RaiseIdle();
        Assert.Equal((ClashResultStatus.Approved, "Bob"), (same.Status, same.AssignedTo.DisplayName));
        Assert.Equal(ClashResultStatus.New, document.Result("Clash3").Status);

        // Switched off in the settings: the next edit stays where it was made.
        new SettingsViewModel { NotifyUserOfSave = false, CloseActionSuccess = () => { }, PropagateClashChanges = false }.SaveSettingsCommand.Execute(null);
        data.TestsEditResultStatus(clash, ClashResultStatus.Resolved);
        NavisworksHost.RaiseIdle();
        // The copy keeps Approved, so the Resolved edit did not cross over.
        Assert.Equal(ClashResultStatus.Approved, same.Status);
    }

    [Fact]
    public void PublishedHotSpotCopiesFollowEditsOnIdle()
    {
        var document = ClashDocument.Open();
        var heatMap = ((HeatMapPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO")).HeatMap;
        // HeatMap.ToggleMap, the view's overlay pass, then HeatMapClickHandler: each below its dialog. Publishing
        // pauses propagation and resumes it.
        Assert.True(heatMap.ShowMap());
        document.ActiveView.RenderOverlay();
        heatMap.Publish();
        heatMap.ToggleMap();
        // EndsWith finds Clash4 whether or not publishing prefixed its name.
        var clash = document.Test().Children.OfType<ClashResult>().Single(c => c.DisplayName.EndsWith("Clash4"));
        // The copy is taken from the hot-spot tests that Publish created.
        var copy = HeatMap.GetHotSpotClashTests().SelectMany(t => t.Children).OfType<ClashResult>().Single(c => c.DisplayName.EndsWith("Clash4"));

        document.GetClash().TestsData.TestsEditResultStatus(clash, ClashResultStatus.Approved);
        NavisworksHost.RaiseIdle();
        // The copy follows the edit on Idle, which shows propagation was resumed after Publish.
        Assert.Equal(ClashResultStatus.Approved, copy.Status);
    }

    [Fact]
    public void IsolateItemsAndClashSetASectionBoxAndRestoreTheClipping()
    {
        var document = ClashDocument.Open();
        var view = document.ActiveView;
        // The clipping planes come back as a JSON string, so equality compares the whole setting.
        var before = view.GetClippingPlanes();
        document.CurrentSelection.CopyFrom(new[] { document.Item("Duct 1") });

        IsolateRenderer.ToggleIsolateItems();
        Assert.True(IsolateRenderer.isShowing);
        Assert.Equal("items", IsolateRenderer.currentlyIsolating);
        // The section box is fitted to the selected item's bounding box, compared to six decimal
        // places.
        Assert.Equal(document.Item("Duct 1").BoundingBox().Min.X, IsolateRenderer.boundingBox.Min.X, 6);
        Assert.NotEqual(before, view.GetClippingPlanes());
        IsolateRenderer.ToggleHandleVisibility();
        Assert.False(IsolateRenderer.showHandles);
        IsolateRenderer.ZoomToBox();
        IsolateRenderer.ToggleIsolateItems();
        Assert.False(IsolateRenderer.isShowing);
        // Ending the isolation restores exactly the planes saved before it began.
        Assert.Equal(before, view.GetClippingPlanes());

        Select(document.Result("Clash3"));
        IsolateRenderer.ToggleIsolateClash();
        Assert.Equal("clash", IsolateRenderer.currentlyIsolating);
        // Isolating a clash uses the clash's own bounding box rather than its items'.
        Assert.Equal(document.Result("Clash3").BoundingBox.Max.X, IsolateRenderer.boundingBox.Max.X, 6);
        // The box follows the clash selected next in the results.
        Select(document.Result("Clash5"));
        Assert.Equal(document.Result("Clash5").BoundingBox.Max.X, IsolateRenderer.boundingBox.Max.X, 6);
        IsolateRenderer.ToggleIsolateClash();
        Assert.False(IsolateRenderer.isShowing);
        // Clears the selection so the next test starts without one.
        Select();
    }

    [Fact]
    public void OrientShowsTheSelectionInPlanAndReverts()
    {
        // Gives the fourth child of the first model's root a box from x 39.8 to 40.2, y −0.2 to
        // 0.2 and z 5 to 5.5.
        var document = ClashDocument.Open(json => json["models"][0]["root"]["children"][3]["box"] = new JArray(39.8, -0.2, 5, 40.2, 0.2, 5.5));
        // A model context is set before the button is checked and cleared at the end.
        PluginHost.SetModelContext(1, 2, 3);
        // A copy of the starting viewpoint, kept to check the projection after reverting.
        var before = document.CurrentViewpoint.CreateCopy();
        document.CurrentSelection.CopyFrom(new[] { document.Item("Duct 2") });
        var button = new OrientButtonVM();
        Assert.True(button.CanExecute());

        button.ItemClick();
        var orient = (OrientPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient", "DORDENO");
        Assert.True(orient.IsShowing);
        Assert.Equal(ViewpointProjection.Orthographic, document.CurrentViewpoint.Value.Projection);
        // Distance is the negated elevation of the cut level: −4 for L2 at 4 m here and −8 for L3
        // at 8 m below, the same elevations the area test reads.
        Assert.Contains("\"Distance\":-4", document.ActiveView.GetClippingPlanes());
        // Models other than the selected item's have their root hidden while the view is oriented.
        Assert.True(document.Item("Beam 1").Model.RootItem.IsHidden);
        Assert.False(document.Item("Duct 2").Model.RootItem.IsHidden);

        // A second click reverts: the projection returns to the saved one and the hidden model
        // shows again.
        button.ItemClick();
        Assert.False(orient.IsShowing);
        Assert.Equal(before.Projection, document.CurrentViewpoint.Value.Projection);
        Assert.False(document.Item("Beam 1").Model.RootItem.IsHidden);

        // Given arrow points, the cut still sits at the level above the highest item (Beam 4 at 5 m: L3).
        orient.OrientFunctions.ShowModelItemInPlan(new ModelItemCollection { document.Item("Beam 4") }, new List<Point3D> { new Point3D(40, 0, 5) });
        Assert.Contains("\"Distance\":-8", document.ActiveView.GetClippingPlanes());
        // Restores the viewpoint the explicit call changed, then clears the context.
        orient.OrientFunctions.RevertToViewpoint();
        PluginHost.ClearModelContext();
    }

    [Fact]
    public void RenameAppliesTheTemplateToTheSelectedClashesAndStoresTheNumber()
    {
        var document = ClashDocument.Open();
        Select(document.Result("Clash1"), document.Result("Clash4"));
        Assert.True(new RenameButtonVM().CanExecute());
        var closed = false;

        var vm = new RenameViewModel { CloseAction = () => closed = true };
        // Numbers are assigned in selection order; Clash1 has no assignment, so its name ends with
        // "-", and Clash4's is Ann.
        vm.ClashNaming = "{TestName}-{#}-{Level}-{Gridline1}/{Gridline2}-{Assignment}";
        vm.ApplyCommand.Execute(null);

        // A successful Apply closes the dialog through CloseAction.
        Assert.True(closed);
        // Only the two selected results are renamed; the others keep their names.
        Assert.Equal(new[] { "Ducts vs Beams-1-L1-1/A-", "Clash2", "Clash3", "Ducts vs Beams-2-L1-2/A-Ann", "Clash5" }, document.Test().Children.Select(c => c.DisplayName));
        // The highest number used, 2, is stored in the distill settings for that test, so later
        // numbering can continue past it.
        Assert.Equal(2, DistillUtil.GetClashTestSetting("Ducts vs Beams", DistillUtil.GetDistillSettingsFromNavisworkDatabase()).MaxNumberUsed);
        Select();
    }

    [Fact]
    public void ActivateClashShowsItsSavedViewpointElseLooksDownOnIt()
    {
        // Gives Clash4 a saved viewpoint positioned at (5, 6, 7).
        var document = ClashDocument.Open(json => json["clashTests"][0]["results"][3]["viewpoint"] = new JObject { ["Position"] = new JArray(5, 6, 7) });

        // ClashDetective.ActivateClash below its ActivateResultsTab (the Results tab is a WPF control).
        Assert.True(ClashDetective.ActivateClashDetective());
        Assert.True(ClashDetective.ShowClash(document.Result("Clash4").Guid));
        Assert.Equal(new Point3D(5, 6, 7), document.CurrentViewpoint.Value.Position);
        Assert.True(ClashDetective.ShowClash(document.Result("Clash3").Guid));
        // Clash3 has no saved viewpoint, so the camera is placed above it at (20, 0, 12.4).
        Assert.Equal(new Point3D(20, 0, 12.4), document.CurrentViewpoint.Value.Position);
    }

    [Fact]
    public void ViewpointsMakesFoldersByStatusAndKeepsItsSettings()
    {
        var document = ClashDocument.Open();
        ClashDetective.GetClashWindowVM();
        // The view model's constructor measures the screen (WinForms, needs a display); the rest runs as constructed.
        var vm = (ViewpointsViewModel)FormatterServices.GetUninitializedObject(typeof(ViewpointsViewModel));
        vm.ClashTestViewModels = (System.ComponentModel.BindingList<ClashTestViewModel>)Call(vm, "ConvertModelToViewModel");
        Call(vm, "LoadViewpointSettings");
        vm.GroupBy = "Status";
        // With resolved clashes excluded, no "Resolved" folder is created.
        vm.IncludeResolved = false;

        ((Task)Call(vm, "CreateViewpointsForTestsAsync", vm.ClashTestViewModels.ToList(), "Creating Viewpoints")).GetAwaiter().GetResult();
        Call(vm, "SaveViewpointSettings");

        // One top-level "Clashes ..." folder holds one subfolder per status.
        var folder = (FolderItem)document.SavedViewpoints.RootItem.Children.Single();
        Assert.StartsWith("Clashes ", folder.DisplayName);
        var byStatus = folder.Children.Cast<FolderItem>().ToDictionary(f => f.DisplayName, f => f.Children.Select(v => v.DisplayName).OrderBy(n => n).ToArray());
        Assert.Equal(new[] { "Clash1", "Clash2", "Clash3" }, byStatus["New"]);
        Assert.Equal(new[] { "Clash4" }, byStatus["Active"]);
        Assert.False(byStatus.ContainsKey("Resolved"));

        // A second uninitialized instance reads back GroupBy and IncludeResolved, so the settings
        // are stored outside the view model.
        var again = (ViewpointsViewModel)FormatterServices.GetUninitializedObject(typeof(ViewpointsViewModel));
        Call(again, "LoadViewpointSettings");
        Assert.Equal(("Status", false), (again.GroupBy, again.IncludeResolved));
    }

    [Fact]
    public async Task CreateIssueFromClashMakesTheIssueAndLinksIt()
    {
        await navisworks.SignInAsync();
        var document = ClashDocument.Open();
        // Company 51, project 53 and BIM model 57; the issue's bim_model_id is checked against 57
        // below.
        PluginHost.SetModelContext(51, 53, 57);
        Select(document.Result("Clash4"));
        Assert.True(new CreateIssueFromClashButtonVM().CanExecute());

        // IssueOptionsDialog's Create, below its warning box (WPF), with the options the dialog gives.
        var vm = new IssueOptionsViewModel { ClashList = new List<SavedItem> { document.Result("Clash4") }, ClashTest = document.Test(), IssueName = "Clash4" };
        // CreateIssues returns the number of issues created.
        Assert.Equal(1, await vm.CreateIssues());

        var link = new LinkedClashDb().ReadAll().Single().Value;
        // The link records the clash's name, its status as an int, and its assignee as they were
        // at creation.
        Assert.Equal(("Clash4", (int)ClashResultStatus.Active, "Ann"), (link.NavisName, link.NavisStatus, link.NavisAssignment));
        var stored = (await ClashDocument.ApiAsync(HttpMethod.Get, "projects/53/coordination_issues")).Single(i => (long)i["id"] == link.VeldalinId);
        Assert.Equal(("Clash4", "open", 57L), ((string)stored["title"], (string)stored["status"], (long)stored["bim_model_id"]));
        // The issue's origin id is the clash's GUID, which ties it back to the clash.
        Assert.Equal(document.Result("Clash4").Guid.ToString(), (string)stored["origin"]["origin_id"]);
        Assert.NotNull(stored["viewpoints"][0]["camera_data"]);
        var snapshot = (string)stored["viewpoints"][0]["snapshot_upload_uuid"];
        // The viewpoint's snapshot upload must have reached the completed status.
        Assert.Equal("completed", (string)(await ClashDocument.ApiAsync(HttpMethod.Get, $"projects/53/uploads/{snapshot}"))["status"]);
        PluginHost.ClearModelContext();
        Select();
    }

    [Fact]
    public async Task SyncAppliesChangesBothWaysAndIgnoreKeepsBoth()
    {
        await navisworks.SignInAsync();
        var document = ClashDocument.Open();
        PluginHost.SetModelContext(61, 63, 67);
        var clashes = new List<SavedItem> { document.Result("Clash1"), document.Result("Clash2"), document.Result("Clash3") };
        // Creates one issue for each of Clash1 to Clash3 in project 63; the links then map each
        // clash name to its issue id.
        await new IssueOptionsViewModel { ClashList = clashes, ClashTest = document.Test(), IssueName = "Multiple" }.CreateIssues();
        var issue = new LinkedClashDb().ReadAll().ToDictionary(l => l.Value.NavisName, l => l.Value.VeldalinId);
        // Navisworks: Clash1 approved. Veldalin: issue 2 renamed, issue 3 closed.
        document.GetClash().TestsData.TestsEditResultStatus(document.Result("Clash1"), ClashResultStatus.Approved);
        await ClashDocument.ApiAsync(new HttpMethod("PATCH"), $"projects/63/coordination_issues/{issue["Clash2"]}", new { title = "Beam clash" });
        await ClashDocument.ApiAsync(new HttpMethod("PATCH"), $"projects/63/coordination_issues/{issue["Clash3"]}", new { status = "closed" });

        var vm = new SyncIssuesViewModel();
        // The candidates load asynchronously, so the test waits until all three linked issues are
        // listed.
        await ClashDocument.Until(() => vm.IssuesThatCouldSync.Count == 3);
        var changes = vm.IssuesThatCouldSync.ToDictionary(x => x.Name, x => x.PendingChange.DisplayText);
        // Each side's change becomes a pending change on the other side: the approval closes the
        // issue, the new title renames the clash, and the closed issue approves the clash.
        Assert.Equal("Veldalin -> Close", changes["Clash1"]);
        Assert.Equal("Navis -> Change clash name to Beam clash", changes["Clash2"]);
        Assert.Equal("Navis -> Approved", changes["Clash3"]);

        // Only Clash1 and Clash2 are synced; Clash3 is left for Ignore.
        vm.IssuesThatCouldSync.Where(x => x.Name != "Clash3").ToList().ForEach(x => x.IsSelected = true);
        vm.SyncCommand.Execute(null);
        // Synced items leave the list, so one remains.
        await ClashDocument.Until(() => vm.IssuesThatCouldSync.Count == 1);
        vm.AllItemsAreChecked = true;
        // Ignore drops the remaining item without applying it: Clash3 stays New while its link
        // takes the issue's closed status.
        vm.IgnoreCommand.Execute(null);
        await ClashDocument.Until(() => vm.IssuesThatCouldSync.Count == 0);

        var issues = (await ClashDocument.ApiAsync(HttpMethod.Get, "projects/63/coordination_issues")).ToDictionary(i => (long)i["id"]);
        Assert.Equal("closed", (string)issues[issue["Clash1"]]["status"]);
        // Clash2 now carries the issue's title.
        Assert.NotNull(document.Result("Beam clash"));
        Assert.Equal(ClashResultStatus.New, document.Result("Clash3").Status);
        Assert.Equal("closed", new LinkedClashDb().ReadAll().Single(l => l.Value.VeldalinId == issue["Clash3"]).Value.VeldalinStatus);
        PluginHost.ClearModelContext();
    }

    [Fact]
    public void AreasAreCreatedListedEditedAndDeletedOnTheCurrentLevel()
    {
        ClashDocument.Open();
        Assert.True(new CreateAreaButtonVM().CanExecute());
        var level = new GridLevelSelection { CloseAction = () => { } };
        level.CurrentLevel = "L2";
        level.SaveCommand.Execute(null);
        // Choosing L2 sets the current elevation to 4.
        Assert.Equal(4, AreasInfo.Instance.CurrentLevelElevation);

        // What EditAreaDialog saves for the polygon AreaInput closed.
        var square = new[] { (-5, -5), (5, -5), (5, 5), (-5, 5), (-5, -5) }.Select(p => new SimplePoint3D(p.Item1, p.Item2, 0)).ToList();
        var create = new AreaViewModel(new KeyValuePair<int, AreaRect>(-1, new AreaRect { Name = "Zone A", World3DPointList = square, LevelFrom = "L1", GridSystem = "Grid A" }));
        // A new area's upper level defaults to the unbounded label.
        Assert.Equal("HIGHEST BOUND (+∞)", create.LevelTo);
        create.LevelTo = "L3";
        create.UpdateCommand.Execute(null);

        var list = new AreaListViewModel();
        var area = Assert.Single(list.areaList);
        // L1 and L3 are stored as elevations 0 and 8.
        Assert.Equal(("Zone A", 0.0, 8.0), (area.AreaRect.Value.Name, area.AreaRect.Value.LevelFromElevation, area.AreaRect.Value.LevelToElevation));
        // The point (1, 1, 2) lies inside the square and between 0 and 8, so it hits Zone A.
        Assert.Equal("Zone A", AreasInfo.Instance.GetIntersectArea(new Point3D(1, 1, 2)).Name);

        area.AreaRect.Value.Name = "Zone B";
        area.UpdateAreaData();
        // A fresh list view model sees the renamed area, so UpdateAreaData persisted it.
        Assert.Equal("Zone B", Assert.Single(new AreaListViewModel().areaList).AreaRect.Value.Name);

        area.DeleteCommand.Execute(null);
        Assert.Empty(list.areaList);
        // Deleting removes the area from both the view model's list and AreasInfo.
        Assert.Empty(AreasInfo.Instance.AreaRectList);
    }

    [Fact]
    public void SettingsMigrateTheOldTableOnceAndSaveToTheSettingsTable()
    {
        ClashDocument.Open();
        var db = new NavisworksDb();
        // Builds the old "Settings" table, with every column as text, and below it one row for
        // Site.nwd bound through parameters @p0 to @p15.
        db.CreateTable("Settings", "CREATE TABLE Settings(federated_model_name TEXT, floor_plan_direction TEXT, heat_map_include_new TEXT, heat_map_include_active TEXT, heat_map_include_reviewed TEXT, heat_map_include_approved TEXT, heat_map_number_of_hotspots TEXT, distill_global_maximum TEXT, extract_resolved_clashes TEXT, distill_insert_comment TEXT, set_names_to_persist TEXT, prepend_hotspot_numbers TEXT, heat_map_create_clash_tests TEXT, heat_map_create_viewpoint TEXT, distill_group_naming TEXT, heat_map_tests_to_include TEXT)");
        var values = new object[] { "Site.nwd", "East", "1", "0", "1", "1", "7", "5", "True", "0", "[]", "1", "1", "0", "Zone {#}", "[]" };
        db.AddRow("Settings", "INSERT INTO Settings VALUES (" + string.Join(",", values.Select((_, i) => "@p" + i)) + ")",
            values.Select((v, i) => new SqlParameter { ParameterName = "@p" + i, Value = v }).ToList());

        var vm = new SettingsViewModel { NotifyUserOfSave = false };
        // The new view model reads the old row: heat_map_include_active "0" becomes false, and the
        // hot-spot count stays the string "7".
        Assert.Equal(("East", "7", "Zone {#}", false), (vm.FloorPlanDirection, vm.HeatMapNumberOfHotSpots, vm.ClashNaming, vm.HeatMapIncludeActive));
        // Reading the old row also drops the old table, so it is migrated only once.
        Assert.False(db.CheckIfExist("Settings"));

        var saved = false;
        vm.CloseActionSuccess = () => saved = true;
        vm.HeatMapNumberOfHotSpots = "12";
        vm.SaveSettingsCommand.Execute(null);

        Assert.True(saved);
        // The saved value is read back as the integer 12 from the settings model and as "12" by a
        // new view model.
        Assert.Equal(12, SettingsModel.GetSettingsForActiveModel().HeatMapNumberOfHotSpots);
        Assert.Equal("12", new SettingsViewModel().HeatMapNumberOfHotSpots);
    }

    [Fact]
    public void SettingsOpenOnADocumentNotYetSaved()
    {
        // A model appended to a new document, which has no file name until it is saved.
        NavisworksHost.SetMainDocument(new Document());
        var model = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".nwc");
        // A temporary .nwc file is appended to a new document that has never been saved.
        File.WriteAllText(model, "Level 1");
        Assert.True(Application.MainDocument.TryAppendFile(model));
        Assert.True(new ClashSettingsButtonVM().CanExecute());

        // The dialog's view model loads the defaults (saving then stops at its "Unsaved Model" message).
        var vm = new SettingsViewModel();
        // The defaults are North, 10 hot spots and propagation on.
        Assert.Equal(("North", "10", true), (vm.FloorPlanDirection, vm.HeatMapNumberOfHotSpots, vm.PropagateClashChanges));
    }

    [Fact]
    public void DistillGroupsWithinTheSliderDistanceAndNumbersPastExistingGroups()
    {
        var document = ClashDocument.Open(json =>
        {
            var results = (JArray)json["clashTests"][0]["results"];
            // Clash2's centre moves to x 4.0 and Clash3's to x 8.1, each measured against
            // Clash1's.
            results[1]["center"][0] = 4.0;
            results[2]["center"][0] = 8.1;
            // An approved group (kept as it is) named with a number further on.
            results.Add(new JObject { ["name"] = "Group 7", ["group"] = true, ["status"] = "Approved", ["results"] = new JArray(results[4].DeepClone()) });
            // Clash5 is removed from the top level once its copy sits inside the approved Group 7.
            results[4].Remove();
        });
        Assert.True(new DistillButtonVM().CanExecute());
        var test = document.Test();

        // DistillDialog's Distill click (a WPF window) for the ticked test: the distiller's steps it runs.
        var distiller = new Distiller(test.DisplayName, new DistillSettings.ClashTestSettings(test.DisplayName));
        var cache = new Dictionary<SelectionSet, ModelItemCollection>();
        // The cache is passed by ref and reused by the second distillation below.
        var distillate = distiller.Distill(distiller.ClassifyTestResults(test), out var max, ref cache);
        // CopyDistillateToClashDetective returns the test now held by the document.
        Assert.Same(distiller.CopyDistillateToClashDetective(test, distillate), document.Test());

        // 4 m apart is within the 4 m buffer; 4.1 m is not. New groups are numbered past "Group 7" (from one past 7 + 1).
        var groups = document.Test().Children.OfType<ClashResultGroup>().ToDictionary(g => g.DisplayName, g => g.Children.Select(c => c.DisplayName).OrderBy(n => n).ToArray());
        Assert.Equal(new[] { "Clash5" }, groups["Group 7"]);
        Assert.Equal(new[] { "Clash1", "Clash2" }, groups["Group 9"]);
        Assert.Equal(new[] { "Clash3" }, groups["Group 10"]);
        Assert.Equal(new[] { "Clash4" }, groups["Group 11"]);
        // The three new groups take 9, 10 and 11, and max reports the last number used, 11.
        Assert.Equal(11, max);

        // Grouping is transitive: clashes each 4 m from the next make one group.
        document = ClashDocument.Open(json =>
        {
            var results = (JArray)json["clashTests"][0]["results"];
            for (var i = 1; i < 4; i++)
                results[i]["center"][0] = 4.0 * i;
        });
        test = document.Test();
        distiller = new Distiller(test.DisplayName, new DistillSettings.ClashTestSettings(test.DisplayName));
        distiller.CopyDistillateToClashDetective(test, distiller.Distill(distiller.ClassifyTestResults(test), out max, ref cache));
        var chain = document.Test().Children.OfType<ClashResultGroup>().Single(g => g.Children.Any(c => c.DisplayName == "Clash1"));
        Assert.Equal(new[] { "Clash1", "Clash2", "Clash3", "Clash4" }, chain.Children.Select(c => c.DisplayName).OrderBy(n => n));
    }

    [Fact]
    public void TemplateTagsNameSelectionsItemsAndTheLevelBelow()
    {
        var document = ClashDocument.Open();
        var test = document.Test();
        var clash = document.Result("Clash4");
        var settings = new SettingsModel { DistillGroupNaming = "{SelectionA}/{SelectionB} {Item2Name} {Level} {Assignment}" };
        // The number is passed by ref and only changes when the template contains {#}.
        var number = 5;
        string Name(double z)
        {
            // Only Clash4's height changes; x stays at 20.4 and y at 0.
            clash.Center = new Point3D(20.4, 0, z);
            return TemplateReplacement.ReplaceTemplateTags(settings, ref number, clash, document.Grids.ActiveSystem,
                ClashManagerUtils.ExpandClashSelection(test.SelectionA), ClashManagerUtils.ExpandClashSelection(test.SelectionB),
                test.DisplayName, new List<ClashResultWorkingCopy> { new(clash, test) }, false);
        }

        // The level is the highest at or below the centre of the clashes' box (the items reach 2.8).
        Assert.Equal("Duct 2/Beam 3 Beam 3 L1 Ann", Name(2.4));
        // At z 6 the level below is L2 at 4 m; with no {#} tag the number stays 5.
        Assert.Equal("Duct 2/Beam 3 Beam 3 L2 Ann", Name(6));
        Assert.Equal(5, number);
        settings.DistillGroupNaming = "Group {#}";
        // With {#} the number is advanced to 6 and then used in the name.
        Assert.Equal("Group 6", Name(2.4));
        Assert.Equal(6, number);
    }

    [Fact]
    public void SyncDecidesEachSideWhenBothChanged()
    {
        // Builds a status record whose previous clash status is stored as an int.
        IssueStatusToSync Status(ClashResultStatus previousClash, ClashResultStatus clash, string previousIssue, string issue) =>
            new() { PreviousClashStatus = (int)previousClash, CurrentClashStatus = clash, PreviousVeldalinStatus = previousIssue, CurrentVeldalinStatus = issue };

        // Approved in Navisworks while the issue went to review: the issue is closed, the clash stays approved.
        Assert.Equal("Veldalin -> Close", Status(ClashResultStatus.New, ClashResultStatus.Approved, "open", "ready_for_review").PendingChange.DisplayText);
        // Reviewed in Navisworks while the issue is open: the issue goes to review.
        Assert.Equal("Veldalin -> Ready for review", Status(ClashResultStatus.Active, ClashResultStatus.Reviewed, "open", "open").PendingChange.DisplayText);
        // A resolved clash is never reopened from Veldalin.
        Assert.Equal(ClashResultStatus.Resolved, Status(ClashResultStatus.Resolved, ClashResultStatus.Resolved, "closed", "open").PendingClashStatus);
        // Reopened in Navisworks: the closed issue is opened again.
        var reopened = Status(ClashResultStatus.Approved, ClashResultStatus.Active, "closed", "closed").PendingChange;
        Assert.Equal(("Veldalin -> Open", "Clash was unapproved in Navisworks"), (reopened.DisplayText, reopened.Reason));
        // Both names changed: the issue's name wins.
        var names = new IssueNameToSync { PreviousClashName = "A", CurrentClashName = "B", PreviousVeldalinName = "A", CurrentVeldalinName = "C" };
        // Navisworks as the change type means the change is applied to the clash, here its name
        // becoming C.
        Assert.Equal((TypeOfChange.Navisworks, "C"), (names.PendingChange.ChangeType, names.PendingClashName));
        var assignees = new IssueAssigneeToSync { PreviousClashAssignee = "", CurrentClashAssignee = "", PreviousVeldalinAssignee = "", CurrentVeldalinAssignee = "" };
        // With every assignee empty, nothing changed on either side.
        Assert.Equal(TypeOfChange.None, assignees.PendingChange.ChangeType);
    }

    [Fact]
    public void TablesComeBackFromTheirBackupAndAreNotWrittenWithoutAFile()
    {
        ClashDocument.Open();
        var settingsDb = new SettingsDb();
        // Stores one settings row for Site.nwd with 3 hot spots.
        settingsDb.ReplaceAll(new[] { new SettingsModel { FederatedModelName = "Site.nwd", HeatMapNumberOfHotSpots = 3 } });

        // The document's table is lost (e.g. the file was saved by a copy that had not stored it): the backup restores it.
        new NavisworksDb().DropTable("FlyPaper_Settings_Table");
        // A new SettingsDb instance is used, so nothing held by settingsDb answers the read.
        Assert.Equal(3, Assert.Single(new SettingsDb().ReadAll()).Value.HeatMapNumberOfHotSpots);
        // Emptied on purpose: the backup is emptied too, so nothing comes back.
        Assert.True(settingsDb.ReplaceAll(Array.Empty<SettingsModel>()));
        Assert.Empty(new SettingsDb().ReadAll());

        NavisworksHost.SetMainDocument(new Document());
        // On a new document that has never been saved, ReplaceAll writes nothing and returns
        // false.
        Assert.False(new SettingsDb().ReplaceAll(new[] { new SettingsModel() }));
        Assert.Empty(new SettingsDb().ReadAll());
    }
}
