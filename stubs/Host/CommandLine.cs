// Stand-in for the CAD host program, not the host itself: `mono CadHost.exe <plug-in.dll>` loads the
// plug-in and runs the [CommandMethod] whose name is typed at the `Command: ` prompt.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace CadHost
{
    public static class CommandLine
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Run(Assembly.LoadFrom(args[0]));
        }

        /// <summary>Reads command names from standard input until its end.</summary>
        public static void Run(Assembly plugin)
        {
            while (true)
            {
                Console.Write("Command: ");
                string name = Console.In.ReadLine();
                if (name == null)
                    return;
                name = name.Trim();
                if (name.Length == 0)
                    continue;
                try
                {
                    if (!Execute(plugin, name))
                        Console.WriteLine("Unknown command \"" + name + "\".");
                }
                catch (Exception e)
                {
                    Console.WriteLine("\n" + e);
                }
            }
        }

        /// <summary>
        /// Runs the command of that name (case-insensitive), a static method directly, an instance method
        /// on a new instance of its class; false when the plug-in has no such command.
        /// </summary>
        public static bool Execute(Assembly plugin, string name)
        {
            foreach (Type type in plugin.GetTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
                    foreach (object attribute in method.GetCustomAttributes(false))
                    {
                        Type kind = attribute.GetType();
                        if (kind.Name != "CommandMethodAttribute"
                            || !string.Equals((string)kind.GetProperty("GlobalName").GetValue(attribute), name, StringComparison.OrdinalIgnoreCase))
                            continue;
                        try
                        {
                            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), null);
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                        return true;
                    }
            return false;
        }
    }
}
