/*
 * Builds the functional output table: one row per connected input of each functional output block
 * on the document's functional scheme. Each row carries the bit number, the active-high flag, the
 * driving module and that module's comment. Refresh clears and refills Rows on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using SafePLC.Core.Commands;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// One table row; every column is display text except BitId.
    /// </summary>
    public class FunctionalOutputTableRowVM
    {
        public int BitId { get; set; }
        public string CustomId { get; set; }
        public string HighActive { get; set; }
        public string AxisNumber { get; set; }
        public string FunctionModule { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Tab-separated in column order; the empty CustomId and AxisNumber columns still produce
        /// their tabs, so the fields stay aligned.
        /// </summary>
        public override string ToString()
        {
            return this.BitId + "\t" + this.CustomId + "\t" + this.HighActive + "\t" + this.AxisNumber + "\t" +
                   this.FunctionModule + "\t" + this.Comment;
        }
    }

    public class FunctionalOutputTableVM : ViewModelBase
    {
        public FunctionalOutputTableVM()
        {
            Rows = new ObservableCollection<object>();
        }

        public ObservableCollection<object> Rows { get; set; }

        /// <summary>
        /// Needs an open document with a functional scheme, because DocVM and the scheme are used
        /// without null checks.
        /// </summary>
        public void Refresh()
        {
            Rows.Clear();
            foreach (var sheet in SafePlcApi.Current.MainVM.DocVM.GetSchemeChildByType(Model.SchemeTypeM.Functional).SheetsVM)
            {
                var foElements = new List<Document.ObjectVM>();
                // Matches only elements whose LibraryId is IDE_Functional_Output_Functional.
                sheet.GetAllDescendants(foElements, block => block is Document.Base.VisualElementVM && (block as Document.Base.VisualElementVM).LibraryId == "IDE_Functional_Output_Functional");

                foreach (var foElement in foElements.Cast<Document.Base.VisualElementVM>())
                {
                    var connectors = foElement.GetAllConnectors().ToArray();
                    int firstBit;
                    // An element whose RESOURCE_NonSafeLogicDataOutput does not parse as an
                    // integer contributes no rows.
                    bool parseResult = Int32.TryParse(foElement["RESOURCE_NonSafeLogicDataOutput"].ToString(), out firstBit);

                    if (parseResult)
                    {
                        for (var i = 0; i < connectors.Length; i++)
                        {
                            if (connectors[i].ConnectionVM != null)
                            {
                                var startConnector = connectors[i].ConnectionVM.OutConnectorVM;

                                if (startConnector != null)
                                {
                                    var foStart = (Document.Base.VisualElementVM)startConnector.ParentVM;
                                    string startComment = foStart["IDP_Comment"].ToString();

                                    // Numbered by connector position from firstBit + 1: with
                                    // firstBit 0, the third connector (i = 2) gives bit 3.
                                    // Skipped, unconnected connectors still use up their number.
                                    int bitId = firstBit + i + 1;

                                    // Empty when the connector's owner is not an ElementObjectVM;
                                    // otherwise that owner's IDP_HighActive value as text.
                                    string highActive = connectors[i].ParentVM is Document.Base.ElementObjectVM
                                                            ? ((Document.Base.ElementObjectVM)connectors[i].ParentVM)
                                                                ["IDP_HighActive"].ToString()
                                                            : string.Empty;

                                    Rows.Add(new FunctionalOutputTableRowVM()
                                        {
                                            BitId = bitId,
                                            CustomId = string.Empty,
                                            HighActive = highActive,
                                            AxisNumber = string.Empty,
                                            FunctionModule = foStart.PropertyGridName,
                                            Comment = startComment
                                        });
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
