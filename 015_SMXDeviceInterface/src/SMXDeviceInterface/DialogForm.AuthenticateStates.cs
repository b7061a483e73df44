using System.Windows.Forms;

namespace SMXDeviceInterface
{
    public partial class DialogForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Authentication state
        /// </summary>
        public enum Authenticate_States { None = 0, Check, Allow, Deny, NotLogged = None, Authenticate_State_Succeeded = Allow };
    }
}
