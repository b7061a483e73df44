/*
 * Adds function-block connectors to the active device interface from the logical items that are
 * selected. CanExecute requires the base checks to pass and an active real device interface that
 * reports IsInitialized. OnExecute collects every connector from all schemes of each selected
 * LogicalItemVM, keeps only those whose IDP_Symbol_Address dynamic property holds a non-empty
 * string, passes each one to AddFunctionBlockConnector, and then calls ClearSelSet.
 */
using SafePLC.Core.Commands.DeviceInterfaceCommands;
using SafePLC.CustomHMI;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Parser;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using Microsoft.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Polenter.Serialization;
using System.IO.Compression;
using System.Windows.Interactivity;
using SafeIoniC;
using SafeIoniC.Ethernet;
using GalaSoft.MvvmLight.Command;


namespace SafePLC.Core.Commands
{
    class AddFunctionBlockCommand : DeviceInterfaceBaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter)) return false;
            if (MainVM.DocVM.ActiveRealDeviceInterfaceVM == null) return false;
            return MainVM.DocVM.ActiveRealDeviceInterfaceVM.IsInitialized;
        }

        protected override bool OnExecute(object parameter)
        {
            var selSet = MainVM.DocVM.SelectionSet;

            //Get all Connector on SelectionSet
            var listOfAllConnectors = selSet.OfType<LogicalItemVM>().SelectMany(li => li.GetAllConnectorsFromAllSchemes());
            //filter all connectors that have a symbol address
            IEnumerable<VisualConnectorVM> allConnectors = listOfAllConnectors.Where(c => c.HasDynamicProperty("IDP_Symbol_Address") && !String.IsNullOrEmpty(c["IDP_Symbol_Address"] as string));

            // The LINQ query is deferred, so SelectionSet is read and filtered only while this
            // loop enumerates it; selected items that are not LogicalItemVM add nothing.
            foreach (VisualConnectorVM con in allConnectors)
            {
                        MainVM.DocVM.ActiveRealDeviceInterfaceVM.AddFunctionBlockConnector(con);

            }
            // Comes after the loop, which has already read the selection; true is returned even
            // when no connector matched.
            MainVM.DocVM.ClearSelSet();
            return true;
        }
    }
}
