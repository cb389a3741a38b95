// Stand-in for Autodesk.Navisworks.Api (Navisworks ships it; not served): geometry value types, colours and units,
// only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.Navisworks.Api
{
    public class Point2D
    {
        public Point2D() { }
        public Point2D(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }

        public Point2D Add(Vector2D v) => new Point2D(X + v.X, Y + v.Y);
        public Vector2D Subtract(Point2D p) => new Vector2D(X - p.X, Y - p.Y);
        public double DistanceTo(Point2D p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public bool TolerantEquals(Point2D p, double tolerance) => DistanceTo(p) <= tolerance;
        public override string ToString() => $"({X}, {Y})";
    }

    public class Point2DList : Collection<Point2D> { }

    public class Vector2D
    {
        public Vector2D() { }
        public Vector2D(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }
        public double Length => Math.Sqrt(X * X + Y * Y);

        public Vector2D Normalize() => Length == 0 ? new Vector2D() : new Vector2D(X / Length, Y / Length);
        public Vector2D Multiply(double s) => new Vector2D(X * s, Y * s);
        public double Dot(Vector2D v) => X * v.X + Y * v.Y;

        public static Vector2D operator -(Vector2D a, Vector2D b) => new Vector2D(a.X - b.X, a.Y - b.Y);
    }

    public class Point3D
    {
        public Point3D() { }
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Point3D Origin => new Point3D();

        public Point3D Add(Vector3D v) => new Point3D(X + v.X, Y + v.Y, Z + v.Z);
        public Vector3D Subtract(Point3D p) => new Vector3D(X - p.X, Y - p.Y, Z - p.Z);
        public Vector3D ToVector3D() => new Vector3D(X, Y, Z);
        public double DistanceToSquared(Point3D p) => (X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z);
        public double DistanceTo(Point3D p) => Math.Sqrt(DistanceToSquared(p));
        public override string ToString() => $"({X}, {Y}, {Z})";

        // Points, like boxes, are equal by value.
        public override bool Equals(object obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public static bool operator ==(Point3D a, Point3D b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Point3D a, Point3D b) => !(a == b);

        public static Point3D operator +(Point3D p, Vector3D v) => p.Add(v);
        public static Vector3D operator -(Point3D a, Point3D b) => a.Subtract(b);
    }

    public class Vector3D : IDisposable
    {
        /// <summary>
        /// Dispose does nothing in this stub, whereas the Navisworks API classes wrap native
        /// objects whose handles Dispose releases.
        /// </summary>
        public void Dispose() { }

        public Vector3D() { }
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3D Normalize() => Length == 0 ? new Vector3D() : new Vector3D(X / Length, Y / Length, Z / Length);
        public Vector3D Multiply(double s) => new Vector3D(X * s, Y * s, Z * s);
        public Vector3D Add(Vector3D v) => new Vector3D(X + v.X, Y + v.Y, Z + v.Z);
        public Vector3D Cross(Vector3D v) => new Vector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;

        public static Vector3D operator *(Vector3D v, double s) => v.Multiply(s);
        public static Vector3D operator +(Vector3D a, Vector3D b) => a.Add(b);
    }

    /// <summary>A rotation as a quaternion (A, B, C imaginary parts, D real part).</summary>
    public class Rotation3D : IDisposable
    {
        public void Dispose() { }

        public Rotation3D Invert() => new Rotation3D(-A, -B, -C, D);

        public Rotation3D() { D = 1; }
        public Rotation3D(double a, double b, double c, double d) { A = a; B = b; C = c; D = d; }

        public Rotation3D(UnitVector3D axis, double angle)
        {
            var s = Math.Sin(angle / 2);
            A = axis.X * s; B = axis.Y * s; C = axis.Z * s; D = Math.Cos(angle / 2);
        }

        public double A { get; }
        public double B { get; }
        public double C { get; }
        public double D { get; }

        public Rotation3D Normalize()
        {
            var n = Math.Sqrt(A * A + B * B + C * C + D * D);
            return n == 0 ? new Rotation3D() : new Rotation3D(A / n, B / n, C / n, D / n);
        }

        public static Rotation3D operator *(Rotation3D q, Rotation3D r) => new Rotation3D(
            q.D * r.A + q.A * r.D + q.B * r.C - q.C * r.B,
            q.D * r.B - q.A * r.C + q.B * r.D + q.C * r.A,
            q.D * r.C + q.A * r.B - q.B * r.A + q.C * r.D,
            q.D * r.D - q.A * r.A - q.B * r.B - q.C * r.C);

        public Matrix3 ToMatrix3()
        {
            var q = Normalize();
            double a = q.A, b = q.B, c = q.C, d = q.D;
            return new Matrix3(
                1 - 2 * (b * b + c * c), 2 * (a * b - c * d), 2 * (a * c + b * d),
                2 * (a * b + c * d), 1 - 2 * (a * a + c * c), 2 * (b * c - a * d),
                2 * (a * c - b * d), 2 * (b * c + a * d), 1 - 2 * (a * a + b * b));
        }
    }

    public class UnitVector3D : Vector3D
    {
        public UnitVector3D(double x, double y, double z) : base(x / Norm(x, y, z), y / Norm(x, y, z), z / Norm(x, y, z)) { }

        private static double Norm(double x, double y, double z) => Math.Sqrt(x * x + y * y + z * z);
    }

    /// <summary>Row-major 3x3 matrix.</summary>
    public class Matrix3
    {
        private readonly double[] _m;

        public Matrix3() : this(1, 0, 0, 0, 1, 0, 0, 0, 1) { }
        public Matrix3(params double[] m) => _m = (double[])m.Clone();

        public double Get(int row, int column) => _m[row * 3 + column];
    }

    public class BoundingBox3D
    {
        public BoundingBox3D() { Min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue); Max = new Point3D(double.MinValue, double.MinValue, double.MinValue); }
        public BoundingBox3D(Point3D min, Point3D max) { Min = min; Max = max; }

        public Point3D Min { get; }
        public Point3D Max { get; }
        public bool IsEmpty => Min.X > Max.X || Min.Y > Max.Y || Min.Z > Max.Z;
        public Point3D Center => new Point3D((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
        public Vector3D Size => IsEmpty ? new Vector3D() : Max.Subtract(Min);
        public double Volume => IsEmpty ? 0 : Size.X * Size.Y * Size.Z;
        public bool HasVolume => Volume > 0;

        public bool Contains(Point3D p) => !IsEmpty && p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;
        public bool Contains(BoundingBox3D box) => Contains(box.Min) && Contains(box.Max);

        public bool Intersects(BoundingBox3D b) => !IsEmpty && !b.IsEmpty
            && Min.X <= b.Max.X && Max.X >= b.Min.X && Min.Y <= b.Max.Y && Max.Y >= b.Min.Y && Min.Z <= b.Max.Z && Max.Z >= b.Min.Z;

        public BoundingBox3D Intersect(BoundingBox3D b) => Intersects(b)
            ? new BoundingBox3D(new Point3D(Math.Max(Min.X, b.Min.X), Math.Max(Min.Y, b.Min.Y), Math.Max(Min.Z, b.Min.Z)),
                new Point3D(Math.Min(Max.X, b.Max.X), Math.Min(Max.Y, b.Max.Y), Math.Min(Max.Z, b.Max.Z)))
            : new BoundingBox3D();

        public BoundingBox3D Extend(Point3D p) => IsEmpty ? new BoundingBox3D(p, p)
            : new BoundingBox3D(new Point3D(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z)),
                new Point3D(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z)));

        public BoundingBox3D Extend(BoundingBox3D b) => b == null || b.IsEmpty ? this : Extend(b.Min).Extend(b.Max);

        public Point3D ClosestPoint(Point3D p) => new Point3D(Clamp(p.X, Min.X, Max.X), Clamp(p.Y, Min.Y, Max.Y), Clamp(p.Z, Min.Z, Max.Z));

        private static double Clamp(double v, double lo, double hi) => v < lo ? lo : v > hi ? hi : v;

        public override bool Equals(object obj) => obj is BoundingBox3D b && b.Min == Min && b.Max == Max;
        public override int GetHashCode() => (Min, Max).GetHashCode();
        public static bool operator ==(BoundingBox3D a, BoundingBox3D b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(BoundingBox3D a, BoundingBox3D b) => !(a == b);
    }

    public class Color
    {
        public Color(double r, double g, double b) { R = r; G = g; B = b; }

        public double R { get; }
        public double G { get; }
        public double B { get; }

        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(1, 1, 1);
        public static Color Red => new Color(1, 0, 0);
        public static Color Green => new Color(0, 1, 0);
        public static Color Blue => new Color(0, 0, 1);

        public static Color FromByteRGB(byte r, byte g, byte b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        public override string ToString() => $"({R}, {G}, {B})";
    }

    public enum Units
    {
        Meters,
        Centimeters,
        Millimeters,
        Feet,
        Inches,
        Yards,
        Kilometers,
        Miles,
        Micrometers,
        Mils,
        Microinches,
    }

    public static class UnitConversion
    {
        private static readonly Dictionary<Units, double> Meters = new Dictionary<Units, double>
        {
            [Units.Meters] = 1, [Units.Centimeters] = 0.01, [Units.Millimeters] = 0.001, [Units.Feet] = 0.3048,
            [Units.Inches] = 0.0254, [Units.Yards] = 0.9144, [Units.Kilometers] = 1000, [Units.Miles] = 1609.344,
            [Units.Micrometers] = 1e-6, [Units.Mils] = 0.0000254, [Units.Microinches] = 0.0000000254,
        };

        /// <summary>Factor that turns a length in <paramref name="from"/> into <paramref name="to"/>.</summary>
        public static double ScaleFactor(Units from, Units to) => Meters[from] / Meters[to];
    }
}
