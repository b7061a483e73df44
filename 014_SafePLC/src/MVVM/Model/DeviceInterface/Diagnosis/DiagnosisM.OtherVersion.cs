/*
 * Models a diagnosis window as an element whose tab list is built once, in the constructor, from
 * library objects. Each diagnosis tab or function block diagnosis tab object creates its own model
 * instance, and the results are exposed through a read-only observable collection.
 */
using System.Windows;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Commands.Document;
using SafePLC.MVVM.Helpers;
using SafePLC.MVVM.Languages;
using SafePLC.MVVM.Model.Document;
using System.Collections.ObjectModel;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.Document.Embedded;
using SafePLC.MVVM.Model.Document.Functions;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.MVVM.Model.Document.Resources;
using SafePLC.Core.Plc;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.DFL;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Connection;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis;

namespace SafePLC.MVVM.Model.DeviceInterface.Diagnosis
{
    class DiagnosisM : ElementObjectM
    {
        #region ctor

        public DiagnosisM(ElementData elementData,
            params LibraryObject[] tabObjects)
            : base(0, elementData)
        {
            ObservableCollection<IDiagnosisTabM> modelList = new ObservableCollection<IDiagnosisTabM>();
            // Library objects of any other type are skipped, so the tab order is the order of the
            // passed array without them.
            foreach (LibraryObject diagTab in tabObjects)
            {
                if (diagTab is LibraryDiagnosisTab)
                {
                    // If CreateInstance returns something other than a DiagnosisTabM, the as-cast
                    // gives null and that null entry is added.
                    DiagnosisTabM newTab = ((LibraryDiagnosisTab)diagTab).CreateInstance() as DiagnosisTabM;
                    modelList.Add(newTab);
                }
                else if (diagTab is LibraryFunctionBlockDiagnosisTab)
                {
                    FunctionBlockM newFb = ((LibraryFunctionBlockDiagnosisTab)diagTab).CreateInstance() as FunctionBlockM;
                    modelList.Add(newFb);
                }
            }

            // Make it read-only
            TabModels = new ReadOnlyObservableCollection<IDiagnosisTabM>(modelList);
        }
        #endregion

        /// <summary>
        /// Only the constructor assigns this property, and the read-only wrapper stops callers from
        /// changing the list.
        /// </summary>
        public ReadOnlyObservableCollection<IDiagnosisTabM> TabModels { get; private set; }
    }
}
