using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Net;

using Microsoft.Win32;

// ReSharper disable LocalizableElement
namespace WebView2Setup;

/// <summary>
/// Simple <see cref="Installer"/> to bootstrap WebView2 distribution.
/// </summary>
[RunInstaller(true)]
public class WebView2Installer : Installer
{
    public WebView2Installer()
    {
        // Enable TLS 1.2, as the download server requires it.
        ServicePointManager.Expect100Continue = true;
        // The |= adds TLS 1.2 and keeps whatever protocols are already enabled.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
    }

    /// <summary>
    /// Method that checks whether evergreen runtime is installed on the machine, and if not, downloads and runs the
    /// bootstrapper.
    /// </summary>
    /// <param name="stateSaver">Container to save state.</param>
    public override void Install(System.Collections.IDictionary stateSaver)
    {
        base.Install(stateSaver);

        // Check if the runtime has already been installed
        if(LocalMachineWebView2Exists() || CurrentUserWebView2Exists())
        {
            // A version in either hive counts as installed, so nothing is downloaded or run.
            return;
        }
        // otherwise, download and run the bootstrapper from Evergreen Bootstrapper.
        // https://docs.microsoft.com/en-us/microsoft-edge/webview2/concepts/distribution#online-only-deployment-evergreen-bootstrapper

        var installerPath = GetTempInstallerPath();
        DownloadInstaller(installerPath);
        // The bootstrapper is run and deleted only if the download left a file at the path.
        if(File.Exists(installerPath))
        {
            RunInstaller(installerPath);

            // Cleanup the bootstrapper after run
            File.Delete(installerPath);
        }

        // The random temp folder from GetTempInstallerPath is removed whether or not the
        // bootstrapper ran, together with anything else left in it.
        var installerDirectory = Path.GetDirectoryName(installerPath);
        if(!string.IsNullOrEmpty(installerDirectory) && Directory.Exists(installerDirectory))
        {
            Directory.Delete(installerDirectory, true);
        }
    }

    /// <summary>
    /// Check if the runtime is installed for current user.
    /// </summary>
    /// <returns></returns>
    private static bool CurrentUserWebView2Exists()
    {
        using(var hklm =
               RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
        using(var key =
               hklm.OpenSubKey("SOFTWARE\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"))
        {
            // A missing key, a missing or non-string "pv" value and an empty string all mean not
            // installed.
            var version = key?.GetValue("pv") as string;
            return !string.IsNullOrEmpty(version);
        }
    }

    /// <summary>
    /// Download the bootstrapper, aka Evergreen runtime bootstrapper.
    /// </summary>
    /// <param name="installerPath"></param>
    private static void DownloadInstaller(string installerPath)
    {
        // From https://docs.microsoft.com/en-us/microsoft-edge/webview2/concepts/distribution#the-evergreen-bootstrapper
        var bootstrapperURL = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
        using(var webClient = new WebClient())
        {
            webClient.DownloadFile(bootstrapperURL, installerPath);
        }
    }

    /// <summary>
    /// Returns the expected location of the installer.
    /// </summary>
    /// <returns></returns>
    private static string GetTempInstallerPath()
    {
        // A random folder name keeps separate runs from colliding on the fixed file name below.
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return Path.Combine(path, "MicrosoftEdgeWebview2Setup.exe");
    }

    /// <summary>
    /// Checks whether the runtime is installed for All User Mode
    /// https://docs.microsoft.com/en-us/microsoft-edge/webview2/concepts/distribution#detect-if-a-webview2-runtime-is-already-installed
    /// </summary>
    /// <returns></returns>
    private static bool LocalMachineWebView2Exists()
    {
        using(var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
        using(var key = hklm.OpenSubKey(
                  "SOFTWARE\\WOW6432Node\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"))
        {
            var version = key?.GetValue("pv") as string;
            return !string.IsNullOrEmpty(version);
        }
    }

    /// <summary>
    /// Run the downloaded bootstrapper
    /// </summary>
    /// <param name="installerPath"></param>
    private static void RunInstaller(string installerPath)
    {
        // Installs without prompting the user.
        var exeWithArgs = "/silent /install";
        var process = Process.Start(new ProcessStartInfo
        {
            Arguments = exeWithArgs, FileName = installerPath, UseShellExecute = true
        })!;
        process.WaitForInputIdle();
        // Blocks until the bootstrapper exits, so Install does not delete the file while it is
        // still running.
        process.WaitForExit();
    }
}
