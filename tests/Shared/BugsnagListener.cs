/*
 * Serves HTTP on a loopback port and queues every request body, which tests take one at a time
 * through Next. The constructor finds a free port, starts the HttpListener there and hands request
 * handling to a background thread. Dispose closes the listener, and that ends the thread's loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Tests;

/// <summary>A local stand-in for Bugsnag's notify endpoint on a free port of 127.0.0.1: the report bodies it receives.</summary>
public sealed class BugsnagListener : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly BlockingCollection<string> _reports = new();

    public BugsnagListener()
    {
        // Port 0 makes the OS choose a free port; stopping the probe releases it for the
        // HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        // A background thread does not keep the test process alive.
        new Thread(Listen) { IsBackground = true }.Start();
    }

    public string Url { get; }

    /// <summary>The next report body, or null when none arrives within the given seconds.</summary>
    public Task<string> Next(int seconds = 10) => Task.Run(() => _reports.TryTake(out var report, TimeSpan.FromSeconds(seconds)) ? report : null);

    public void Dispose() => _listener.Close();

    private void Listen()
    {
        // Closing the listener makes GetContext throw one of the caught exceptions, which ends the
        // loop quietly.
        try
        {
            while (true)
            {
                var context = _listener.GetContext();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    // The body is queued before the response closes, so it is already waiting when
                    // the client sees 200.
                    _reports.Add(reader.ReadToEnd());
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
        catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
        {
        }
    }
}
