using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Veldalin.Tests;

/// <summary>
/// Starts the API stand-in (stubs/VeldalinServer, built through the test project's reference) on a free port of
/// 127.0.0.1 and stops it when disposed.
/// </summary>
public sealed class VeldalinServerProcess : IDisposable
{
    private readonly Process _process;

    /// <param name="port">The port, e.g. the one the plug-in's Development configuration names; 0 takes a free one.</param>
    public VeldalinServerProcess(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        Uri = new Uri($"http://127.0.0.1:{port}/");

        var root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Veldalin.sln")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        }

        var bin = Path.Combine(root, "stubs", "VeldalinServer", "bin");
        // The newest build, as bin may also hold a stale one of another configuration.
        var dll = Directory.GetFiles(bin, "VeldalinServer.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
        // A fixed port may be held by another test project's stand-in (dotnet test runs projects side by side): the
        // stand-in then stops at once, and is started again once the port is free.
        for (var attempt = 0; ; attempt++)
        {
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Uri.AbsoluteUri.TrimEnd('/')}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.StandardError.BaseStream.CopyToAsync(Stream.Null);
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on"))
            {
            }
            if (line != null)
            {
                _process = process;
                break;
            }
            process.WaitForExit();
            process.Dispose();
            if (attempt == 600)
            {
                throw new InvalidOperationException($"The API stand-in could not listen on {Uri}.");
            }
            System.Threading.Thread.Sleep(500);
        }
        _process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
    }

    public Uri Uri { get; }

    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
        _process.Dispose();
    }
}
