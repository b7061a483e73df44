using System.Windows.Forms;
namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
    }
}
