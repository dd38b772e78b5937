// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

#if IJCAD
namespace Itjp.Ijcad.EditorInput
#else
namespace GrxCAD.EditorInput
#endif
{
    using ApplicationServices;
    using DatabaseServices;
    using Geometry;
    using Runtime;

    public enum PromptStatus
    {
        OK = 5100,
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

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status, null)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value) : base(status, null)
        {
            Value = value;
        }

        public int Value { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status, null)
        {
            ObjectId = id;
        }

        public ObjectId ObjectId { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(SelectionSet value) : base(value == null ? PromptStatus.Error : PromptStatus.OK, null)
        {
            Value = value;
        }

        internal PromptSelectionResult(PromptStatus status) : base(status, null) { }

        public SelectionSet Value { get; }
    }

    public class PromptOptions
    {
        internal PromptOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }

        /// <summary>With UseBasePoint, a point may be answered relative to it as @dx,dy.</summary>
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<Type> AllowedClasses = new List<Type>();

        public PromptEntityOptions(string message) : base(message) { }

        public void AddAllowedClass(Type type, bool exactMatch) => AllowedClasses.Add(type);

        internal string RejectMessage;

        public void SetRejectMessage(string message) => RejectMessage = message;
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
    }

    /// <summary>Keeps the entities whose DXF name is one of the filter's Start values (comma-separated).</summary>
    public class SelectionFilter
    {
        readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value)
        {
            values = value;
        }

        internal bool Matches(Entity entity) =>
            values.Where(v => v.TypeCode == (int)DxfCode.Start)
                  .All(v => ((string)v.Value).Split(',').Contains(entity.ObjectId.ObjectClass.DxfName, StringComparer.OrdinalIgnoreCase));
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids)
        {
            this.ids = ids;
        }

        public SelectedObject this[int index] => new SelectedObject(ids[index]);
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id)
        {
            ObjectId = id;
        }

        public ObjectId ObjectId { get; }
    }

    /// <summary>
    /// The command line: messages go to standard output; each prompt writes its message and reads one
    /// line of standard input, where an empty line or the end of input answers Cancel.
    /// </summary>
    public class Editor
    {
        internal Editor(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        Database Drawing => Document.Database;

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

        static bool TryNumbers(string answer, out double[] numbers)
        {
            string[] parts = answer.Split(',');
            numbers = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                    return false;
            return true;
        }

        public PromptResult GetString(string message)
        {
            string answer = Ask(message);
            return new PromptResult(answer == null ? PromptStatus.Cancel : PromptStatus.OK, answer);
        }

        public PromptFileNameResult GetFileNameForOpen(string message)
        {
            string answer = Ask(message);
            return new PromptFileNameResult(answer == null ? PromptStatus.Cancel : PromptStatus.OK, answer);
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null)
                return new PromptDoubleResult(PromptStatus.Cancel, 0);
            double value;
            bool ok = double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return new PromptDoubleResult(ok ? PromptStatus.OK : PromptStatus.Error, value);
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null)
                return new PromptIntegerResult(PromptStatus.Cancel, 0);
            int value;
            bool ok = int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return new PromptIntegerResult(ok ? PromptStatus.OK : PromptStatus.Error, value);
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        /// <summary>A point is answered as x,y or x,y,z; with a base point also as @dx,dy[,dz].</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null)
                return new PromptPointResult(PromptStatus.Cancel, new Point3d());
            bool relative = options.UseBasePoint && answer.StartsWith("@");
            double[] xyz;
            if (!TryNumbers(relative ? answer.Substring(1) : answer, out xyz) || xyz.Length < 2 || xyz.Length > 3)
                return new PromptPointResult(PromptStatus.Error, new Point3d());
            Point3d origin = relative ? options.BasePoint : new Point3d();
            return new PromptPointResult(PromptStatus.OK,
                new Point3d(origin.X + xyz[0], origin.Y + xyz[1], origin.Z + (xyz.Length == 3 ? xyz[2] : 0)));
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        /// <summary>An entity is answered by the handle the drawing printed when it was added.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Message);
                if (answer == null)
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                ObjectId id = Drawing.Find(answer);
                if (id.IsNull)
                    return new PromptEntityResult(PromptStatus.Error, id);
                if (options.AllowedClasses.Count == 0 || options.AllowedClasses.Any(t => t.IsInstanceOfType(id.Object)))
                    return new PromptEntityResult(PromptStatus.OK, id);
                Console.WriteLine(options.RejectMessage ?? "\n" + id.ObjectClass.DxfName + " is not allowed.");
            }
        }

        /// <summary>A selection is answered as the handles of its entities on one line.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            string answer = Ask(options.MessageForAdding);
            if (answer == null)
                return new PromptSelectionResult(PromptStatus.Cancel);
            ObjectId[] ids = answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Drawing.Find).ToArray();
            return new PromptSelectionResult(ids.Any(id => id.IsNull) ? null : new SelectionSet(ids));
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            ObjectId[] ids = Drawing.Entities.Where(filter.Matches).Select(e => e.ObjectId).ToArray();
            return new PromptSelectionResult(ids.Length == 0 ? null : new SelectionSet(ids));
        }

        /// <summary>The pick-first set: the stand-in has no view to pick in, so it is always empty.</summary>
        public PromptSelectionResult SelectImplied() => new PromptSelectionResult(null);

        /// <summary>The entity added last.</summary>
        public PromptSelectionResult SelectLast()
        {
            Entity last = Drawing.Entities.LastOrDefault();
            return new PromptSelectionResult(last == null ? null : new SelectionSet(new[] { last.ObjectId }));
        }
    }
}
