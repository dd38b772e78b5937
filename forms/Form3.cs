/*
 * A three-row input dialog where each testData property reads or writes one box's Text as typed,
 * leaving parsing to the caller. OK or キャンセル ends ShowDialog with its DialogResult, and Escape
 * acts as キャンセル.
 */
using System.Windows.Forms;

namespace selrenex
{
    /// <summary>NC-ARA's values: start height, final depth and depth step, typed by the user.</summary>
    public class Form3 : Form
    {
        TextBox textBox1;
        TextBox textBox2;
        TextBox textBox3;
        Button button1;
        Button button2;

        public Form3()
        {
            InitializeComponent();
        }

        public string testData1
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public string testData2
        {
            get { return textBox2.Text; }
            set { textBox2.Text = value; }
        }

        public string testData3
        {
            get { return textBox3.Text; }
            set { textBox3.Text = value; }
        }

        /// <summary>
        /// Rows are 28 pixels apart, with the label 3 pixels below its box: row 2 puts the box at y
        /// 68 and the label at 71.
        /// </summary>
        TextBox AddField(int row, string text)
        {
            Controls.Add(new Label { Text = text, Location = new System.Drawing.Point(12, 15 + row * 28), Width = 200 });
            TextBox box = new TextBox { Location = new System.Drawing.Point(220, 12 + row * 28), Width = 100 };
            Controls.Add(box);
            return box;
        }

        void InitializeComponent()
        {
            textBox1 = AddField(0, "加工開始高さ");
            textBox2 = AddField(1, "加工終了高さ");
            textBox3 = AddField(2, "加工ｽﾃｯﾌﾟ");
            button1 = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(164, 104) };
            button2 = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(248, 104) };
            Controls.Add(button1);
            Controls.Add(button2);
            CancelButton = button2;
            ClientSize = new System.Drawing.Size(336, 140);
            Text = "荒加工ＮＣデータ変換プログラム";
        }
    }
}
