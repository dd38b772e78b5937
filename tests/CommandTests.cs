/*
 * Runs commands in both plug-in assemblies through HostRunner and checks the results. Each command
 * is typed as the host would type it, and the message box it raises is read and closed. A pending
 * line of input shows whether the command asked for anything. The private polar helpers are
 * reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace selrenex.Tests
{
    public class CommandTests
    {
        const string Trial = "体験期限が過ぎました";

        /// <summary>
        /// These are fifteen commands, so TrialRuns yields 30 cases across the two plug-ins.
        /// NC-ana2 still resolves because Execute compares names without regard to case.
        /// </summary>
        static readonly string[] TrialCommands =
        {
            "NC-EDIT", "NC-ANA", "NC-ANA1", "NC-ana2", "NC-ANA3", "NC-ANA4", "NC-ANA5", "NC-CH", "NC-ARA",
            "NC-POK", "NC-POK1", "NC-POK2", "NC-POK3", "NC-WED", "NC-WED1",
        };

        public static IEnumerable<object[]> TrialRuns()
        {
            foreach (string name in TrialCommands)
            {
                yield return new object[] { "ijcad", name };
                yield return new object[] { "gstarcad", name };
            }
        }

        static Assembly Plugin(string plugin) => plugin == "ijcad" ? HostRunner.Ijcad : HostRunner.Gstarcad;

        [Theory]
        [MemberData(nameof(TrialRuns))]
        public void Command_past_the_trial_shows_the_expiry_box_and_asks_nothing(string plugin, string name)
        {
            // Run puts one pending line on standard input, closes the first message box it finds,
            // and hands back that box's caption and text.
            var (caption, text, unread) = HostRunner.Run(Plugin(plugin), name);

            Assert.Equal(("体験版", Trial), (caption, text));
            // The pending line comes back whole only if the command read nothing from standard
            // input, so any prompt fails the test.
            Assert.Equal("pending\n", unread);
        }

        [Theory]
        [InlineData("ijcad", "Sample Works製\u3000IJCAD版CAMｿﾌﾄ  Version24a.0   '25.1.1")]
        [InlineData("gstarcad", "Sample Works製　IJCAD版CAMｿﾌﾄ  Version5.23   '25.1.1")]
        public void Version_shows_the_plugins_version_box(string plugin, string version)
        {
            // The lower-case name reaches the command through the case-insensitive lookup in
            // Execute.
            var (caption, text, unread) = HostRunner.Run(Plugin(plugin), "nc-ver");

            Assert.Equal(("Version", version), (caption, text));
            Assert.Equal("pending\n", unread);
        }

        [Theory]
        [InlineData("ijcad", "selrenex.NcCommands")]
        [InlineData("gstarcad", "selrenex.CuttingPathPlugin")]
        public void Polar_points_lie_at_the_distance_in_the_direction_given_in_radians(string plugin, string commands)
        {
            Type type = Plugin(plugin).GetType(commands);
            object Polar(string name, params double[] start)
            {
                MethodInfo polar = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
                // The first parameter's type is the host's Point2d or Point3d, so the start
                // coordinates become its constructor arguments; the call then passes the angle π/2
                // and the distance 3.
                object point = Activator.CreateInstance(polar.GetParameters()[0].ParameterType, start.Cast<object>().ToArray());
                return polar.Invoke(null, new[] { point, Math.PI / 2, 3.0 });
            }
            double Get(object point, string axis) => (double)point.GetType().GetProperty(axis).GetValue(point);

            object flat = Polar("Polar2Points", 1, 2), raised = Polar("Polar3Points", 1, 2, 7);

            // (1, 2) moved 3 along π/2 gives cos ≈ 0 and sin = 1, so X stays 1 and Y becomes 5; Z
            // keeps 7; each is compared to 9 decimal places.
            Assert.Equal(1, Get(flat, "X"), 9);
            Assert.Equal(5, Get(flat, "Y"), 9);
            Assert.Equal(1, Get(raised, "X"), 9);
            Assert.Equal(5, Get(raised, "Y"), 9);
            Assert.Equal(7, Get(raised, "Z"), 9);
        }
    }
}
