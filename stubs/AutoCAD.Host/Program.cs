// Stand-in for AutoCAD itself (the program that loads the plug-in): only what AutoCAD does to the Veldalin plug-in. It
// builds its ribbon and application menu, starts with a new drawing, loads Veldalin.Plugins.AutoCAD.dll with NETLOAD
// (which runs the plug-in's IExtensionApplication.Initialize), goes idle, opens a drawing (the path given, else a new
// one), quits (Terminate), and prints what AutoCAD sees of the plug-in: its ribbon, menu and status bar items, and the
// exceptions it throws. Runs under Mono, which has no WPF: the ribbon and menu (WPF types) cannot be built and what the
// plug-in builds with WPF fails where it first touches it; the steps after still run.
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.StatusBar;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

var pluginPath = Path.Combine(AppContext.BaseDirectory, "Veldalin.Plugins.AutoCAD.dll");

// Exceptions the plug-in catches and logs (its log goes to Bugsnag only) are shown as they are thrown.
var step = "";
AppDomain.CurrentDomain.FirstChanceException += (_, e) =>
{
    var trace = Environment.StackTrace;
    if (!trace.Contains("Veldalin.Plugins") || trace.IndexOf("FirstChanceException", StringComparison.Ordinal) != trace.LastIndexOf("FirstChanceException", StringComparison.Ordinal))
        return;
    Console.WriteLine($"    ! {step}: {e.Exception.GetType().Name}: {FirstLine(e.Exception.Message)}");
    if (Environment.GetEnvironmentVariable("HOST_TRACE") is not null)
        Console.WriteLine(trace);
};

Console.WriteLine($"AutoCAD stand-in ({Application.GetSystemVariable("PRODUCT")} {Application.GetSystemVariable("ACADVER")})");
step = "ribbon";
var ribbonBuilt = false;
try
{
    BuildRibbonAndMenu();
    ribbonBuilt = true;
    Console.WriteLine("  ribbon and application menu built");
}
catch (Exception e)
{
    Console.WriteLine($"  ribbon and application menu not built: {Unwrap(e)}");
}

var drawing1 = Application.DocumentManager.Add("acad.dwt");
Console.WriteLine($"  new drawing {drawing1.Name}");

step = "NETLOAD";
Console.WriteLine($"NETLOAD {pluginPath}");
try
{
    // The plug-in's messenger registrations go through WPF types, which Mono lacks: made without them first.
    Veldalin.Tests.MessengerWithoutWpf.Use(Assembly.LoadFrom(pluginPath));
    drawing1.Editor.Command("NETLOAD", pluginPath);
    Console.WriteLine($"  loaded; open drawings: {Application.DocumentManager.Count}");
}
catch (Exception e)
{
    Console.WriteLine($"  failed: {Unwrap(e)}");
    if (e is ReflectionTypeLoadException load)
        foreach (var message in load.LoaderExceptions.Select(x => Unwrap(x)).Distinct().Take(5))
            Console.WriteLine($"    {message}");
    return 1;
}

step = "Idle";
Console.WriteLine("Idle (the plug-in builds its UI once the ribbon exists, then loads its feature flags)");
Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();
await Task.Delay(500);
Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();
PrintUi();

step = "open drawing";
var drawingPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Path.GetTempPath(), "Site Plan.dwg");
if (args.Length == 0)
    Application.DocumentManager.Add("acad.dwt").CloseAndSave(drawingPath);
Console.WriteLine($"Opening {drawingPath}");
var opened = Application.DocumentManager.Open(drawingPath);
await Task.Delay(500);
Console.WriteLine($"  drawing \"{Path.GetFileName(opened.Name)}\" is active: {Application.DocumentManager.MdiActiveDocument == opened}");
PrintUi();

step = "Quit";
Console.WriteLine("Quit (the plug-in's Terminate runs)");
Application.Quit();
Console.WriteLine($"  open drawings: {Application.DocumentManager.Count}");
return 0;

// The host's own items the plug-in looks up: the application menu's Export entry (AcExport) and a Home tab.
[MethodImpl(MethodImplOptions.NoInlining)]
static void BuildRibbonAndMenu()
{
    var ribbon = new RibbonControl();
    ribbon.Tabs.Add(new RibbonTab { Id = "ID_TabHome", Title = "Home" });
    ComponentManager.Ribbon = ribbon;

    var menu = new ApplicationMenu();
    menu.MenuContent.Items.Add(new ApplicationMenuItem { Id = "AcExport", Text = "Export" });
    ComponentManager.ApplicationMenu = menu;
}

void PrintUi()
{
    if (ribbonBuilt)
        PrintRibbonAndMenu();
    else
        Console.WriteLine("  ribbon and application menu: none (not built)");
    var panes = StatusBarService.StatusBar.Panes;
    Console.WriteLine($"  status bar: {panes.Count} pane(s){string.Concat(panes.Select(p => $", {p.GetType().Name}"))}");
}

[MethodImpl(MethodImplOptions.NoInlining)]
static void PrintRibbonAndMenu()
{
    foreach (var tab in ComponentManager.Ribbon.Tabs)
    {
        Console.WriteLine($"  tab \"{tab.Title}\" ({tab.Id})");
        foreach (var panel in tab.Panels)
        {
            Console.WriteLine($"    panel \"{panel.Source.Title}\"");
            foreach (var item in panel.Source.Items)
                Console.WriteLine($"      {item.GetType().Name} \"{item.Text}\"{(item.IsVisible ? "" : " (hidden)")}");
        }
    }
    foreach (var item in ComponentManager.ApplicationMenu.MenuContent.Items.OfType<RibbonMenuItem>())
        Console.WriteLine($"  application menu \"{item.Text}\": {string.Join(", ", item.Items.Select(x => $"{x.Id} \"{x.Text}\""))}");
}

static string Unwrap(Exception e)
{
    while (e is TargetInvocationException or TypeInitializationException && e.InnerException is not null) e = e.InnerException;
    return $"{e.GetType().Name}: {FirstLine(e.Message)}";
}

static string FirstLine(string text) => text.Split('\n')[0].Trim();
