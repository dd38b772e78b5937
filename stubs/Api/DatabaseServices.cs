// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;
using System.Collections.Generic;
using System.Globalization;

#if IJCAD
namespace Itjp.Ijcad.DatabaseServices
#else
namespace GrxCAD.DatabaseServices
#endif
{
    /// <summary>A drawing held in memory: every object appended to it, by handle.</summary>
    public class Database
    {
        readonly List<DBObject> objects = new List<DBObject>();

        internal ObjectId Add(DBObject obj)
        {
            objects.Add(obj);
            obj.Handle = new Handle(objects.Count);
            obj.ObjectId = new ObjectId(obj);
            Console.WriteLine("\n" + obj.GetType().Name + " " + obj.Handle);
            return obj.ObjectId;
        }

        /// <summary>The object whose handle (hexadecimal) is given, or ObjectId.Null.</summary>
        internal ObjectId Find(string handle)
        {
            long value;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return ObjectId.Null;
            DBObject obj = objects.Find(o => o.Handle.Value == value && !o.IsErased);
            return obj == null ? ObjectId.Null : obj.ObjectId;
        }
    }

    public struct Handle
    {
        public Handle(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public override string ToString() => Value.ToString("X", CultureInfo.InvariantCulture);
    }

    public struct ObjectId
    {
        internal readonly DBObject Object;

        internal ObjectId(DBObject obj)
        {
            Object = obj;
        }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Object == null;
        public Handle Handle => Object.Handle;

        public static bool operator ==(ObjectId a, ObjectId b) => a.Object == b.Object;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Object != b.Object;
        public override bool Equals(object obj) => obj is ObjectId other && other.Object == Object;
        public override int GetHashCode() => Object == null ? 0 : Object.GetHashCode();
        public override string ToString() => IsNull ? "(0)" : "(" + Handle + ")";
    }

    public abstract class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public Handle Handle { get; internal set; }
        public bool IsErased { get; private set; }

        public void Erase() => IsErased = true;
        public void Dispose() { }
    }

    public abstract class Entity : DBObject
    {
    }
}
