// Stand-in for Revit itself (the program that loads the add-in): only what Revit does to the Veldalin plug-in. It loads
// Veldalin.Plugins.Revit.dll, starts its IExternalApplication with a UIControlledApplication, raises Idling, opens a
// model the plug-in exported (it carries the plug-in's file URL), changes the model and moves the camera through the
// pages' host objects, and prints what the plug-in did. Then it calls the Revit-bound code below the plug-in's
// controllers directly (issues view, BCF camera, elements). It runs on Linux, which has no WPF, WebView2, Windows event
// log or named wait handles: what needs them fails where it first touches them, and the run goes on with the next step.
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using Newtonsoft.Json;

// The add-in id the manifest (.addin) gives: the plug-in's own ApplicationId.
var addInId = new Guid("6029751b-3d83-4369-a08a-e5b9f579bd3a");
var pluginPath = Path.Combine(AppContext.BaseDirectory, "Veldalin.Plugins.Revit.dll");

var application = new Application();
var uiApplication = new UIApplication(application) { ActiveAddInId = new AddInId(addInId) };
var controlledApplication = new UIControlledApplication(uiApplication);

Console.WriteLine($"Revit stand-in ({application.VersionName} {application.VersionBuild})");
// Revit's File menu has an Export item (Autodesk.Windows, which needs WPF: made apart so that its failure stays there).
object exportMenu = null;
Step("File menu", () => exportMenu = NewExportMenu());

// The plug-in logs only to Bugsnag (not sent from a development build), so the exceptions it throws are shown here.
var showThrown = false;
AppDomain.CurrentDomain.FirstChanceException += (_, e) =>
{
    if (showThrown && new System.Diagnostics.StackTrace(1).GetFrames().Any(f => f.GetMethod()?.DeclaringType?.Namespace?.StartsWith("Veldalin.Plugins") == true))
        Console.WriteLine($"    thrown: {e.Exception.GetType().Name}: {FirstLine(e.Exception.Message)}");
};

Console.WriteLine($"Loading {pluginPath}");
var plugin = Assembly.LoadFrom(pluginPath);
var appType = plugin.GetType("Veldalin.Plugins.Revit.App", throwOnError: true);
Console.WriteLine($"  external application {appType.FullName}, transaction mode {appType.GetCustomAttribute<TransactionAttribute>()?.Mode}");
var app = (IExternalApplication)Activator.CreateInstance(appType);

Console.WriteLine("OnStartup");
showThrown = true;
Step("OnStartup", () => Console.WriteLine($"  result: {app.OnStartup(controlledApplication)}"));
showThrown = false;
PrintUi();

Console.WriteLine("Idling (the plug-in loads its feature flags on the first one)");
Step("Idling", uiApplication.RaiseIdling);
await Task.Delay(300);

// A model the plug-in exported carries its cloud file URL in extensible storage, written by the plug-in itself
// (DocumentExtensions.SetFileUrl, as its export does). Opening it again is how the plug-in recognises it.
var fileUrl = "veldalin://docs/v1/1/2/3/Tower.rvt";
var modelPath = Path.Combine(Path.GetTempPath(), "Tower.rvt");
Console.WriteLine($"Writing {modelPath} with the file URL {fileUrl}");
Step("write model", () =>
{
    var exported = new UIDocument(application.NewProjectDocument(null));
    Internal("Veldalin.Plugins.Revit.DocumentExtensions", "SetFileUrl", exported, fileUrl);
    exported.Document.SaveAs(modelPath);
    exported.Document.Close(false);
});

Console.WriteLine($"Opening {modelPath}");
var uiDocument = uiApplication.OpenAndActivateDocument(modelPath);
await Task.Delay(300);
Console.WriteLine($"  \"{uiDocument.Document.Title}\" is open, active view \"{uiDocument.ActiveView?.Name}\"");
await StepAsync("recognise", async () =>
{
    var controller = plugin.GetType("Veldalin.Plugins.PluginHost", true).GetProperty("Document").GetValue(null);
    var url = await (dynamic)controller.GetType().GetMethod("GetVeldalinFileUrl").Invoke(controller, null);
    Console.WriteLine($"  the plug-in's DocumentController reads the file URL {url?.ToString() ?? "(none)"}");
});
PrintUi();

// The pages' host objects are plain classes: they are subscribed to here as a page does.
Console.WriteLine("Host objects, subscribed as the web pages subscribe");
var published = new List<string>();
var elements = NewHostObject("ElementsHostObject", "elementsChanged");
var camera = NewHostObject("CameraHostObject", "cameraChanged");
NewHostObject("DocumentHostObject", "documentsChanged");

Console.WriteLine("Adding a wall (Revit runs the registered updaters on commit)");
var document = uiDocument.Document;
Step("add wall", () => InTransaction(document, "Add wall", () => new Wall(document, new WallType(document, "Generic - 200mm")) { Name = "Wall 1" }));
Console.WriteLine($"  the pages were told: {Published()}");
if (elements is not null)
    await StepAsync("elements.GetWalls", async () => Console.WriteLine($"  elements.GetWalls() = {await (Task<string>)elements.GetType().GetMethod("GetWalls").Invoke(elements, null)}"));
if (camera is not null)
{
    await StepAsync("camera.SetPosition", () => (Task)camera.GetType().GetMethod("SetPosition").Invoke(camera, new object[] { 1.0, 1.0, -1.0 }));
    Console.WriteLine($"  after camera.SetPosition the pages were told: {Published()}");
}

// Below the controllers: the Revit-bound code the camera and elements host objects reach, called directly.
Console.WriteLine("Below the controllers (the Revit-bound code the pages' calls reach)");
Step("shared coordinates", () => InTransaction(document, "Set shared coordinates", () =>
    document.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, new ProjectPosition(100, 50, 10, Math.PI / 6))));
Console.WriteLine("  project position: 100 ft east, 50 ft north, 10 ft up, turned 30 degrees");
Step("issues view and BCF camera", () =>
{
    var view = (View3D)Internal("Veldalin.Plugins.Revit.DocumentExtensions", "GetIssuesView", uiDocument);
    Console.WriteLine($"  issues view: \"{view?.Name}\" (id {view?.Id})");
    var bcfCameraType = plugin.GetType("Veldalin.Plugins.BcfCamera", true);
    var given = JsonConvert.DeserializeObject("{\"orthogonal_camera\":{\"camera_view_point\":{\"x\":12,\"y\":-4,\"z\":3},\"camera_direction\":{\"x\":-1,\"y\":0,\"z\":0},\"camera_up_vector\":{\"x\":0,\"y\":0,\"z\":1},\"view_to_world_scale\":8,\"unit\":\"m\"}}", bcfCameraType);
    Console.WriteLine($"  set BCF camera: {JsonConvert.SerializeObject(given)}");
    Internal("Veldalin.Plugins.Revit.ViewExtensions", "SetBcfCamera", view, uiDocument, given);
    Console.WriteLine($"  view now: origin {view.Origin}, direction {view.ViewDirection}");
    Console.WriteLine($"  read BCF camera: {JsonConvert.SerializeObject(Internal("Veldalin.Plugins.Revit.ViewExtensions", "ToBcfCamera", view, uiDocument))}");
});
Step("elements", () =>
{
    var findElements = plugin.GetType("Veldalin.Plugins.Revit.DocumentExtensions", true).GetMethods(BindingFlags.Public | BindingFlags.Static)
        .First(m => m.Name == "FindElements" && m.GetParameters()[0].ParameterType == typeof(Document)).MakeGenericMethod(typeof(Wall));
    var walls = ((IEnumerable<Wall>)findElements.Invoke(null, new object[] { document, null, null })).ToList();
    var bimElementType = plugin.GetType("Veldalin.Plugins.BimElement", true);
    Console.WriteLine($"  walls as the elements page gets them: {JsonConvert.SerializeObject(walls.Select(w => Activator.CreateInstance(bimElementType, w)))}");
});

Console.WriteLine("OnShutdown");
Step("OnShutdown", () => Console.WriteLine($"  result: {app.OnShutdown(controlledApplication)}"));
return 0;

void PrintUi()
{
    Console.WriteLine("  what the plug-in has added to Revit:");
    if (exportMenu is not null)
        Console.WriteLine($"    File > Export menu: {ExportMenuItems(exportMenu)}");
    foreach (var tab in UIFramework.RevitRibbonControl.RibbonControl.Tabs)
    {
        var panels = tab.Id == "Insert" ? new List<RibbonPanel>() : uiApplication.GetRibbonPanels(tab.Name);
        Console.WriteLine($"    ribbon tab \"{tab.Name}\"{(tab.Id == "Insert" ? " (Revit's own)" : "")}");
        foreach (var panel in panels)
        {
            Console.WriteLine($"      panel \"{panel.Name}\"{(panel.Visible ? "" : " (hidden)")}");
            foreach (var item in panel.GetItems())
                Console.WriteLine($"        button \"{item.ItemText}\" runs {(item as PushButton)?.ClassName}{(item.Visible ? "" : " (hidden)")}");
        }
    }
    foreach (var (name, id) in new[] { ("Grids", "4c33ddcd-d784-4d46-a6ad-6cd957de9521"), ("Insights", "6234d891-5964-4399-a36f-094bde99f52f"), ("Issues", "db537b95-76ec-4685-8294-ed6bfff81133"), ("Locations", "7354ff78-d512-41f4-8209-599f603c2d67") })
    {
        var paneId = new DockablePaneId(new Guid(id));
        Console.WriteLine($"    dockable pane {name}: {(DockablePane.PaneIsRegistered(paneId) ? $"registered as \"{uiApplication.GetDockablePane(paneId).GetTitle()}\"" : "not registered")}");
    }
    var updaterId = new UpdaterId(uiApplication.ActiveAddInId, new Guid("2fa98d00-4cb3-4739-aae5-6c1a63e7f679"));
    Console.WriteLine($"    element updater: {(UpdaterRegistry.IsUpdaterRegistered(updaterId) ? "registered" : "not registered")}");
    var servers = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService).GetRegisteredServerIds();
    Console.WriteLine($"    external resource servers: {(servers.Count == 0 ? "none" : string.Join(", ", servers))}");
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static object NewExportMenu()
{
    var menu = new Autodesk.Windows.ApplicationMenuItem { Id = "ID_EXPORT", Text = "Export" };
    Autodesk.Windows.ComponentManager.ApplicationMenu = new Autodesk.Windows.ApplicationMenu();
    Autodesk.Windows.ComponentManager.ApplicationMenu.MenuContent.Items.Add(menu);
    return menu;
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static string ExportMenuItems(object menu) =>
    ((Autodesk.Windows.ApplicationMenuItem)menu).Items is { Count: > 0 } items ? string.Join(", ", items.Select(x => $"\"{x.Text}\" ({x.Id})")) : "nothing added";

object NewHostObject(string typeName, string eventName)
{
    try
    {
        var hostObject = Activator.CreateInstance(plugin.GetType("Veldalin.Plugins." + typeName, true));
        hostObject.GetType().GetMethod("Subscribe").Invoke(hostObject, new object[] { eventName, new Action<object>(_ => published.Add(eventName)) });
        Console.WriteLine($"  {typeName}: subscribed to {eventName}");
        return hostObject;
    }
    catch (Exception e)
    {
        Console.WriteLine($"  {typeName}: stops: {Unwrap(e)}");
        return null;
    }
}

string Published()
{
    var text = published.Count == 0 ? "nothing" : string.Join(", ", published);
    published.Clear();
    return text;
}

object Internal(string typeName, string methodName, params object[] arguments) =>
    plugin.GetType(typeName, true).GetMethods(BindingFlags.Public | BindingFlags.Static)
        .First(m => m.Name == methodName && m.GetParameters().Length == arguments.Length && !m.IsGenericMethod
                    && m.GetParameters().Zip(arguments).All(p => p.Second is null || p.First.ParameterType.IsInstanceOfType(p.Second)))
        .Invoke(null, arguments);

static void InTransaction(Document document, string name, Action action)
{
    using var transaction = new Transaction(document, name);
    transaction.Start();
    action();
    transaction.Commit();
}

static void Step(string name, Action action)
{
    try { action(); }
    catch (Exception e) { Console.WriteLine($"  {name} stops: {Unwrap(e)}"); }
}

static async Task StepAsync(string name, Func<Task> action)
{
    try { await action(); }
    catch (Exception e) { Console.WriteLine($"  {name} stops: {Unwrap(e)}"); }
}

static string Unwrap(Exception e)
{
    var text = "";
    for (; e is not null; e = e.InnerException)
        if (e is not TargetInvocationException and not AggregateException)
            text += (text.Length == 0 ? "" : " <- ") + $"{e.GetType().Name}: {FirstLine(e.Message)}";
    return text;
}

static string FirstLine(string text) => text.Split('\n')[0].Trim();
