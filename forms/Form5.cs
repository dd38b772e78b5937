/*
 * A ten-row dialog shown after the prompts: the caller fills each testData property, the user may
 * change any box, and after OK the same properties give back the edited text, still unparsed.
 */
using System.Windows.Forms;

namespace selrenex
{
    /// <summary>Confirm dialog of the pocket-milling commands: shows the values typed at the prompts for editing; the command reads them back after OK.</summary>
    public class Form5 : Form
    {
        TextBox textBox1;
        TextBox textBox2;
        TextBox textBox3;
        TextBox textBox4;
        TextBox textBox5;
        TextBox textBox6;
        TextBox textBox7;
        TextBox textBox8;
        TextBox textBox9;
        TextBox textBox10;
        Button button1;
        Button button2;

        public Form5()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Here testData1 is the feed rate and testData2 the speed, the reverse of the order of the
        /// last two fields in Form4.
        /// </summary>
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

        public string testData9
        {
            get { return textBox9.Text; }
            set { textBox9.Text = value; }
        }

        public string testData10
        {
            get { return textBox10.Text; }
            set { textBox10.Text = value; }
        }

        /// <summary>
        /// Row 9 puts its box at y 12 + 9 × 28 = 264, so the buttons at y 300 sit one row below it.
        /// </summary>
        TextBox AddField(int row, string text)
        {
            Controls.Add(new Label { Text = text, Location = new System.Drawing.Point(12, 15 + row * 28), Width = 200 });
            TextBox box = new TextBox { Location = new System.Drawing.Point(220, 12 + row * 28), Width = 100 };
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// The compensation label lists codes 0 to 2, where Form4's lists 1 to 3 for the same three
        /// G codes; testData9 is the offset spacing and testData10 the compensation.
        /// </summary>
        void InitializeComponent()
        {
            textBox1 = AddField(0, "工具送り速度");
            textBox2 = AddField(1, "工具回転数");
            textBox3 = AddField(2, "早送り高さ");
            textBox4 = AddField(3, "加工開始高さ");
            textBox5 = AddField(4, "加工終了高さ");
            textBox6 = AddField(5, "加工ｽﾃｯﾌﾟ");
            textBox7 = AddField(6, "座標系設定 X");
            textBox8 = AddField(7, "座標系設定 Y");
            textBox9 = AddField(8, "ｵﾌｾｯﾄ間隔");
            textBox10 = AddField(9, "工具径補正 < G40--0, G41--1, G42--2 >");
            button1 = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(164, 300) };
            button2 = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(248, 300) };
            Controls.Add(button1);
            Controls.Add(button2);
            CancelButton = button2;
            ClientSize = new System.Drawing.Size(336, 336);
            Text = "加工条件の確認";
        }
    }
}
