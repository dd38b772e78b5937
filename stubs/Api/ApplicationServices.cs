// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself:
// only the members the plug-ins call. Compiled twice; IJCAD chooses the namespace.
using System;
using System.Windows.Forms;

#if IJCAD
namespace Itjp.Ijcad.ApplicationServices
#else
namespace GrxCAD.ApplicationServices
#endif
{
    using DatabaseServices;
    using EditorInput;

    public static class Application
    {
        /// <summary>The documents open in the host: one drawing, reading prompts from standard input.</summary>
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "PLATFORM": return Environment.OSVersion + (Environment.Is64BitProcess ? " x64" : " x86");
                default: throw new ArgumentException("unknown system variable " + name);
            }
        }

        public static DialogResult ShowModalDialog(Form form) => form.ShowDialog();

        public static void ShowModelessDialog(Form form) => form.Show();
    }

#if IJCAD
    namespace Core
    {
        /// <summary>IJCAD's second entry point to the same application.</summary>
        public static class Application
        {
            public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;
            public static object GetSystemVariable(string name) => ApplicationServices.Application.GetSystemVariable(name);
            public static DialogResult ShowModalDialog(Form form) => ApplicationServices.Application.ShowModalDialog(form);
        }
    }
#endif

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        public Database Database { get; } = new Database();
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;

        public Document()
        {
            Editor = new Editor(this);
        }
    }
}
