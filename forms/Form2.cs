using System.Windows.Forms;

namespace selrenex
{
    /// <summary>Modeless progress window shown while a command reads or writes a file; the command closes it.</summary>
    public class Form2 : Form
    {
        ProgressBar progressBar1;

        public Form2()
        {
            InitializeComponent();
        }

        /// <summary>Percentage done, 0 to 99 as the commands set it.</summary>
        public int Progress
        {
            get { return progressBar1.Value; }
            set { progressBar1.Value = value; }
        }

        void InitializeComponent()
        {
            progressBar1 = new ProgressBar { Dock = DockStyle.Fill, Minimum = 0, Maximum = 100 };
            Controls.Add(progressBar1);
            ClientSize = new System.Drawing.Size(320, 32);
            Text = "処理中";
        }
    }
}
