using System.Windows.Forms;
namespace LorbeRex
{
    public partial class DialogForm : Form
    {
    }
}
