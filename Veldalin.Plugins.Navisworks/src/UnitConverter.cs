using System;
using Autodesk.Navisworks.Api;

namespace Veldalin.Plugins
{
  /// <summary>
  /// Helpers for unit and angle conversion; anything unrecognised falls back to feet
  /// (DefaultUnits).
  /// </summary>
  public static class UnitConverter
  {
    public const Units DefaultUnits = Units.Feet;

    /// <returns>
    /// Converts the specified value representing degrees to its equivalent
    /// value in radians.
    /// </returns>
    public static double DegreesToRadians(double degrees)
    {
      const double conversion = Math.PI / 180;
      return degrees * conversion;
    }

    /// <returns>
    /// Converts the specified value representing radians to its equivalent
    /// value in degrees.
    /// </returns>
    public static double RadiansToDegrees(double radians)
    {
      const double conversion = 180 / Math.PI;
      return radians * conversion;
    }

    /// <returns>
    /// Returns the field of view without modification if it's between the
    /// min (0.0598) and max (179.9) bounds, and it's already a
    /// value in radians (less than π). Returns the converted value if the
    /// value is not less than π. Returns the default field-of-view
    /// value of 65 degrees (in radians) for values outside the bounds.
    /// </returns>
    public static double SanifyFieldOfView(double fieldOfView)
    {
      const double minDefault = 0.0598;
      const double maxDefault = 179.9;
      const double defaultValue = 65; // degrees

      // Out-of-range input, including negatives and NaN-free huge values, yields 65 degrees, about
      // 1.1345 radians.
      if (fieldOfView < minDefault || fieldOfView > maxDefault) {
        return DegreesToRadians(defaultValue);
      }

      // Values below π are taken as radians already; 90 becomes about 1.5708, while 2.0 is
      // returned as is. Degree values under π (e.g. 3) are therefore never converted.
      return fieldOfView < Math.PI ? fieldOfView : DegreesToRadians(fieldOfView);
    }

    /// <returns>
    /// Converts the specified value, in the specified unit, to the desired unit.
    /// </returns>
    public static double Convert(double value, Units targetUnits, Units sourceUnits, int power = 1)
    {
      if (targetUnits == sourceUnits) {
        return value;
      }

      // Power applies the linear factor repeatedly, so power 2 converts areas and 3 volumes: feet
      // to meters is about 0.3048, squared about 0.0929.
      var scale = UnitConversion.ScaleFactor(sourceUnits, targetUnits);
      scale = Math.Pow(scale, power);
      return value * scale;
    }

    /// <returns>
    /// Converts the specified unit abbreviation into the associated `Units`
    /// value. Defaults to feet if no matching value is found.
    /// </returns>
    public static Units UnitFromAbbreviation(string abbreviation)
    {
      // Matching is case-sensitive and exact; "M", " m" or null all fall to feet. Both "u" and "μ"
      // spellings map to the same unit.
      switch (abbreviation) {
        case "m":   return Units.Meters;
        case "cm":  return Units.Centimeters;
        case "mm":  return Units.Millimeters;
        case "ft":  return Units.Feet;
        case "in":  return Units.Inches;
        case "yd":  return Units.Yards;
        case "km":  return Units.Kilometers;
        case "mi":  return Units.Miles;
        case "um":  return Units.Micrometers;
        case "μm":  return Units.Micrometers;
        case "mil": return Units.Mils;
        case "uin": return Units.Microinches;
        case "μin": return Units.Microinches;
        default:    return Units.Feet;
      }
    }

    /// <returns>
    /// Converts the specified `Units` value into the associated unit
    /// abbreviation. Defaults to feet if no matching value is found.
    /// </returns>
    public static string UnitAbbreviation(Units units)
    {
      // Micro units always come back with "μ", so a round trip from "um" returns "μm", not the
      // input text.
      switch (units) {
        case Units.Meters:       return "m";
        case Units.Centimeters:  return "cm";
        case Units.Millimeters:  return "mm";
        case Units.Feet:         return "ft"; 
        case Units.Inches:       return "in";
        case Units.Yards:        return "yd";
        case Units.Kilometers:   return "km";
        case Units.Miles:        return "mi";
        case Units.Micrometers:  return "μm";
        case Units.Mils:         return "mil";
        case Units.Microinches:  return "μin";
        default:                 return "ft";
      }
    }
  }
}
