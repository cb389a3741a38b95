/*
 * Checks the rules the plug-in's jobs depend on: unit conversion for numbers and BCF coordinates,
 * the field-of-view fallback, the mapping between internal and shared coordinates, and how
 * VeldalinResourceServer checks a downloaded link's file name and decides whether two links are
 * the same resource. Every test that opens a model uses the one Revit session shared by the
 * "revit" collection, and these tests run one at a time.
 */
using Autodesk.Revit.DB;
using Xunit;

namespace Veldalin.Plugins.Revit.Tests;

/// <summary>The rules the jobs rest on: unit and coordinate conversion, and the path guard on downloaded links.</summary>
[Collection("revit")]
public class RuleTests
{
    /// <summary>
    /// 30.48 cm is one foot. "CM" comes back unchanged as 2, so abbreviations are matched by case
    /// and anything unmatched is read as feet.
    /// </summary>
    [Theory]
    [InlineData(30.48, "cm", 1)]
    [InlineData(2, "ft", 2)]
    [InlineData(2, "CM", 2)]
    public void ToRevitUnitsConvertsToFeetAndTakesUnknownUnitsAsFeet(double value, string unit, double feet)
    {
        Assert.Equal(feet, value.ToRevitUnits(unit), 9);
    }

    [Fact]
    public void FeetGoToMetersUnitAbbreviationsRoundTripAndFieldOfViewIsKeptInRadians()
    {
        // One foot is 0.3048 m, so 10 ft gives 3.048.
        Assert.Equal(3.048, 10.0.ToMeters(), 9);
        // Each abbreviation maps to a unit and back to the same string.
        foreach (var unit in new[] { "cm", "ft", "in", "m", "mm" })
            Assert.Equal(unit, UnitConverter.UnitAbbreviation(UnitConverter.UnitFromAbbreviation(unit)));

        // 90 is read as degrees and becomes π/2 radians, while 1.2 is already in radians and is
        // kept as it is.
        Assert.Equal(Math.PI / 2, UnitConverter.SanifyFieldOfView(90), 9);
        Assert.Equal(1.2, UnitConverter.SanifyFieldOfView(1.2));
        // Values that are too small (0.01) or too large (200) both fall back to 65 degrees, given
        // in radians.
        Assert.Equal(UnitConverter.DegreesToRadians(65), UnitConverter.SanifyFieldOfView(0.01));
        Assert.Equal(UnitConverter.DegreesToRadians(65), UnitConverter.SanifyFieldOfView(200));
    }

    [Fact]
    public void BcfCoordinateConvertsFromItsUnitAndScales()
    {
        // 304.8 mm is 1 ft and -609.6 mm is -2 ft. X and Y are rounded because the millimetre
        // conversion is inexact, but a zero Z stays exactly 0.
        var xyz = new BcfCoordinate(304.8, -609.6, 0).ToXYZ("mm");
        // The scale multiplies each component, so -1 flips (1, -2, 3) to (-1, 2, -3).
        var flipped = new BcfCoordinate(new XYZ(1, -2, 3), -1);

        Assert.Equal((1.0, -2.0, 0.0), (Math.Round(xyz.X, 9), Math.Round(xyz.Y, 9), xyz.Z));
        Assert.Equal(new[] { -1.0, 2.0, -3.0 }, flipped.ToDoubleArray());
    }

    /// <summary>
    /// The BCF camera goes to shared coordinates as grids do (BimGrid: the project location's transform), and back.
    /// </summary>
    [Fact]
    public void ConvertBasePointMapsInternalToSharedLikeTheProjectLocationAndBack()
    {
        var document = RevitSession.NewModel().Document;
        // Moves the project to 100 east, 50 north and 10 up, turned by π/6 (30°).
        RevitSession.InTransaction(document, () => document.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, new ProjectPosition(100, 50, 10, Math.PI / 6)));
        var point = new XYZ(12, -4, 3);

        // false maps internal to shared, and true maps back.
        using var shared = UnitConverter.ConvertBasePoint(document, point, XYZ.BasisZ, XYZ.BasisX, false);
        using var back = UnitConverter.ConvertBasePoint(document, shared.EyePosition, shared.UpDirection, shared.ForwardDirection, true);

        Assert.True(shared.EyePosition.IsAlmostEqualTo(document.ActiveProjectLocation.GetTotalTransform().Inverse.OfPoint(point)));
        // BasisX turned by 30° gives (cos 30°, sin 30°, 0).
        Assert.True(shared.ForwardDirection.IsAlmostEqualTo(new XYZ(Math.Cos(Math.PI / 6), Math.Sin(Math.PI / 6), 0)));
        Assert.True(back.EyePosition.IsAlmostEqualTo(point));
        Assert.True(back.ForwardDirection.IsAlmostEqualTo(XYZ.BasisX));
    }

    /// <summary>VeldalinResourceServer.LoadResource: a file name from the link reference can't place the download outside the temp folder.</summary>
    [Theory]
    [InlineData("../escape.rvt")]
    [InlineData("/etc/escape.rvt")]
    [InlineData("sibling")]
    public void LoadResourceRefusesFileNamesOutsideTheTempFolder(string fileName)
    {
        // Builds a folder next to the temp folder whose name is the temp folder's name plus "x",
        // for example /tmp gives ../tmpx/escape.rvt. A check that only compares path prefixes
        // would accept it.
        if (fileName == "sibling")
            fileName = $"../{Path.GetFileName(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar))}x/escape.rvt";
        var reference = new ExternalResourceReference(VeldalinResourceServer.ServerId, new Dictionary<string, string>
        {
            { "companyId", "1" }, { "projectId", "2" }, { "documentId", "3" }, { "fileName", fileName }, { "downloadUrl", "http://127.0.0.1/files/3" },
        }, "1", fileName);
        var result = new LinkLoadContent();

        new VeldalinResourceServer().LoadResource(Guid.NewGuid(), ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink, reference, new ExternalResourceLoadContext(), result);

        // Each of the three names must end in Failure.
        Assert.Equal(ExternalResourceLoadStatus.Failure, result.LoadStatus);
    }

    /// <summary>VeldalinResourceServer.AreSameResources: two links are one resource only when they name the same document.</summary>
    [Fact]
    public void LinksToOtherDocumentsOfTheProjectAreOtherResources()
    {
        // The references differ only in documentId and the downloadUrl built from it.
        Dictionary<string, string> Reference(string documentId) => new()
        {
            { "companyId", "1" }, { "projectId", "2" }, { "documentId", documentId }, { "fileName", "a.rvt" }, { "downloadUrl", "http://127.0.0.1/files/" + documentId },
        };
        var server = new VeldalinResourceServer();

        Assert.True(server.AreSameResources(Reference("3"), Reference("3")));
        Assert.False(server.AreSameResources(Reference("3"), Reference("4")));
    }
}
