/*
 * Loads the whole file into a multiline box on Load and writes the box back over the file on OK;
 * testData1 must hold the path before the form is shown.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace selrenex
{
    /// <summary>NC-EDIT's editor: shows the text of the file testData1 names; OK saves the edit back.</summary>
    public class Form7 : Form
    {
        Label label1;
        TextBox textBox1;
        Button button1;
        Button button2;

        public Form7()
        {
            InitializeComponent();
        }

        public string testData1
        {
            get { return label1.Text; }
            set { label1.Text = value; }
        }

        void Form7_Load(object sender, EventArgs e)
        {
            textBox1.Text = File.ReadAllText(testData1);
        }

        /// <summary>
        /// This handler runs before the OK DialogResult closes the form; キャンセル has no handler, so
        /// it saves nothing.
        /// </summary>
        void button1_Click(object sender, EventArgs e)
        {
            File.WriteAllText(testData1, textBox1.Text);
        }

        void InitializeComponent()
        {
            label1 = new Label { Dock = DockStyle.Top, Height = 24 };
            textBox1 = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, AcceptsTab = true, WordWrap = false };
            button1 = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(8, 6) };
            button2 = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(92, 6) };
            button1.Click += button1_Click;
            Panel panel1 = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            panel1.Controls.Add(button1);
            panel1.Controls.Add(button2);
            Controls.Add(textBox1);
            Controls.Add(panel1);
            Controls.Add(label1);
            CancelButton = button2;
            ClientSize = new System.Drawing.Size(640, 480);
            Text = "エディタプログラム";
            Load += Form7_Load;
        }
    }
}
