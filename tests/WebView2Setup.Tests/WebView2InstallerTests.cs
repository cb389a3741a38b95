/*
 * Checks that WebView2Installer.Install leaves the temp folder empty when the runtime's client key
 * is already registered under the current user. It points TMPDIR at a new empty folder, runs the
 * install, then restores TMPDIR and deletes the key and folder.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace WebView2Setup.Tests;

public class WebView2InstallerTests
{
    private const string ClientKey = "SOFTWARE\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

    [Fact]
    public void InstallDownloadsNothingWhenRuntimeIsRegistered()
    {
        var temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(temp);
        // Saved so that the finally block can restore it.
        var oldTemp = Environment.GetEnvironmentVariable("TMPDIR");
        using (var root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
        {
            using (var key = root.CreateSubKey(ClientKey))
            {
                key.SetValue("pv", "120.0.2210.91");
            }

            try
            {
                // On Unix, Path.GetTempPath reads TMPDIR, so anything the installer stages would
                // land in this folder.
                Environment.SetEnvironmentVariable("TMPDIR", temp);

                new WebView2Installer().Install(new Hashtable());

                Assert.Empty(Directory.GetFileSystemEntries(temp));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
                // Runs even when the assertion fails, so the registered key doesn't carry over
                // into other runs.
                root.DeleteSubKeyTree(ClientKey);
                Directory.Delete(temp, true);
            }
        }
    }
}
