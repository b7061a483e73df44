/*
 * Builds a diagnosis window element whose tab models are created from the given library objects in
 * the constructor and then exposed read-only. Diagnosis tab and function block diagnosis tab
 * objects each produce one entry, and other library objects produce none.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.Library.LibraryObjects;

namespace SafePLC.MVVM.Model.DeviceInterface.Diagnosis
{
    [DataContract(IsReference = false)]
    internal class DiagnosisM : ElementObjectM 
    {
        public ReadOnlyObservableCollection<IDiagnosisTabM> TabModels { get; private set; }

        /// <summary>
        /// Passes 0 as the element version to the base.
        /// </summary>
        public DiagnosisM(ElementData elementData, params LibraryObject[] tabObjects) : base(0, elementData)
        {
            ObservableCollection<IDiagnosisTabM> tabModels = new ObservableCollection<IDiagnosisTabM>();

            foreach (LibraryObject tabObject in tabObjects)
            {
                if (tabObject is LibraryDiagnosisTab)
                {
                    DiagnosisTabM tabM = ((LibraryDiagnosisTab)tabObject).CreateInstance() as DiagnosisTabM;
                    tabModels.Add(tabM);
                }
                else if (tabObject is LibraryFunctionBlockDiagnosisTab)
                {
                    FunctionBlockM tabM = ((LibraryFunctionBlockDiagnosisTab)tabObject).CreateInstance() as FunctionBlockM;
                    tabModels.Add(tabM);
                }
            }            
            // Only the local list sits behind the wrapper, so no code outside the constructor can
            // add or remove tabs afterwards.
            TabModels = new ReadOnlyObservableCollection<IDiagnosisTabM>(tabModels);
        }
    }
}
