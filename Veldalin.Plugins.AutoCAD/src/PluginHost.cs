using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Web.WebView2.Core;
using Veldalin.Plugins.AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Veldalin.Plugins;

/// <summary>
/// The plugin's modules, one instance of each for the AutoCAD session, all built from the same
/// plugin configuration.
/// </summary>
internal static class PluginHost
{
    public static ApiManager Api { get; }
    public static CameraController Camera { get; }
    public static DocumentController Document { get; }
    public static FeatureFlagManager FeatureFlags { get; }
    public static Logger Log { get; }
    public static IMessenger Messenger { get; }
    public static string PluginVersion { get; }
    public static RecentProjectManager RecentProject { get; }
    public static SessionManager Session { get; }
    public static UpdateManager UpdateManager { get; }

    /// <summary>
    /// If any step throws, the catch writes to the Windows event log and leaves the remaining
    /// properties null.
    /// </summary>
    static PluginHost()
    {
        try
        {
            PluginVersion = typeof(PluginHost).Assembly.GetName().Version?.ToString() ?? string.Empty;

            // The path is relative to the plugin assembly, two directories up, and must be set
            // before any WebView2 environment is created.
            CoreWebView2Environment.SetLoaderDllFolderPath(Path.Combine(AssemblyLoader.AssemblyPath, @"..\..\WebView\runtimes\win-x64\native"));

            var config = LoadConfig();

            // The Logger comes first because later modules may log during construction.
            Log = new Logger(config.Bugsnag, PluginVersion);
            Messenger = WeakReferenceMessenger.Default;
            VeldalinUriBuilder.Initialize(config.Veldalin.UIServiceUrl);

            FeatureFlags = new FeatureFlagManager(config.LaunchDarkly, Log, Messenger);
            UpdateManager = new UpdateManager();

            // Api must exist before RecentProject and Session, which take it as a dependency.
            Api = new ApiManager(config.Veldalin, Messenger);
            RecentProject = new RecentProjectManager(Api, Messenger);
            Session = new SessionManager(Api, Messenger);

            Camera = new CameraController();
            // Needs AutoCAD's document manager, so the plugin must be loaded into a running AutoCAD.
            Document = new DocumentController();
        }
        catch (Exception ex)
        {
            using var eventLog = new EventLog("Application") { Source = "Application" };

            eventLog.WriteEntry(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
            throw;
        }
    }

    public static string? ProductName { get; private set; }
    public static ProductType ProductType => ProductType.AutoCAD;
    public static string? ProductVersion { get; private set; }

    /// <summary>
    /// Takes the product name and version from AutoCAD's system variables, e.g. "AutoCAD" and
    /// "25.0s".
    /// </summary>
    public static void SetProduct()
    {
        ProductName = Convert.ToString(Application.GetSystemVariable("PRODUCT"));
        ProductVersion = Convert.ToString(Application.GetSystemVariable("ACADVER"));

        Messenger.Send(new ProductChangedMessage());
    }

    private static PluginConfig LoadConfig()
    {
#if DEBUG
        return PluginConfig.Load(PluginEnvironment.Development);
#else
        return PluginConfig.Load(PluginEnvironment.Production);
#endif
    }
}
