using Autodesk.AutoCAD.ApplicationServices;
using Veldalin.Tests;
using Xunit;

// The stand-in's AutoCAD session (its document manager, system variables) is one per process, as AutoCAD's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldalin.Plugins.AutoCAD.Tests;

/// <summary>
/// The plug-in as loaded here. PluginHost builds Log, Messenger, FeatureFlags and UpdateManager, then stops at ApiManager
/// (its credential store creates a named wait handle, which .NET on Linux lacks): Api, RecentProject, Session, Camera and
/// Document stay null, so the jobs are run from the plug-in's classes below them.
/// </summary>
public static class AutoCADSession
{
    static AutoCADSession()
    {
        MessengerWithoutWpf.Use(typeof(PluginHost).Assembly);
        _ = PluginHost.Messenger;
    }

    /// <summary>A new drawing, prepared and saved to a folder of its own; returns its path.</summary>
    public static string NewDrawingFile(string fileName, Action<Document> prepare = null)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, fileName);
        var drawing = Application.DocumentManager.Add("acad.dwt");
        prepare?.Invoke(drawing);
        drawing.CloseAndSave(path);
        return path;
    }

    public static Document OpenDrawing(string fileName) => Application.DocumentManager.Open(NewDrawingFile(fileName));
}
