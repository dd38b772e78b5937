/*
 * Shows Form5, Form6 and Form7 modally through HostRunner.Answer, which acts on a form once it is
 * visible. Each test checks the DialogResult and the data the form hands back, through its
 * testData fields or, for Form7, through the file it names.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace selrenex.Tests
{
    public class FormTests
    {
        [Fact]
        public void Form5_hands_back_the_value_the_user_edited()
        {
            using (var form = new Form5 { testData1 = "300.000", testData6 = "1.000" })
            {
                DialogResult result = HostRunner.Answer(form, () =>
                {
                    // Only the box showing testData6's starting value is edited, so testData1 must
                    // come back exactly as it went in.
                    HostRunner.Find<TextBox>(form, t => t.Text == "1.000").Text = "0.500";
                    HostRunner.Find<Button>(form, b => b.Text == "OK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("0.500", form.testData6);
                Assert.Equal("300.000", form.testData1);
            }
        }

        [Theory]
        [InlineData("OK", DialogResult.OK)]
        [InlineData("キャンセル", DialogResult.Cancel)]
        public void Form6_returns_OK_to_go_on_and_Cancel_to_stop(string button, DialogResult expected)
        {
            using (var form = new Form6 { testData111 = "A.NC" })
            {
                // The button is found by its caption, and the expected result is what ShowDialog
                // returns once that button is clicked.
                DialogResult result = HostRunner.Answer(form, () =>
                    HostRunner.Find<Button>(form, b => b.Text == button).PerformClick());
                Assert.Equal(expected, result);
            }
        }

        [Fact]
        public void Form7_shows_the_file_and_writes_the_edit_back()
        {
            string path = Path.GetTempFileName();
            // Form7 opens the file named by testData1, so a fresh temp file gives it known content
            // to show.
            File.WriteAllText(path, "G00 X0 Y0");
            string shown = null;
            using (var form = new Form7 { testData1 = path })
            {
                DialogResult result = HostRunner.Answer(form, () =>
                {
                    // The multiline box holds the file's text; its starting text is kept before
                    // the edit so the display can be checked afterwards.
                    TextBox text = HostRunner.Find<TextBox>(form, t => t.Multiline);
                    shown = text.Text;
                    text.Text = "G01 X10 Y5";
                    HostRunner.Find<Button>(form, b => b.Text == "OK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
            }
            Assert.Equal("G00 X0 Y0", shown);
            // After OK the file holds the edited text in place of what it held before.
            Assert.Equal("G01 X10 Y5", File.ReadAllText(path));
        }
    }
}
