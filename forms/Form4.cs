/*
 * An eight-row input dialog built like Form3: every value comes back as the raw text in its box,
 * and OK or キャンセル ends ShowDialog with its DialogResult.
 */
using System.Windows.Forms;

namespace selrenex
{
    /// <summary>NC-ANA3's values: heights, step, diameter, compensation, offset number, speed and feed, typed by the user.</summary>
    public class Form4 : Form
    {
        TextBox textBox1;
        TextBox textBox2;
        TextBox textBox3;
        TextBox textBox4;
        TextBox textBox5;
        TextBox textBox6;
        TextBox textBox7;
        TextBox textBox8;
        Button button1;
        Button button2;

        public Form4()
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

        public string testData4
        {
            get { return textBox4.Text; }
            set { textBox4.Text = value; }
        }

        /// <summary>
        /// Any text is accepted here; the codes 1 to 3 for G40, G41 and G42 appear only in the
        /// label.
        /// </summary>
        public string testData5
        {
            get { return textBox5.Text; }
            set { textBox5.Text = value; }
        }

        public string testData6
        {
            get { return textBox6.Text; }
            set { textBox6.Text = value; }
        }

        public string testData7
        {
            get { return textBox7.Text; }
            set { textBox7.Text = value; }
        }

        public string testData8
        {
            get { return textBox8.Text; }
            set { textBox8.Text = value; }
        }

        /// <summary>
        /// Row 7, the last, gets its box at y 12 + 7 × 28 = 208, which leaves room above the
        /// buttons at y 244.
        /// </summary>
        TextBox AddField(int row, string text)
        {
            Controls.Add(new Label { Text = text, Location = new System.Drawing.Point(12, 15 + row * 28), Width = 200 });
            TextBox box = new TextBox { Location = new System.Drawing.Point(220, 12 + row * 28), Width = 100 };
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// The order of these calls decides which box each testData property reads, so testData7 is
        /// the speed and testData8 the feed.
        /// </summary>
        void InitializeComponent()
        {
            textBox1 = AddField(0, "加工開始高さ");
            textBox2 = AddField(1, "加工終了高さ");
            textBox3 = AddField(2, "加工ｽﾃｯﾌﾟ");
            textBox4 = AddField(3, "加工径");
            textBox5 = AddField(4, "工具径補正 < G40--1, G41--2, G42--3 >");
            textBox6 = AddField(5, "補正番号 < D1--1, D2--2, なし--3 >");
            textBox7 = AddField(6, "工具回転数");
            textBox8 = AddField(7, "工具送り速度");
            button1 = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(164, 244) };
            button2 = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(248, 244) };
            Controls.Add(button1);
            Controls.Add(button2);
            CancelButton = button2;
            ClientSize = new System.Drawing.Size(336, 280);
            Text = "穴のミーリング加工プログラム";
        }
    }
}
