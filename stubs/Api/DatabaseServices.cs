// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

#if IJCAD
namespace Itjp.Ijcad.DatabaseServices
#else
namespace GrxCAD.DatabaseServices
#endif
{
    using Geometry;
    using Runtime;

    /// <summary>A drawing held in memory: model space and every object appended to it, by handle.</summary>
    public class Database
    {
        readonly List<DBObject> objects = new List<DBObject>();
        long lastHandle;

        public Database()
        {
            TransactionManager = new TransactionManager(this);
            CurrentSpaceId = Add(new BlockTableRecord(this), false);
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId CurrentSpaceId { get; }

        internal ObjectId Add(DBObject obj, bool print = true)
        {
            objects.Add(obj);
            obj.Handle = ++lastHandle;
            obj.ObjectId = new ObjectId(obj);
            if (print)
                Console.WriteLine("\n" + obj.GetType().Name + " " + obj.Handle.ToString("X"));
            return obj.ObjectId;
        }

        internal void Remove(DBObject obj) => objects.Remove(obj);

        /// <summary>The entities not erased, oldest first.</summary>
        internal IEnumerable<Entity> Entities
        {
            get
            {
                foreach (DBObject obj in objects)
                    if (obj is Entity entity && !entity.IsErased)
                        yield return entity;
            }
        }

        /// <summary>The entity whose handle (hexadecimal) is given, or ObjectId.Null.</summary>
        internal ObjectId Find(string handle)
        {
            long value;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return ObjectId.Null;
            foreach (Entity entity in Entities)
                if (entity.Handle == value)
                    return entity.ObjectId;
            return ObjectId.Null;
        }
    }

    public struct ObjectId
    {
        internal readonly DBObject Object;

        internal ObjectId(DBObject obj)
        {
            Object = obj;
        }

        internal static ObjectId Null => default(ObjectId);
        internal bool IsNull => Object == null;
        public RXClass ObjectClass => Object == null ? null : RXClass.GetClass(Object.GetType());
    }

    public class ObjectIdCollection : IEnumerable
    {
        readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectIdCollection(ObjectId[] ids)
        {
            this.ids.AddRange(ids);
        }

        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    public abstract class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        internal long Handle { get; set; }
        internal bool IsErased { get; private set; }

        // The in-memory drawing keeps no open modes: every object it hands out may be written.
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        public void Erase() => IsErased = true;
        public void Dispose() { }
    }

    /// <summary>Model space: entities appended to it join the drawing.</summary>
    public class BlockTableRecord : DBObject
    {
        readonly Database database;

        internal BlockTableRecord(Database database)
        {
            this.database = database;
        }

        public ObjectId AppendEntity(Entity entity) => database.Add(entity);
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        public string Linetype { get; set; } = "ByLayer";
        public int ColorIndex { get; set; } = 256;

        /// <summary>Adds the points a stretch moves (vertices, ends, positions) to points.</summary>
        public virtual void GetStretchPoints(Point3dCollection points) { }
    }

    public class Line : Entity
    {
        readonly Point3d start, end;

        public Line(Point3d pointer1, Point3d pointer2)
        {
            start = pointer1;
            end = pointer2;
        }

        public override void GetStretchPoints(Point3dCollection points)
        {
            points.Add(start);
            points.Add(end);
        }
    }

    public class Circle : Entity
    {
        public Point3d Center { get; }
        public double Radius { get; }

        public override void GetStretchPoints(Point3dCollection points) => points.Add(Center);
    }

    /// <summary>An arc counter-clockwise from StartAngle to EndAngle (radians) about Center.</summary>
    public class Arc : Entity
    {
        readonly Point3d center;
        readonly double radius, startAngle, endAngle;

        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        Point3d At(double angle) => new Point3d(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle), center.Z);

        public override void GetStretchPoints(Point3dCollection points)
        {
            points.Add(At(startAngle));
            points.Add(At(endAngle));
        }
    }

    public class DBText : Entity
    {
        public string TextString { get; } = "";
    }

    public enum SegmentType
    {
        Line = 0,
        Arc = 1,
        Coincident = 2,
        Point = 3,
        Empty = 4,
    }

    /// <summary>A lightweight polyline: 2D vertices with the bulge of the segment that starts at each.</summary>
    public class Polyline : Entity
    {
        readonly List<Point2d> vertices = new List<Point2d>();
        readonly List<double> bulges = new List<double>();

        public int NumberOfVertices => vertices.Count;

        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].X, vertices[index].Y, 0);

        public SegmentType GetSegmentType(int index)
        {
            if (vertices.Count == 1)
                return SegmentType.Point;
            if (index >= vertices.Count - 1)
                return SegmentType.Empty;
            if (vertices[index].GetVectorTo(vertices[index + 1]).Length == 0)
                return SegmentType.Coincident;
            return bulges[index] == 0 ? SegmentType.Line : SegmentType.Arc;
        }

        /// <summary>The arc segment from vertex index: its bulge is tan(sweep / 4), positive counter-clockwise.</summary>
        public CircularArc3d GetArcSegmentAt(int index)
        {
            Point2d start = vertices[index], end = vertices[index + 1];
            double sweep = 4 * Math.Atan(Math.Abs(bulges[index]));
            double chord = start.GetVectorTo(end).Length;
            double radius = chord / (2 * Math.Sin(sweep / 2));
            double toCenter = radius * Math.Cos(sweep / 2) * Math.Sign(bulges[index]);
            Point2d center = new Point2d(
                (start.X + end.X) / 2 - (end.Y - start.Y) / chord * toCenter,
                (start.Y + end.Y) / 2 + (end.X - start.X) / chord * toCenter);
            return new CircularArc3d(new Point3d(center.X, center.Y, 0), radius, sweep);
        }

        public override void GetStretchPoints(Point3dCollection points)
        {
            for (int i = 0; i < vertices.Count; i++)
                points.Add(GetPoint3dAt(i));
        }
    }

    public class TransactionManager
    {
        readonly Database database;

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        public Transaction StartTransaction() => new Transaction(database);
    }

    /// <summary>Objects added in a transaction stay in the drawing only when it is committed.</summary>
    public class Transaction : IDisposable
    {
        readonly Database database;
        readonly List<DBObject> added = new List<DBObject>();
        bool ended;

        internal Transaction(Database database)
        {
            this.database = database;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull)
                throw new Exception("eNullObjectId");
            if (id.Object.IsErased && !openErased)
                throw new Exception("eWasErased");
            return id.Object;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
                added.Add(obj);
        }

        public void Commit()
        {
            ended = true;
        }

        public void Abort()
        {
            if (!ended)
                added.ForEach(database.Remove);
            ended = true;
        }

        public void Dispose() => Abort();
    }

    public enum LispDataType
    {
        Double = 5001,
        Point2d = 5002,
        Text = 5005,
        ObjectId = 5006,
        Point3d = 5009,
    }

    public enum DxfCode
    {
        Start = 0,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }
    }

    /// <summary>A list of typed values, as handed to the host's command engine.</summary>
    public class ResultBuffer : IDisposable
    {
        readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values)
        {
            this.values.AddRange(values);
        }

        public void Add(TypedValue value) => values.Add(value);

        /// <summary>The native resbuf chain: the stand-in has no native host, so there is none.</summary>
        public IntPtr ResbufObject => IntPtr.Zero;

        public void Dispose() { }
    }
}
