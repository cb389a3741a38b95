using Autodesk.AutoCAD.ApplicationServices;
using Veldalin.Tests;
using Xunit;

// The stand-in's AutoCAD session (its document manager, system variables) is one per process, as AutoCAD's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldalin.Plugins.AutoCAD.Tests;

/// <summary>
/// An AutoCAD session on the stand-in, with the API stand-in on the port the plug-in's Development configuration names
/// and the Credential Manager stand-in's store in a folder of its own.
/// </summary>
public sealed class AutoCADSession : IDisposable
{
    public AutoCADSession()
    {
        Environment.SetEnvironmentVariable("VELDALIN_CREDENTIALS", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        Server = new VeldalinServerProcess(5000);
        MessengerWithoutWpf.Use(typeof(PluginHost).Assembly);
    }

    public VeldalinServerProcess Server { get; }

    /// <summary>A new drawing, prepared and saved to a folder of its own; returns its path.</summary>
    public static string NewDrawingFile(string fileName, Action<Document> prepare = null)
    {
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, fileName);
        var drawing = Application.DocumentManager.Add("acad.dwt");
        prepare?.Invoke(drawing);
        drawing.CloseAndSave(path);
        return path;
    }

    public static Document OpenDrawing(string fileName) => Application.DocumentManager.Open(NewDrawingFile(fileName));

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("autocad")]
public class AutoCADCollection : ICollectionFixture<AutoCADSession>
{
}
