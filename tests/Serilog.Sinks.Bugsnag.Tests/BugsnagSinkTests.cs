using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Serilog;
using Serilog.Events;
using Xunit;

namespace Serilog.Sinks.Bugsnag.Tests;

public class BugsnagSinkTests : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly BlockingCollection<string> _reports = new();
    private readonly ILogger _logger;

    public BugsnagSinkTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        new Thread(Listen) { IsBackground = true }.Start();

        var configuration = new global::Bugsnag.Configuration("0123456789abcdef0123456789abcdef")
        {
            Endpoint = new Uri($"http://127.0.0.1:{port}/notify"),
            SessionEndpoint = new Uri($"http://127.0.0.1:{port}/sessions"),
            AutoCaptureSessions = false,
        };
        _logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Bugsnag(configuration).CreateLogger();
    }

    private void Listen()
    {
        try
        {
            while (true)
            {
                var context = _listener.GetContext();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    _reports.Add(reader.ReadToEnd());
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
        catch (Exception e) when (e is HttpListenerException or ObjectDisposedException)
        {
        }
    }

    private string NextReport(int seconds = 10) => _reports.TryTake(out var report, TimeSpan.FromSeconds(seconds)) ? report : null;

    [Fact]
    public void LoggedErrorWithExceptionReachesBugsnag()
    {
        _logger.Error(new InvalidOperationException("upload failed"), "Export failed");

        var report = NextReport();
        Assert.NotNull(report);
        Assert.Contains("InvalidOperationException", report);
        Assert.Contains("upload failed", report);
        Assert.Contains("\"severity\":\"error\"", report);
    }

    [Fact]
    public void EventsWithoutExceptionAreDropped()
    {
        _logger.Fatal("no exception here");
        _logger.Warning(new TimeoutException("slow"), "with one");

        var report = NextReport();
        Assert.Contains("TimeoutException", report);
        Assert.DoesNotContain("no exception here", report);
        Assert.Null(NextReport(2));
    }

    [Theory]
    [InlineData(LogEventLevel.Warning, "warning")]
    [InlineData(LogEventLevel.Debug, "info")]
    [InlineData(LogEventLevel.Fatal, "error")]
    public void LevelMapsToSeverity(LogEventLevel level, string severity)
    {
        _logger.Write(level, new ArgumentException("bad"), "mapped");

        Assert.Contains($"\"severity\":\"{severity}\"", NextReport());
    }

    public void Dispose() => _listener.Close();
}
