extern alias gstarcad;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CadHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace selrenex.Tests
{
    /// <summary>Types command names into the host example in-process and answers the windows they show.</summary>
    static class HostRunner
    {
        public static readonly Assembly Ijcad = typeof(NcCommands).Assembly;
        public static readonly Assembly Gstarcad = typeof(gstarcad::selrenex.CuttingPathPlugin).Assembly;

        /// <summary>
        /// Runs the command with a line of input pending, closes the message box it shows and returns
        /// the box's caption and text, and the input the command left unread.
        /// </summary>
        public static (string caption, string text, string unread) Run(Assembly plugin, string name)
        {
            var input = new StringReader("pending\n");
            Console.SetIn(input);
            string caption = null, text = null;
            WhenShown(() =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null)
                    return false;
                caption = box.Text;
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
                return true;
            }, () => Assert.True(CommandLine.Execute(plugin, name), name + " is not a command"));
            return (caption, text, input.ReadToEnd());
        }

        /// <summary>Shows the form modally and runs answer on it once it is up; returns its result.</summary>
        public static DialogResult Answer(Form form, Action answer)
        {
            DialogResult result = DialogResult.None;
            WhenShown(() =>
            {
                if (!form.Visible)
                    return false;
                answer();
                return true;
            }, () => result = form.ShowDialog());
            return result;
        }

        static void WhenShown(Func<bool> handled, Action show)
        {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    if (handled())
                        timer.Stop();
                };
                timer.Start();
                show();
            }
        }

        public static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                T found = child as T;
                if (found == null || !match(found))
                    found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
