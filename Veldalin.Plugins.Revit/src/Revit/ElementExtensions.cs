namespace Veldalin.Plugins.Revit;

internal static class ElementExtensions
{
    public static long Value(this ElementId elementId)
    {
#if REVIT2020
        return elementId.IntegerValue;
#else
        return elementId.Value;
#endif
    }

    public static double GetArea(this GeometryElement geometryElement)
    {
        foreach (var geometryObject in geometryElement)
        {
            if (geometryObject is Solid { Volume: > 0 } solid)
            {
                foreach (Face face in solid.Faces)
                {
                    if (face.Area > 0)
                        return face.Area;
                }
            }
            else if (geometryObject is GeometryInstance geometryInstance)
            {
                var area = geometryInstance.GetInstanceGeometry().GetArea();
                if (area > 0)
                    return area;
            }
        }

        return 0;
    }
}
