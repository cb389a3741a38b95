/*
 * Builds JSON data shapes from Revit elements. BimElement copies category, id and name, and its
 * element-specific overloads add geometric area and family/type names. BimGrid, BimLevel and
 * BimRoom extend it with positions. XYZ values convert implicitly into BimCoordinate copies. Each
 * Shared* value is the same point mapped through the inverse of the active project location's
 * total transform, or an elevation offset by the project base point's elevation.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Veldalin.Plugins.Revit;
using System;

namespace Veldalin.Plugins;

[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class BimCoordinate
{
    public BimCoordinate() { }

    [JsonProperty("x")]
    public double X { get; set; }

    [JsonProperty("y")]
    public double Y { get; set; }

    [JsonProperty("z")]
    public double Z { get; set; }

    public BimCoordinate(XYZ xyz) 
    {
        X = xyz.X;
        Y = xyz.Y;
        Z = xyz.Z;
    }

    /// <summary>
    /// Lets XYZ values be assigned straight to BimCoordinate properties, as BimGrid does for curve
    /// and extent points.
    /// </summary>
    public static implicit operator BimCoordinate(XYZ xyz)
    {
        return new BimCoordinate(xyz);
    }
}

[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class BimCurve 
{
    [JsonProperty("end")]
    public BimCoordinate End { get; set; }

    [JsonProperty("start")]
    public BimCoordinate Start { get; set; }
}

[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class BimElement
{
    /// <summary>
    /// Order sets the JSON output order: id, family, type, category, name, area.
    /// </summary>
    [JsonProperty("area", Order = 6)]
    public double Area { get; set; }

    [JsonProperty("category", Order = 4)]
    public string Category { get; set; }

    [JsonProperty("family", Order = 2)]
    public string Family { get; set; }

    [JsonProperty("id", Order = 1)]
    public string Id { get; set; }

    [JsonProperty("name", Order = 5)]
    public string Name { get; set; }

    [JsonProperty("type", Order = 3)]
    public string Type { get; set; }

    /// <summary>
    /// Which constructor runs depends on the argument's compile-time type: an Element variable
    /// holding a Wall binds here, leaving Family and Type null and Area 0.
    /// </summary>
    public BimElement(Element element)
    {
        // Elements without a category serialize a null category.
        Category = element.Category?.Name;
        Id = $"{element.Id}";
        Name = element.Name;
    }

    public BimElement(Ceiling ceiling) : this((Element)ceiling)
    {
        // Area comes from the element's geometry, fetched with default Options.
        Area = ceiling.get_Geometry(new Options()).GetArea();

        // Family and Type are filled only when the type id resolves to an ElementType; otherwise
        // they stay null.
        if (ceiling.Document.GetElement(ceiling.GetTypeId()) is ElementType elementType)
        {
            Family = elementType.FamilyName;
            Type = elementType.Name;
        }
    }

    public BimElement(FamilyInstance familyInstance) : this((Element)familyInstance)
    {
        Area = familyInstance.get_Geometry(new Options()).GetArea();

        if (familyInstance.Document.GetElement(familyInstance.GetTypeId()) is ElementType elementType)
        {
            Family = elementType.FamilyName;
            Type = elementType.Name;
        }
    }

    public BimElement(Floor floor) : this((Element)floor)
    {
        Area = floor.get_Geometry(new Options()).GetArea();

        // Floors and walls read their type through the typed property rather than by looking up
        // the type id.
        Family = floor.FloorType.FamilyName;
        Type = floor.FloorType.Name;
    }

    /// <summary>
    /// Rooms get no Area here, so it serializes as 0.
    /// </summary>
    public BimElement(Autodesk.Revit.DB.Architecture.Room room) : this((Element)room)
    {        
        if (room.Document.GetElement(room.GetTypeId()) is ElementType elementType)
        {
            Family = elementType.FamilyName;
            Type = elementType.Name;
        }
    }

    public BimElement(Wall wall) : this((Element)wall)
    {
        Area = wall.get_Geometry(new Options()).GetArea();

        Family = wall.WallType.FamilyName;
        Type = wall.WallType.Name;
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class BimExtent
{
    [JsonProperty("max")]
    public BimCoordinate Max { get; set; }

    [JsonProperty("min")]
    public BimCoordinate Min { get; set; }
}

[JsonObject(MemberSerialization.OptIn)]
public class BimGrid : BimElement
{
    [JsonProperty("curve")]
    public BimCurve Curve { get; set; }

    [JsonProperty("elevation")]
    public double? Elevation { get; set; }

    [JsonProperty("extents")]
    public BimExtent Extents { get; set; }

    [JsonProperty("sharedCurve")]
    public BimCurve SharedCurve { get; set; }

    [JsonProperty("sharedElevation")]
    public double? SharedElevation { get; set; }

    [JsonProperty("sharedExtents")]
    public BimExtent SharedExtents { get; set; }

    /// <summary>
    /// base(grid) binds to the plain Element overload, since there is no Grid-specific one.
    /// </summary>
    public BimGrid(Grid grid) : base(grid)
    {
        // Applied to each point below to produce the Shared* curve and extents.
        var inverse = grid.Document.ActiveProjectLocation.GetTotalTransform().Inverse;

        // Endpoints 0 and 1 of the grid's curve, used as start and end.
        var start = grid.Curve.GetEndPoint(0);
        var end = grid.Curve.GetEndPoint(1);

        Curve = new BimCurve
        {
            Start = start,
            End = end
        };

        SharedCurve = new BimCurve
        {
            Start = inverse.OfPoint(start),
            End = inverse.OfPoint(end)
        };

        // Both outline corners are mapped separately, giving Extents and SharedExtents.
        var extents = grid.GetExtents();

        var max = extents.MaximumPoint;
        var min = extents.MinimumPoint;

        Extents = new BimExtent
        {
            Max = max,
            Min = min
        };

        SharedExtents = new BimExtent
        {
            Max = inverse.OfPoint(max),
            Min = inverse.OfPoint(min)
        };

        // Elevations are set only when the level id value is not -1; otherwise both stay null in
        // the JSON.
        if(grid.LevelId.Value() != -1)
        {
            var level = grid.Document.GetElement(grid.LevelId) as Level;

            Elevation = level.ProjectElevation;

            var position = level.Document.GetProjectBasePoint();

            // For example, a project elevation of 10 with a base point elevation of 100 gives 110.
            SharedElevation = level.ProjectElevation + position.Elevation;
        }

        if (grid.Document.GetElement(grid.GetTypeId()) is ElementType elementType)
        {
            Family = elementType.FamilyName;
            Type = elementType.Name;
        }
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class BimLevel : BimElement
{
    [JsonProperty("elevation")]
    public double Elevation { get; set; }

    [JsonProperty("sharedElevation")]
    public double SharedElevation { get; set; }

    public BimLevel(Level level) : base(level) 
    {
        Elevation = level.ProjectElevation;

        var position = level.Document.GetProjectBasePoint();

        // Same offset as grids: 10 plus a base point elevation of 100 gives 110.
        SharedElevation = level.ProjectElevation + position.Elevation;

        if (level.Document.GetElement(level.GetTypeId()) is ElementType elementType)
        {
            Family = elementType.FamilyName;
            Type = elementType.Name;
        }
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class BimRoom : BimElement
{
    [JsonProperty("level")]
    public BimLevel Level { get; set; }

    /// <summary>
    /// base(room) binds to the Room overload of BimElement.
    /// </summary>
    public BimRoom(Autodesk.Revit.DB.Architecture.Room room) : base(room)
    {
        // Without a level, the "level" property serializes as null; otherwise a full nested
        // BimLevel is built.
        if(room.Level != null)
        {
            Level = new BimLevel(room.Level);
        }

        if (room.Document.GetElement(room.GetTypeId()) is ElementType elementType)
        {
            Family = elementType.FamilyName;
            Type = elementType.Name;
        }
    }
}
