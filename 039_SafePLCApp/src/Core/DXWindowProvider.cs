/*
 * Implements IWindowProvider by creating a new DXWindow on every GetWindow call, never reusing
 * one.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using SafePLCBase.Interfaces;

namespace SafePLCApp.Core
{
    internal class DXWindowProvider : IWindowProvider
    {

        public Window GetWindow()
        {
            return new DXWindow();
        }

    }
}
