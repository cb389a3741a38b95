using Autodesk.Revit.UI;
using Microsoft.Web.WebView2.Core;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Revit;
using System.Diagnostics;

namespace Veldalin.Plugins
{
    // This class provides a central location to access all primary modules.
    // All of these instances are configured to be single instances throughout
    // the lifetime of the application and all modules share the same instance
    // of the plugin configuration.
    internal static class PluginHost
    {
        public const string DeveloperId = "PRCR";
        public const string DownloadPluginsUrl = "https://support.veldalin.com/faq/what-is-the-veldalin-plugin-and-what-is-it-used-for";

        public static readonly Guid ApplicationId = Guid.Parse("6029751b-3d83-4369-a08a-e5b9f579bd3a");

        public static ApiManager Api { get; }
        public static CameraController Camera { get; }
        public static DocumentController Document { get; }
        public static ElementsController Elements { get; }
        public static FeatureFlagManager FeatureFlags { get; }
        public static Logger Log { get; }
        public static IMessenger Messenger { get; }
        public static string PluginVersion { get; }
        public static RecentProjectManager RecentProject { get; }
        public static SessionManager Session { get; }
        public static UpdateManager UpdateManager { get; }

        /// <summary>
        /// If any step throws, the catch writes to the Windows event log and rethrows, so later
        /// use of the class fails with a type initialization error.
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
                Document = new DocumentController();
                Elements = new ElementsController();
            }
            catch (Exception ex)
            {
                using var eventLog = new EventLog("Application") { Source = "Application" };

                eventLog.WriteEntry(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                throw;
            }
        }

        public static event EventHandler<UIApplication?>? ApplicationChanged;

        /// <summary>
        /// Shows the login dialog when not authenticated, and still returns false without waiting
        /// for the dialog's result.
        /// </summary>
        public static async Task<bool> EnsureLoggedIn()
        {
            var isAuthenticated = await Api.IsAuthenticated().ConfigureAwait(false);
            
            if (isAuthenticated)
            {
                return true;
            }

            UIManager.ShowLoginDialog();

            return isAuthenticated;
        }

        private static PluginConfig LoadConfig()
        {
#if DEBUG
            return PluginConfig.Load(PluginEnvironment.Development);
#else
            return PluginConfig.Load(PluginEnvironment.Production);
#endif
        }

        // Assigns the plugin product properties and raises the ApplicationChanged event.
        public static void SetProduct(UIControlledApplication application)
        {
            ProductName = application.ControlledApplication.VersionName;
            ProductVersion = application.ControlledApplication.VersionBuild;
            
            Messenger.Send(new ProductChangedMessage());

            // The sender is null because the event is raised from a static context.
            ApplicationChanged?.Invoke(null, application.GetUIApplication());
        }

        public static string? ProductName { get; private set; }
        public static ProductType ProductType => ProductType.Revit;
        public static string? ProductVersion { get; private set; }
    }
}
