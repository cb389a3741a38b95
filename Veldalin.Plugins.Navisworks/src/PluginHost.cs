using Autodesk.Navisworks.Api.Plugins;
using Microsoft.Web.WebView2.Core;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Navisworks;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins
{
    // This class provides a central location to access all primary modules.
    // All of these instances are configured to be single instances throughout
    // the lifetime of the application and all modules share the same instance
    // of the plugin configuration.
    internal static class PluginHost
    {
        public const string DeveloperId = "PRCR";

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

        /// <summary>Folder of the Clash Manager's settings and table backups, shared by all users of the machine.</summary>
        public static string SherlockCommonAppData { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Veldalin", "Sherlock");

        /// <summary>The Veldalin company, project and BIM file the open model is linked to; zero when it is not linked.</summary>
        public static long CurrentModelCompany { get; private set; }
        public static long CurrentModelProject { get; private set; }
        public static long CurrentModelBIMFileId { get; private set; }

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
                Document = new DocumentController();
            }
            catch (Exception ex)
            {
                using var eventLog = new EventLog("Application") { Source = "Application" };

                eventLog.WriteEntry(ex.Message + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
                throw;
            }
        }

        public static string ProductName => "Navisworks";
        public static ProductType ProductType => ProductType.Navisworks;

        /// <summary>The version of the Navisworks API the plug-in runs in.</summary>
        public static string ProductVersion => typeof(Application).Assembly.GetName().Version?.ToString();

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

        /// <summary>
        /// The loaded plug-in with the id "name.domain" (just "name" for an empty domain), loading it on first use; null
        /// when Navisworks has no such plug-in. The plug-ins declare two developer ids and the callers do not always name
        /// the declared one, so a plug-in of that name under another developer id is taken too.
        /// </summary>
        public static Plugin GetPluginRecord(string name, string domain = DeveloperId)
        {
            var plugins = Application.Plugins;
            var record = plugins.FindPlugin(string.IsNullOrEmpty(domain) ? name : $"{name}.{domain}")
                ?? plugins.PluginRecords.FirstOrDefault(r => r.Name == name);

            if (record == null)
            {
                return null;
            }

            if (!record.IsLoaded)
            {
                record.LoadPlugin();
            }

            return record.LoadedPlugin;
        }

        public static void SetModelContext(long companyId, long projectId, long bimFileId)
        {
            CurrentModelCompany = companyId;
            CurrentModelProject = projectId;
            CurrentModelBIMFileId = bimFileId;

            Messenger.Send(new ModelContextChangedMessage());
        }

        public static void ClearModelContext() => SetModelContext(0, 0, 0);

        private static PluginConfig LoadConfig()
        {
#if DEBUG
            return PluginConfig.Load(PluginEnvironment.Development);
#else
            return PluginConfig.Load(PluginEnvironment.Production);
#endif
        }
    }
}
