using System.Windows.Controls;

namespace SafePmt.Application.Views.Ribbon
{
    /// <summary>
    /// The shell's ribbon; RibbonService puts the modules' commands into its default page category.
    /// </summary>
    public partial class RibbonView : UserControl
    {
        public RibbonView()
        {
            InitializeComponent();
        }
    }
}
