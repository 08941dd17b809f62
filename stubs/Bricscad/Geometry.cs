// Stand-in for BricsCAD's .NET API (Teigha.Geometry): not BricsCAD, only what the plug-in calls.
using System;
using System.Globalization;

namespace Teigha.Geometry
{
    internal static class Tolerance
    {
        internal const double Equal = 1e-9;

        // a number as the drawing's listing shows it
        internal static string Text(double value) => (Math.Round(value, 6) + 0.0).ToString(CultureInfo.InvariantCulture);
    } // end Tolerance

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        // the vector from the given point to this one
        internal Vector3d Minus(Point3d from) => new Vector3d(X - from.X, Y - from.Y, Z - from.Z);

        public static bool operator ==(Point3d a, Point3d b) => a.Minus(b).Length <= Tolerance.Equal;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d acPoint && this == acPoint;
        public override int GetHashCode() => 0; // equal within a tolerance: no finer hash
        public override string ToString() => "(" + Tolerance.Text(X) + "," + Tolerance.Text(Y) + "," + Tolerance.Text(Z) + ")";
    } // end Point3d

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        internal double Length => Math.Sqrt(DotProduct(this));

        public Vector3d MultiplyBy(double value) => new Vector3d(X * value, Y * value, Z * value);
        internal double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        internal Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public override string ToString() => new Point3d(X, Y, Z).ToString();
    } // end Vector3d

    public class Plane : IDisposable
    {
        internal Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            Normal = normal.MultiplyBy(1 / normal.Length);
        }

        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis) : this(origin, uAxis.CrossProduct(vAxis)) { }

        public Plane(Point3d point1, Point3d point2, Point3d point3) : this(point1, point2.Minus(point1), point3.Minus(point1)) { }

        internal Point3d Origin { get; }
        public Vector3d Normal { get; }

        internal double DistanceTo(Point3d point) => Math.Abs(point.Minus(Origin).DotProduct(Normal));

        // the same plane: parallel normals, and the other's origin lies on this one
        public bool IsCoplanarTo(Plane otherPlane) =>
            Normal.CrossProduct(otherPlane.Normal).Length <= Tolerance.Equal && DistanceTo(otherPlane.Origin) <= Tolerance.Equal;

        public void Dispose() { }
        public override string ToString() => "plane " + Origin + " normal " + Normal;
    } // end Plane
} // end namespace
