// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;
using System.Collections;
using System.Collections.Generic;

#if IJCAD
namespace Itjp.Ijcad.Geometry
#else
namespace GrxCAD.Geometry
#endif
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public Vector2d GetVectorTo(Point2d point) => new Vector2d(point.X - X, point.Y - Y);
    }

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

        public double DistanceTo(Point3d point)
        {
            double dx = point.X - X, dy = point.Y - Y, dz = point.Z - Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        internal double X { get; }
        internal double Y { get; }
        internal double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>The angle between the two vectors, 0 to π, whichever way round.</summary>
        public double GetAngleTo(Vector2d vector)
        {
            double cos = (X * vector.X + Y * vector.Y) / (Length * vector.Length);
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }
    }

    public class Point3dCollection : IEnumerable
    {
        readonly List<Point3d> points = new List<Point3d>();

        internal void Add(Point3d value) => points.Add(value);

        public IEnumerator GetEnumerator() => points.GetEnumerator();
    }

    /// <summary>
    /// An arc segment as a polyline hands it out: its angles run from the start point, so StartAngle is 0
    /// and EndAngle the angle it sweeps.
    /// </summary>
    public class CircularArc3d
    {
        internal CircularArc3d(Point3d center, double radius, double sweep)
        {
            Center = center;
            Radius = radius;
            EndAngle = sweep;
        }

        public Point3d Center { get; }
        public double Radius { get; }
        public double EndAngle { get; }
    }
}
