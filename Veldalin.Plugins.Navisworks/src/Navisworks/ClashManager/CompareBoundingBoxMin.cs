/*
 * Orders model items by the minimum corner of their bounding boxes along one axis chosen at
 * construction.
 */
using Autodesk.Navisworks.Api;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    internal class CompareBoundingBoxMin : IComparer<ModelItem>
    {
        private readonly string axis;

        public CompareBoundingBoxMin(string axis)
        {
            this.axis = axis;
        }

        public int Compare(ModelItem a, ModelItem b)
        {
            // Axis matching is exact: "x" and "y" select those axes, and any other string,
            // including "X" or null, falls back to Z.
            if (axis == "x")
                return a.BoundingBox().Min.X.CompareTo(b.BoundingBox().Min.X);
            else if (axis == "y")
                return a.BoundingBox().Min.Y.CompareTo(b.BoundingBox().Min.Y);
            else
                return a.BoundingBox().Min.Z.CompareTo(b.BoundingBox().Min.Z);
        }
    }
}
