/*
 * Checks that the Serilog Bugsnag sink turns logged events into Bugsnag reports by pointing the
 * Bugsnag client at a local BugsnagListener and searching the JSON bodies it receives. Each test
 * gets its own listener and logger from the constructor, and Dispose closes the listener
 * afterwards. The tests cover an error with an exception, events without one being dropped, and
 * the mapping from log level to severity.
 */
using System;
using System.Threading.Tasks;
using Serilog;
using Serilog.Events;
using Veldalin.Tests;
using Xunit;

namespace Serilog.Sinks.Bugsnag.Tests;

public class BugsnagSinkTests : IDisposable
{
    private readonly BugsnagListener _bugsnag = new();
    private readonly ILogger _logger;

    public BugsnagSinkTests()
    {
        var configuration = new global::Bugsnag.Configuration("0123456789abcdef0123456789abcdef")
        {
            Endpoint = new Uri(_bugsnag.Url + "notify"),
            SessionEndpoint = new Uri(_bugsnag.Url + "sessions"),
            AutoCaptureSessions = false,
        };
        // Verbose lets the Debug case of LevelMapsToSeverity reach the sink.
        _logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Bugsnag(configuration).CreateLogger();
    }

    [Fact]
    public async Task LoggedErrorWithExceptionReachesBugsnag()
    {
        _logger.Error(new InvalidOperationException("upload failed"), "Export failed");

        var report = await _bugsnag.Next();
        Assert.NotNull(report);
        Assert.Contains("InvalidOperationException", report);
        Assert.Contains("upload failed", report);
        Assert.Contains("\"severity\":\"error\"", report);
    }

    [Fact]
    public async Task EventsWithoutExceptionAreDropped()
    {
        _logger.Fatal("no exception here");
        _logger.Warning(new TimeoutException("slow"), "with one");

        // Had the Fatal event been sent, it would come ahead of the TimeoutException report here,
        // and the null after two seconds shows nothing else arrived.
        var report = await _bugsnag.Next();
        Assert.Contains("TimeoutException", report);
        Assert.DoesNotContain("no exception here", report);
        Assert.Null(await _bugsnag.Next(2));
    }

    [Theory]
    [InlineData(LogEventLevel.Warning, "warning")]
    [InlineData(LogEventLevel.Debug, "info")]
    [InlineData(LogEventLevel.Fatal, "error")]
    public async Task LevelMapsToSeverity(LogEventLevel level, string severity)
    {
        _logger.Write(level, new ArgumentException("bad"), "mapped");

        Assert.Contains($"\"severity\":\"{severity}\"", await _bugsnag.Next());
    }

    public void Dispose() => _bugsnag.Dispose();
}
