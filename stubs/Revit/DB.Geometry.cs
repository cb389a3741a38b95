// Stand-in for Autodesk.Revit.DB geometry and units (RevitAPI.dll ships with Revit; not served): only the members the
// plug-in calls, with real vector, transform and unit arithmetic. Internal length unit is the foot, as in Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;
        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public bool IsZeroLength() => GetLength() < 1e-9;

        /// <summary>A zero-length vector is returned unchanged.</summary>
        public XYZ Normalize() => IsZeroLength() ? this : Divide(GetLength());

        public double DistanceTo(XYZ source) => Subtract(source).GetLength();

        /// <summary>Angle between the two vectors in radians, 0 to pi.</summary>
        public double AngleTo(XYZ source) => Math.Acos(Math.Clamp(Normalize().DotProduct(source.Normalize()), -1, 1));

        public bool IsAlmostEqualTo(XYZ source, double tolerance = 1e-9) => DistanceTo(source) <= tolerance;

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double value) => a.Multiply(value);
        public static XYZ operator *(double value, XYZ a) => a.Multiply(value);
        public static XYZ operator /(XYZ a, double value) => a.Divide(value);

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    /// <summary>A rotation (the three basis vectors) followed by a translation (Origin).</summary>
    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }

        private Transform() { }

        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform CreateTranslation(XYZ vector)
        {
            var transform = Identity;
            transform.Origin = vector;
            return transform;
        }

        /// <summary>Rotation about an axis through the origin (right-hand rule, radians).</summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            var k = axis.Normalize();
            XYZ Rotate(XYZ v) => v.Multiply(Math.Cos(angle)) + k.CrossProduct(v).Multiply(Math.Sin(angle)) + k.Multiply(k.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Transform { Origin = XYZ.Zero, BasisX = Rotate(XYZ.BasisX), BasisY = Rotate(XYZ.BasisY), BasisZ = Rotate(XYZ.BasisZ) };
        }

        public XYZ OfVector(XYZ vector) => BasisX.Multiply(vector.X) + BasisY.Multiply(vector.Y) + BasisZ.Multiply(vector.Z);
        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        /// <summary>This transform applied after <paramref name="right"/>.</summary>
        public Transform Multiply(Transform right) => new Transform
        {
            Origin = OfPoint(right.Origin),
            BasisX = OfVector(right.BasisX),
            BasisY = OfVector(right.BasisY),
            BasisZ = OfVector(right.BasisZ),
        };

        public Transform Inverse
        {
            get
            {
                // Rows of the inverse 3x3 matrix are the cross products of the columns over the determinant.
                var det = BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
                var r0 = BasisY.CrossProduct(BasisZ).Divide(det);
                var r1 = BasisZ.CrossProduct(BasisX).Divide(det);
                var r2 = BasisX.CrossProduct(BasisY).Divide(det);
                var inverse = new Transform
                {
                    BasisX = new XYZ(r0.X, r1.X, r2.X),
                    BasisY = new XYZ(r0.Y, r1.Y, r2.Y),
                    BasisZ = new XYZ(r0.Z, r1.Z, r2.Z),
                    Origin = XYZ.Zero,
                };
                inverse.Origin = inverse.OfVector(Origin).Negate();
                return inverse;
            }
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public bool Enabled { get; set; } = true;
        public Transform Transform { get; set; } = Transform.Identity;

        internal BoundingBoxXYZ Copy() => new BoundingBoxXYZ { Min = Min, Max = Max, Enabled = Enabled, Transform = new Transform(Transform) };
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
    }

    public abstract class GeometryObject { }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public double Length => GetEndPoint(0).DistanceTo(GetEndPoint(1));
    }

    public class Line : Curve
    {
        private readonly XYZ _start, _end;
        private Line(XYZ start, XYZ end) { _start = start; _end = end; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Only endpoints within 1e-9 ft of each other are rejected, with a plain
            // ArgumentException; Revit rejects any line shorter than its short-curve tolerance
            // (Application.ShortCurveTolerance), so lines a few thousandths of a foot long pass
            // here but fail in Revit.
            if (endpoint1.IsAlmostEqualTo(endpoint2)) throw new ArgumentException("Curve length is too small.");
            return new Line(endpoint1, endpoint2);
        }

        public XYZ Direction => (_end - _start).Normalize();
        public override XYZ GetEndPoint(int index) => index switch { 0 => _start, 1 => _end, _ => throw new ArgumentOutOfRangeException(nameof(index)) };
    }

    public class Options { }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;
        internal GeometryElement(IEnumerable<GeometryObject> objects) => _objects = objects.ToList();
        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _geometry;
        internal GeometryInstance(GeometryElement geometry) => _geometry = geometry;
        /// <summary>
        /// Returns the stored objects themselves, untransformed; Revit's GetInstanceGeometry gives
        /// the symbol geometry moved into model coordinates by the instance's transform.
        /// </summary>
        public GeometryElement GetInstanceGeometry() => _geometry;
    }

    public class Face : GeometryObject
    {
        internal Face(double area) => Area = area;
        public double Area { get; }
    }

    public class FaceArray : List<Face> { }

    /// <summary>An axis-aligned box solid; its faces come bottom and top first, then the four sides.</summary>
    public class Solid : GeometryObject
    {
        internal Solid(XYZ min, XYZ max)
        {
            var d = max - min;
            Volume = d.X * d.Y * d.Z;
            Faces = new FaceArray { new Face(d.X * d.Y), new Face(d.X * d.Y), new Face(d.X * d.Z), new Face(d.X * d.Z), new Face(d.Y * d.Z), new Face(d.Y * d.Z) };
        }

        public double Volume { get; }
        public FaceArray Faces { get; }
    }

    /// <summary>A camera: eye position, up direction and forward (looking) direction, which must be perpendicular.</summary>
    public class ViewOrientation3D : IDisposable
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            if (upDirection.IsZeroLength() || forwardDirection.IsZeroLength())
                throw new ArgumentException("The up and forward directions must not be zero length.");
            if (Math.Abs(upDirection.Normalize().DotProduct(forwardDirection.Normalize())) > 1e-6)
                throw new ArgumentException("The up and forward directions must be perpendicular.");
            EyePosition = eyePosition;
            UpDirection = upDirection.Normalize();
            ForwardDirection = forwardDirection.Normalize();
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }

        /// <summary>
        /// Empty, since nothing is held here; Revit's object frees its native memory on Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId) => TypeId = typeId;
        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => other is not null && TypeId == other.TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a?.Equals(b) ?? b is null;
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
        public override string ToString() => TypeId;
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("autodesk.unit.unit:inches-1.0.1");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
    }

    public static class UnitUtils
    {
        /// <summary>Feet per one of each length unit.</summary>
        private static readonly Dictionary<ForgeTypeId, double> FeetPerUnit = new()
        {
            { UnitTypeId.Feet, 1 },
            { UnitTypeId.Inches, 1 / 12.0 },
            { UnitTypeId.Meters, 1 / 0.3048 },
            { UnitTypeId.Centimeters, 1 / 30.48 },
            { UnitTypeId.Millimeters, 1 / 304.8 },
        };

        /// <summary>
        /// Only the five length units in FeetPerUnit convert, and any other unit throws
        /// ArgumentException, while Revit converts any unit it knows, such as degrees or square
        /// meters. Example: 200 mm gives 200 × (1/304.8) ≈ 0.656 ft, and ConvertFromInternalUnits
        /// divides by the same factor to get 200 back.
        /// </summary>
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);

        private static double Factor(ForgeTypeId unitTypeId) =>
            FeetPerUnit.TryGetValue(unitTypeId, out var factor) ? factor : throw new ArgumentException($"Unit {unitTypeId} is not a length unit.");
    }
}
