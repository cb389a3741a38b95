/*
 * Calls two private path guards by reflection with names that climb out of the temp folder, start
 * at the root, point into a sibling folder or are empty. It checks that each of these is rejected
 * and that a plain subpath is accepted.
 */
using System.Reflection;
using Xunit;

namespace Veldalin.Plugins.AutoCAD.Tests;

/// <summary>The path guards on downloads and temporary files (private: called by reflection).</summary>
[Collection("autocad")]
public class RuleTests
{
    private static readonly string Temp = Path.GetFullPath(Path.GetTempPath());
    /// <summary>
    /// A folder beside the temp folder whose name is the temp folder's name plus "x", so a guard
    /// that only compared string prefixes would let it through.
    /// </summary>
    private static readonly string Sibling = $"../{Path.GetFileName(Temp.TrimEnd(Path.DirectorySeparatorChar))}x/escape.dwg";

    /// <summary>DocumentController.GetTempFilePath: where an export or save is written before upload.</summary>
    [Fact]
    public void TempFilePathStaysInsideTheTempFolder()
    {
        var getTempFilePath = typeof(DocumentController).GetMethod("GetTempFilePath", BindingFlags.NonPublic | BindingFlags.Static);
        string Call(string filename) => (string)getTempFilePath.Invoke(null, new object[] { filename });

        Assert.Equal(Path.Combine(Temp, "sub", "Site Plan.dwg"), Call("sub/Site Plan.dwg"));
        // Reflection wraps the guard's ArgumentException in a TargetInvocationException, so the
        // test checks the inner exception.
        foreach (var filename in new[] { "../escape.dwg", "/etc/escape.dwg", Sibling, "" })
            Assert.IsType<ArgumentException>(Assert.Throws<TargetInvocationException>(() => Call(filename)).InnerException);
    }

    /// <summary>UpdateManager.IsInsideFolder (shared): where a plug-in update is downloaded.</summary>
    [Fact]
    public void UpdateDownloadStaysInsideTheChosenFolder()
    {
        var isInsideFolder = typeof(UpdateManager).GetMethod("IsInsideFolder", BindingFlags.NonPublic | BindingFlags.Static);
        // The folder is passed without a trailing separator.
        bool Call(string name) => (bool)isInsideFolder.Invoke(null, new object[] { Path.GetFullPath(Path.Combine(Temp, name)), Temp.TrimEnd(Path.DirectorySeparatorChar) });

        Assert.True(Call("Veldalin.msi"));
        Assert.False(Call("../Veldalin.msi"));
        Assert.False(Call("/etc/Veldalin.msi"));
        Assert.False(Call(Sibling));
        Assert.False(Call(""));
    }
}
