using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit.Async;
using Xunit;

// The stand-in's Revit session (documents, ribbon, panes, updaters) is one per process, as Revit's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldalin.Plugins.Revit.Tests;

/// <summary>
/// A Revit session on the stand-in with RevitTask started on it, as App.OnStartup starts it. App.OnStartup itself and
/// everything that reaches PluginHost can't run here: PluginHost's static constructor fails on Linux (a named wait
/// handle in ApiManager's credential store, then the Windows event log in its catch).
/// </summary>
public static class RevitSession
{
    static RevitSession()
    {
        UIApplication = new UIApplication(new Application());
        RevitTask.Initialize(new UIControlledApplication(UIApplication));
    }

    public static UIApplication UIApplication { get; }

    /// <summary>A new model at a path of its own in the temp folder, open and active in its 3D view.</summary>
    public static UIDocument NewModel(string fileName = "Model.rvt") =>
        UIApplication.OpenAndActivateDocument(Path.Combine(Directory.CreateTempSubdirectory().FullName, fileName));

    public static void InTransaction(Document document, Action action)
    {
        using var transaction = new Transaction(document, "Test");
        transaction.Start();
        action();
        transaction.Commit();
    }
}
