// Stand-in for Revit itself (the program that loads the add-in): only what Revit does to the Veldalin plug-in. It loads
// Veldalin.Plugins.Revit.dll, starts its IExternalApplication with a UIControlledApplication, raises Idling, opens a
// model (the path given, else a new one), changes it, closes, and prints what Revit sees of the plug-in: its ribbon,
// panes, updater, resource servers and the exceptions it throws. It runs under Mono, which has no WPF or WebView2: what
// needs them fails where it first touches them, and the run goes on with the next step.
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;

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
    if (showThrown)
        Console.WriteLine($"    thrown: {e.Exception.GetType().Name}: {FirstLine(e.Exception.Message)}");
};

Console.WriteLine($"Loading {pluginPath}");
var plugin = Assembly.LoadFrom(pluginPath);
// The plug-in's messenger registrations go through WPF types, which Mono lacks: made without them first.
Veldalin.Tests.MessengerWithoutWpf.Use(plugin);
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

var modelPath = args.Length > 0 ? Path.GetFullPath(args[0]) : NewModel();
Console.WriteLine($"Opening {modelPath}");
var uiDocument = uiApplication.OpenAndActivateDocument(modelPath);
await Task.Delay(300);
Console.WriteLine($"  \"{uiDocument.Document.Title}\" is open, active view \"{uiDocument.ActiveView?.Name}\"");
PrintUi();

Console.WriteLine("Adding a wall (Revit runs the registered updaters on commit)");
showThrown = true;
Step("add wall", () => InTransaction(uiDocument.Document, "Add wall", () => new Wall(uiDocument.Document, new WallType(uiDocument.Document, "Generic - 200mm")) { Name = "Wall 1" }));
showThrown = false;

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

string NewModel()
{
    var path = Path.Combine(Path.GetTempPath(), "Tower.rvt");
    var document = application.NewProjectDocument(null);
    document.SaveAs(path);
    document.Close(false);
    return path;
}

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

static string Unwrap(Exception e)
{
    var text = "";
    for (; e is not null; e = e.InnerException)
        if (e is not TargetInvocationException and not AggregateException)
            text += (text.Length == 0 ? "" : " <- ") + $"{e.GetType().Name}: {FirstLine(e.Message)}";
    return text;
}

static string FirstLine(string text) => text.Split('\n')[0].Trim();
