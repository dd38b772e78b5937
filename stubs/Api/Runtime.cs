// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;
using System.Collections.Generic;

#if IJCAD
namespace Itjp.Ijcad.Runtime
#else
namespace GrxCAD.Runtime
#endif
{
    using DatabaseServices;

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        UsePickSet = 2,
        Redraw = 4,
    }

    /// <summary>Marks a method as the command the user types by GlobalName.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>What the host throws when an operation on the drawing fails.</summary>
    public class Exception : System.Exception
    {
        internal Exception(string message) : base(message) { }
    }

    /// <summary>The runtime class of a drawing object, with the name DXF files give it.</summary>
    public class RXClass
    {
        static readonly Dictionary<Type, string> DxfNames = new Dictionary<Type, string>
        {
            { typeof(Line), "LINE" }, { typeof(Circle), "CIRCLE" }, { typeof(Arc), "ARC" }, { typeof(DBText), "TEXT" },
            { typeof(Polyline), "LWPOLYLINE" }, { typeof(BlockTableRecord), "BLOCK_RECORD" },
        };

        RXClass(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }
        public string DxfName => DxfNames[Type];

        public static RXClass GetClass(Type type) => new RXClass(type);
    }
}
