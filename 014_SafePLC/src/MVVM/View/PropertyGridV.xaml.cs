/*
 * Code-behind for the property grid user control; its constructor only builds the content defined
 * in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for PropertyGridV.xaml
    /// </summary>
    public partial class PropertyGridV : UserControl
    {
        public PropertyGridV()
        {
            InitializeComponent();
        }
    }
}
