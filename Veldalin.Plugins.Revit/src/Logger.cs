/*
 * Routes logging through Serilog's static logger, whose sink sends events to Bugsnag. The Logger
 * constructor builds that pipeline once, enriched with product type and plugin version.
 * BugsnagMiddleware.BeforeNotify attaches the signed-in user and product details to each report
 * before it is sent. The instance methods are thin wrappers over Serilog's static Log at four
 * levels, each taking either an exception or a message template.
 */
using Bugsnag;
using Serilog;

namespace Veldalin.Plugins
{
    internal static class BugsnagMiddleware
    {
        public static void BeforeNotify(Bugsnag.Payload.Report report)
        {
            // There may be no user before login, and then the report carries no user data.
            var user = PluginHost.Session.User;

            if (user is not null)
            {
                report.Event.User = new Bugsnag.Payload.User
                {
                    Id = $"{user.Id}",
                    Email = user.Login,
                    Name = user.Name
                };
            }

            // ProductName and ProductVersion stay null until PluginHost.SetProduct has run, so
            // early reports send them empty.
            report.Event.Metadata.Add("product", new
            {
                pluginVersion = PluginHost.PluginVersion,
                name = PluginHost.ProductName,
                type = Enum.GetName(typeof(ProductType), PluginHost.ProductType),
                version = PluginHost.ProductVersion
            });
        }
    }

    internal class Logger
    {
        public Logger(BugsnagConfig bugsnagConfig, string pluginVersion)
        {
            // A Verbose minimum lets every event reach the sink, and the sink's own
            // MinimumLogLevel decides what is sent. PluginHost.PluginVersion is read while
            // PluginHost's static constructor runs, after that value was assigned.
            var loggerConfig = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .Enrich.WithProperty("Product", Enum.GetName(typeof(ProductType), PluginHost.ProductType))
                .Enrich.WithProperty("Version", PluginHost.PluginVersion);

            var bugsnagConfiguration = new Bugsnag.Configuration
            {
                ApiKey = bugsnagConfig.ApiKey,
                AppVersion = pluginVersion,
                AutoCaptureSessions = bugsnagConfig.AutoCaptureSessions,
                AutoNotify = bugsnagConfig.AutoNotify,
                NotifyReleaseStages = bugsnagConfig.NotifyReleaseStages,
                ProjectNamespaces = bugsnagConfig.ProjectNamespaces,
                ReleaseStage = bugsnagConfig.ReleaseStage
            };

            // The endpoint is overridden only when one is configured; otherwise the library's
            // default is used.
            if (!string.IsNullOrEmpty(bugsnagConfig.Endpoint))
            {
                bugsnagConfiguration.Endpoint = new Uri(bugsnagConfig.Endpoint);
            }

            // NOTE: Since the logger config is being configured manually here and the logger is being
            // assigned to the static logger property, logger configuration is not able to be
            // defined in an external appsettings.json file, etc. because the static logger is the only
            // used configuration.

            Serilog.Log.Logger = loggerConfig.WriteTo.Bugsnag(bugsnagConfiguration, bugsnagConfig.MinimumLogLevel, null, BugsnagMiddleware.BeforeNotify).CreateLogger();
        }

        public void Error(Exception ex, params object[] propertyValues)
        {
            // The exception's message becomes the message template, so any braces in it are read
            // as placeholders filled from propertyValues. The same holds for the other exception
            // overloads.
            Serilog.Log.Error(ex, ex.Message, propertyValues);
        }

        public void Error(string message, params object[] propertyValues)
        {
            Serilog.Log.Error(message, propertyValues);
        }

        public void Info(Exception ex, params object[] propertyValues)
        {
            Serilog.Log.Information(ex, ex.Message, propertyValues);
        }

        public void Info(string message, params object[] propertyValues)
        {
            Serilog.Log.Information(message, propertyValues);
        }

        public void Debug(Exception ex, params object[] propertyValues)
        {
            Serilog.Log.Debug(ex, ex.Message, propertyValues);
        }

        public void Debug(string message, params object[] propertyValues)
        {
            Serilog.Log.Debug(message, propertyValues);
        }

        public void Warn(Exception ex, params object[] propertyValues)
        {
            Serilog.Log.Warning(ex, ex.Message, propertyValues);
        }

        public void Warn(string message, params object[] propertyValues)
        {
            Serilog.Log.Warning(message, propertyValues);
        }
    }
}
