// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;

#if IJCAD
namespace Itjp.Ijcad.Runtime
#else
namespace GrxCAD.Runtime
#endif
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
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
}
