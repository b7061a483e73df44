/*
 * Supplies the window factory interface with a new DevExpress DXWindow on every call.
 */
using DevExpress.Xpf.Core;
using SafePLCBase.Interfaces;
using System.Windows;


namespace SafePLCApp.Core
{
    class DXWindowProvider : IWindowProvider
    {
        public Window GetWindow()
        {
            return new DXWindow();
        }
    } //class
}
