using System;
using Autodesk.Revit.DB;
namespace Veldalin.Plugins;

/// <summary>
/// Static helpers for moving lengths and angles between display units and internal units, where
/// feet are the internal length unit.
/// </summary>
public static class UnitConverter
{
    public static readonly ForgeTypeId DefaultUnits = UnitTypeId.Feet;
    
    public static double DegreesToRadians(double degrees)
    {
        return degrees * (Math.PI / 180);
    }

    public static double RadiansToDegrees(double radians)
    {
        return radians * (180 / Math.PI);
    }

    /// <summary>
    /// Ensure values will round trip from / to degrees without rounding errors.
    /// </summary>
    /// <param name="fieldOfView">The unsafe field view (in radians)</param>
    /// <returns>A safe field of view (int radians)</returns>
    public static double SanifyFieldOfView(double fieldOfView)
    {
        // Anything below 0.0598 or above 179.9 falls back to 65 degrees, converted to radians.
        if (fieldOfView < 0.0598D || fieldOfView > 179.9D)
        {
            return DegreesToRadians(65);
        }

        // Values from pi up to 179.9 are treated as degrees and converted; smaller values are
        // taken as radians already. For example, 90 becomes about 1.5708 and 1.2 is returned
        // unchanged.
        if (!(fieldOfView < Math.PI))
        {
            var convertedFieldOfView = DegreesToRadians(fieldOfView);

            return convertedFieldOfView;
        }

        return fieldOfView;
    }
    
    /// <summary>
    /// Converts a <see cref="double"/> (in feet) to meters (m).
    /// </summary>
    /// <param name="feet">The value to convert to meters.</param>
    /// <returns>The current value (in meters).</returns>
    public static double ToMeters(this double feet)
    {
        // The input is in internal units (feet), so 10 feet becomes about 3.048 meters.
        return UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Meters);
    }
    
    /// <summary>
    /// Unknown, null or differently cased abbreviations fall back to feet. "CM" therefore resolves
    /// to feet, not centimeters.
    /// </summary>
    public static ForgeTypeId UnitFromAbbreviation(string abbreviation)
        => abbreviation switch
           {
               "cm" => UnitTypeId.Centimeters,
               "ft" => UnitTypeId.Feet,
               "in" => UnitTypeId.Inches,
               "m"  => UnitTypeId.Meters,
               "mm" => UnitTypeId.Millimeters,
               _    => UnitTypeId.Feet,
           };
    
    /// <summary>
    /// Units not in this list are reported as "ft".
    /// </summary>
    public static string UnitAbbreviation(ForgeTypeId units)
        => units switch
           {
               _ when units == UnitTypeId.Centimeters => "cm",
               _ when units == UnitTypeId.Feet        => "ft",
               _ when units == UnitTypeId.Inches      => "in",
               _ when units == UnitTypeId.Meters      => "m",
               _ when units == UnitTypeId.Millimeters => "mm",
               _                                      => "ft",
           };
    
    public static double ToRevitUnits(this double from, string fromUnit)
    {
        // Unknown unit strings convert as feet, so a value in feet comes back unchanged.
        return UnitUtils.ConvertToInternalUnits(from, UnitFromAbbreviation(fromUnit));
    }
    
    /// <summary>
    /// Converts the specified document base point to absolute internal coordinates.
    /// </summary>
    /// <param name="document">The document to adjust for the origin.</param>
    /// <param name="center">The center of the view.</param>
    /// <param name="upDirection">The up direction of the view.</param>
    /// <param name="viewDirection">The view direction from the perspective of the view.</param>
    /// <param name="negative">if set to <c>true</c> [negative].</param>
    /// <returns>The resulting <see cref="ViewOrientation3D"/>.</returns>
    public static ViewOrientation3D ConvertBasePoint(Document document, XYZ center, XYZ upDirection, XYZ viewDirection, bool negative)
    {
        // Get the true base position (offset) of the current model (zero as EastWest, NorthSouth, Elevation and Angle)
        var location = new XYZ(0, 0, 0);
        // This is the project position of the internal origin: its offsets and its angle relative
        // to true north.
        var position = document.ActiveProjectLocation.GetProjectPosition(location);

        // Setting negative flips the sign of every offset and of the angle, so one call with true
        // and one with false apply opposite transforms.
        var multiplier = negative ? -1 : 1;
        // adjustedNS holds the EastWest value and adjustedEW holds NorthSouth; they are then added
        // to X and Y respectively.
        var adjustedNS = multiplier * position.EastWest;
        var adjustedEW = multiplier * position.NorthSouth;
        var adjustedElevation = multiplier * position.Elevation;
        var radians = multiplier * position.Angle;

        // Since closest snap point is absolute we must disregard this offset with the below correction
        if (negative)
        {
            // With negative set, the offset is applied before rotation; otherwise it is added
            // after rotation, further down.
            center = new XYZ(center.X + adjustedNS, center.Y + adjustedEW, center.Z + adjustedElevation);
        }
        
        // Adjust view center for true north angle
        var eyeX = (center.X * Math.Cos(radians)) - (center.Y * Math.Sin(radians));
        // This is a standard 2D rotation about the Z axis by the location angle. Z is left
        // unrotated.
        var eyeY = (center.X * Math.Sin(radians)) + (center.Y * Math.Cos(radians));

        var eyePosition = negative
                        ? new XYZ(eyeX, eyeY, center.Z)
                        : new XYZ(eyeX + adjustedNS,
                                  eyeY + adjustedEW,
                                  center.Z + adjustedElevation);

        // Adjust view direction for true north
        var vectorX = (viewDirection.X * Math.Cos(radians)) - (viewDirection.Y * Math.Sin(radians));
        // Only the X and Y components rotate, so the view's pitch is kept.
        var vectorY = (viewDirection.X * Math.Sin(radians)) + (viewDirection.Y * Math.Cos(radians));

        var forwardVector = new XYZ(vectorX, vectorY, viewDirection.Z);

        // Adjust up vector for true north
        var vectorUX = (upDirection.X * Math.Cos(radians)) - (upDirection.Y * Math.Sin(radians));
        var vectorUY = (upDirection.X * Math.Sin(radians)) + (upDirection.Y * Math.Cos(radians));

        var upVector = new XYZ(vectorUX, vectorUY, upDirection.Z);

        return new ViewOrientation3D(eyePosition, upVector, forwardVector);
    }
}
