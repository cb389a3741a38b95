/*
 * Reports Serilog events that carry an exception to Bugsnag; the constructor creates one Client
 * per sink, opens a session when the configuration auto-captures sessions, and registers optional
 * middleware, then Emit sends each exception with a severity mapped from the event level.
 */
using Bugsnag;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sinks.Bugsnag;

public class BugsnagSink : ILogEventSink
{
    private readonly Client _client;

    public BugsnagSink(
        IConfiguration configuration,
        Middleware? beforeNotify = null)
    {
        _client = new Client(configuration);

        if (configuration.AutoCaptureSessions)
        {
            _client.SessionTracking.CreateSession();
        }

        if (beforeNotify != null)
        {
            _client.BeforeNotify(beforeNotify);
        }
    }

    public void Emit(LogEvent logEvent)
    {
        // Null events and events without an exception are dropped, so plain messages never reach
        // Bugsnag.
        if (logEvent?.Exception != null)
        {
            _client.Notify(logEvent.Exception, GetSeverity(logEvent));
        }
    }

    /// <summary>
    /// Fatal shares Error with any unlisted level, so Bugsnag's three severities absorb Serilog's
    /// six levels, e.g. Debug becomes Info.
    /// </summary>
    private static Severity GetSeverity(LogEvent logEvent)
    {
        return logEvent.Level switch
        {
            LogEventLevel.Fatal => Severity.Error,
            LogEventLevel.Error => Severity.Error,
            LogEventLevel.Warning => Severity.Warning,
            LogEventLevel.Debug => Severity.Info,
            LogEventLevel.Verbose => Severity.Info,
            LogEventLevel.Information => Severity.Info,
            _ => Severity.Error,
        };
    }
}
