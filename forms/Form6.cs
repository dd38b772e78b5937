/*
 * The file name goes only in the upper label through testData111, with a fixed question under it;
 * each button closes ShowDialog with its own DialogResult.
 */
using System.Windows.Forms;

namespace selrenex
{
    /// <summary>Overwrite confirmation for the existing file testData111 names: OK goes on, キャンセル stops the command.</summary>
    public class Form6 : Form
    {
        Label label1;
        Label label2;
        Button button1;
        Button button2;

        public Form6()
        {
            InitializeComponent();
        }

        public string testData111
        {
            get { return label1.Text; }
            set { label1.Text = value; }
        }

        void InitializeComponent()
        {
            label1 = new Label { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(396, 40) };
            label2 = new Label { Text = "ファイルは既に存在します。上書きしますか？", Location = new System.Drawing.Point(12, 56), Size = new System.Drawing.Size(396, 24) };
            button1 = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(248, 88) };
            button2 = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(332, 88) };
            Controls.Add(label1);
            Controls.Add(label2);
            Controls.Add(button1);
            Controls.Add(button2);
            CancelButton = button2;
            ClientSize = new System.Drawing.Size(420, 124);
            Text = "上書き確認";
        }
    }
}
