using System.Windows.Forms;

namespace selrenex
{
    /// <summary>Base class of both command classes: a plain form.</summary>
    public class Form1 : Form
    {
    }
}
