using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit.Async;
using Veldalin.Tests;
using Xunit;

// The stand-in's Revit session (documents, ribbon, panes, updaters) is one per process, as Revit's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldalin.Plugins.Revit.Tests;

/// <summary>
/// A Revit session on the stand-in with the plug-in started on it, and the API stand-in on the port the plug-in's
/// Development configuration names. App.OnStartup can't run under Mono (it names UIManager, whose dialog field is a WPF
/// window), so its first two steps are taken as it takes them: PluginHost.SetProduct, which builds every module and
/// hands them the application, and RevitTask.Initialize.
/// </summary>
public sealed class RevitSession : IDisposable
{
    public RevitSession()
    {
        Environment.SetEnvironmentVariable("VELDALIN_CREDENTIALS", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        Server = new VeldalinServerProcess(5000);
        MessengerWithoutWpf.Use(typeof(PluginHost).Assembly);
        UIApplication = new UIApplication(new Application());
        var application = new UIControlledApplication(UIApplication);
        PluginHost.SetProduct(application);
        RevitTask.Initialize(application);
    }

    public static UIApplication UIApplication { get; private set; }

    public VeldalinServerProcess Server { get; }

    /// <summary>A new model at a path of its own in the temp folder, open and active in its 3D view.</summary>
    public static UIDocument NewModel(string fileName = "Model.rvt") =>
        UIApplication.OpenAndActivateDocument(Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, fileName));

    public static void InTransaction(Document document, Action action)
    {
        using var transaction = new Transaction(document, "Test");
        transaction.Start();
        action();
        transaction.Commit();
    }

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("revit")]
public class RevitCollection : ICollectionFixture<RevitSession>
{
}
