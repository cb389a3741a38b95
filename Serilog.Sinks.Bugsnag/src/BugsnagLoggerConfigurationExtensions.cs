/*
 * Adds a Bugsnag sink to a Serilog logger configuration, building it from the given Bugsnag
 * configuration and optional middleware and registering it with the minimum level and optional
 * level switch.
 */
using System;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog;

public static class BugsnagLoggerConfigurationExtensions
{
    public static LoggerConfiguration Bugsnag(
        this LoggerSinkConfiguration sinkConfiguration,
        Bugsnag.Configuration configuration,
        LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
        LoggingLevelSwitch levelSwitch = null,
        Bugsnag.Middleware? beforeNotify = null)
    {
        var configuration1 = sinkConfiguration?.Sink(
            new Sinks.Bugsnag.BugsnagSink(
                configuration,
                beforeNotify),
            restrictedToMinimumLevel,
            levelSwitch);

        // Because of the null-conditional call, a null receiver skips Sink entirely and no sink is
        // built, so a null result can only mean sinkConfiguration was null.
        if (configuration1 == null)
        {
            throw new ArgumentNullException(nameof(sinkConfiguration));
        }

        return configuration1;
    }
}
