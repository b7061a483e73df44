using System.Windows.Forms;

namespace SafePLC2_Tester
    {
    /// <summary>
    /// Asks for the password that guards template creation. The caller reads PasstextBox after the
    /// dialog closes with OK.
    /// </summary>
    public partial class PassForm : Form
        {
        public PassForm()
            {
            InitializeComponent();
            }
        }
    }
