/*
 * Builds a table of the functional outputs in the open document, with one row per connected input
 * of each functional output block. Each row gives the bit number, the active-high flag, the
 * driving module and that module's comment. Refresh rebuilds Rows from scratch, and under one
 * branding it first copies each output terminal's comment from its linked input terminal.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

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
        /// Fields are joined by tab characters in column order. The two always-empty columns,
        /// CustomId and AxisNumber, still leave their tabs, so the columns keep their positions.
        /// </summary>
        public override string ToString()
        {
            return BitId + "\t" + CustomId + "\t" + HighActive + "\t" + AxisNumber + "\t" + FunctionModule + "\t" + Comment;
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
        /// Rows is cleared first, so with no document or no functional scheme the table ends up
        /// empty.
        /// </summary>
        public void Refresh()
        {
            Rows.Clear();

            DocumentVM doc = SafePlcApi.Current.MainVM.DocVM;
            SchemeVM scheme = doc != null ? doc.GetSchemeChildByType(SchemeTypeM.Functional) : null;
            // Only under the branding tested here, each LogicalTerminalOutVM among all document
            // descendants takes the IDP_Comment of its LogicalTerminalInVM, and its visual
            // terminal is told the comment changed. Terminals lacking either link are skipped.
            // Both sides must carry an IDP_Comment property, since ElementAt(0) throws when the
            // match is empty.
            if (AppInfo.BrandingName == "Alleza" && doc != null)
            {
                var allLogicalElements = doc.CollectAllDirectAndIndirectDescendants(null);
                var onlyDirectOutputsTerminals = allLogicalElements.OfType<LogicalTerminalOutVM>();
                int countDirectOutputs = onlyDirectOutputsTerminals.Count();
                if (countDirectOutputs > 0)
                {
                    for (int i = 0; i < countDirectOutputs; i++)
                    {
                        if (onlyDirectOutputsTerminals.ElementAt(i).LogicalTerminalInVM == null ||
                            onlyDirectOutputsTerminals.ElementAt(i).VisualTerminalOut == null)
                        {
                            continue;
                        }
                        object value =
                            onlyDirectOutputsTerminals.ElementAt(i).LogicalTerminalInVM.ElementData.Properties.Where(
                                o => (o.Key == "IDP_Comment")).ElementAt(0).Value.PropertyGridValue;
                        onlyDirectOutputsTerminals.ElementAt(i).ElementData.Properties.Where(
                            o => (o.Key == "IDP_Comment")).ElementAt(0).Value.PropertyGridValue = (value.ToString());
                        onlyDirectOutputsTerminals.ElementAt(i).VisualTerminalOut.RaisePropertyChangedPublic("IDP_Comment");
                    }
                }
            }

            if (scheme == null)
            {
                return;
            }

            foreach (SheetVM sheet in scheme.SheetsVM)
            {
                System.Collections.Generic.List<ObjectVM> blocks = new System.Collections.Generic.List<ObjectVM>();
                // Collects only blocks whose LibraryId marks the zero-indexing functional output
                // element.
                sheet.GetAllDescendants(blocks, block => ((block is VisualElementVM) &&
                                                          (((block as VisualElementVM).LibraryId) ==
                                                           "IDE_Functional_Output_Zero_Indexing_Functional")));

                foreach (var block in blocks.Cast<VisualElementVM>())
                {
                    VisualConnectorVM[] ocs = block.GetAllConnectors().ToArray();

                    int startBit;
                    // A block whose RESOURCE_NonSafeLogicDataOutput is not an integer adds no
                    // rows.
                    if (Int32.TryParse(block["RESOURCE_NonSafeLogicDataOutput"].ToString(), out startBit))
                    {
                        for (int i = 0; i < ocs.Length; i++)
                        {
                            if (ocs[i].ConnectionVM != null)
                            {
                                VisualConnectorVM ovcDriver = ocs[i].ConnectionVM.OutConnectorVM;
                                if (ovcDriver != null)
                                {
                                    VisualElementVM driver =
                                        (VisualElementVM)ovcDriver.ParentVM;
                                    string comment = driver["IDP_Comment"].ToString();
                                    // Bits are numbered from startBit + 1 by connector position:
                                    // with startBit 8, the first connector gives bit 9.
                                    // Unconnected connectors are skipped but keep their position,
                                    // so later bits keep their numbers.
                                    int bitId = startBit + i + 1;
                                    // The active-high flag is read from the block owning the
                                    // connector and is empty if that owner is not an
                                    // ElementObjectVM; the module name and comment come from the
                                    // driving element.
                                    string highActive = ocs[i].ParentVM is ElementObjectVM ? (ocs[i].ParentVM as ElementObjectVM)["IDP_HighActive"].ToString() : string.Empty;
                                    this.Rows.Add(new FunctionalOutputTableRowVM()
                                    {
                                        BitId = bitId,
                                        CustomId = string.Empty,
                                        HighActive = highActive,
                                        AxisNumber = string.Empty,
                                        FunctionModule = driver.PropertyGridName,
                                        Comment = comment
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
