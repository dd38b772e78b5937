using System.IO;
using System.Windows.Forms;
using Xunit;

namespace selrenex.Tests
{
    public class FormTests
    {
        [Fact]
        public void Form7_shows_the_file_and_writes_the_edit_back()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "G00 X0 Y0");
            string shown = null;
            using (var form = new Form7 { testData1 = path })
            {
                DialogResult result = HostRunner.Answer(form, () =>
                {
                    TextBox text = HostRunner.Find<TextBox>(form, t => t.Multiline);
                    shown = text.Text;
                    text.Text = "G01 X10 Y5";
                    HostRunner.Find<Button>(form, b => b.Text == "OK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
            }
            Assert.Equal("G00 X0 Y0", shown);
            Assert.Equal("G01 X10 Y5", File.ReadAllText(path));
        }
    }
}
