// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;

#if IJCAD
namespace Itjp.Ijcad.EditorInput
#else
namespace GrxCAD.EditorInput
#endif
{
    using ApplicationServices;
    using DatabaseServices;
    using Geometry;

    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text)
        {
            Status = status;
            StringResult = text;
        }

        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string text) : base(status, text) { }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status, null)
        {
            ObjectId = id;
        }

        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    /// <summary>
    /// The command line: messages go to standard output; each prompt writes its message and reads one
    /// line of standard input, where an empty line or the end of input answers Cancel.
    /// </summary>
    public class Editor
    {
        readonly Document document;

        internal Editor(Document document)
        {
            this.document = document;
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        static string Ask(string message)
        {
            Console.Write(message + ": ");
            string line = Console.In.ReadLine();
            return string.IsNullOrWhiteSpace(line) ? null : line.Trim();
        }

        public PromptFileNameResult GetFileNameForOpen(string message)
        {
            string answer = Ask(message);
            return new PromptFileNameResult(answer == null ? PromptStatus.Cancel : PromptStatus.OK, answer);
        }

        /// <summary>An entity is answered by the handle the drawing printed when it was added.</summary>
        public PromptEntityResult GetEntity(string message)
        {
            string answer = Ask(message);
            if (answer == null)
                return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
            ObjectId id = document.Database.Find(answer);
            return new PromptEntityResult(id.IsNull ? PromptStatus.Error : PromptStatus.OK, id);
        }
    }
}
