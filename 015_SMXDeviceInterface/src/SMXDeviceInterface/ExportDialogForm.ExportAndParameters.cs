/*
 * Localizes the export dialog, fills the parameter grid for the selected tree node, writes grid
 * edits back into the layout objects, and runs the export, closing, reset and undo actions.
 * Selecting a tree node goes through ElementstreeView_AfterSelect into ShowActiveParameters. That
 * method takes the node's ExportLayoutObject list from ExportDataDoc, keeps it in ActiveParamsExp
 * and stores each shown item's grid row index in its RowID. Edits come back through
 * ParametersdataGridView_CellEndEdit, which finds the object by that RowID and copies the cell
 * values into it. Config.FormCase decides which cells are editable and whether only active items
 * count. The closingPending flag, checked after Exit returns, decides whether the form is disposed
 * and closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class ExportDialogForm : Form, IDisposable
    {
        /// <summary>
        /// Reapplies every visible caption for MyParentClass.languageID, then rebuilds the grid so
        /// that parameter names and units follow the new language as well.
        /// </summary>
        private void RefreshLables()
        {
            // Returns before any control is touched while the menu item does not exist yet, so the
            // method can run before the controls are created.
            if (editToolStripMenuItem == null)
                return;

            editToolStripMenuItem.Text = FastTranslate.Translate("Edit", MyParentClass.languageID);
            selectAllToolStripMenuItem.Text = FastTranslate.Translate("Select All", MyParentClass.languageID);
            // Chained assignment gives a main menu item and its context menu twin the same text
            // from a single Translate call; later lines repeat this for the other pairs.
            undoSelectedToolStripMenuItem.Text = UndoselectedtoolStripMenuItemContext.Text = FastTranslate.Translate("Undo (Selected)", MyParentClass.languageID);
            undoGlobalToolStripMenuItem.Text = undoGlobalToolStripMenuItemContext.Text = FastTranslate.Translate("Undo (Global)", MyParentClass.languageID);
            changeValueToolStripMenuItem.Text = changeValueToolStripMenuItemContext.Text = FastTranslate.Translate("Change Value", MyParentClass.languageID);
            resetToOriginalSelectedToolStripMenuItem.Text = resetToOriginalSelectedToolStripMenuItemContext.Text = FastTranslate.Translate("Reset to original (Selected)", MyParentClass.languageID);
            resetToOriginalGlobalToolStripMenuItem.Text = resetToOriginalGlobalToolStripMenuItemContext.Text = FastTranslate.Translate("Reset to original (Global)", MyParentClass.languageID);
            activateSelectedToolStripMenuItem.Text = activateSelectedToolStripMenuItemContext.Text = FastTranslate.Translate("Activate Selected", MyParentClass.languageID);
            activateAllToolStripMenuItem.Text = activateAllToolStripMenuItemContext.Text = FastTranslate.Translate("Activate All", MyParentClass.languageID);
            activateGlobalToolStripMenuItem.Text = activateGlobalToolStripMenuItemContext.Text = FastTranslate.Translate("Activate Global", MyParentClass.languageID);
            deactivateSelectedToolStripMenuItem.Text = deactivateSelectedToolStripMenuItemContext.Text = FastTranslate.Translate("Deactivate Selected", MyParentClass.languageID);
            deactivateAllToolStripMenuItem.Text = deactivateAllToolStripMenuItemContext.Text = FastTranslate.Translate("Deactivate All", MyParentClass.languageID);
            deactivateGlobalToolStripMenuItem.Text = deactivateGlobalToolStripMenuItemContext.Text = FastTranslate.Translate("Deactivate Global", MyParentClass.languageID);
            lockValuesToolStripMenuItem.Text                    = FastTranslate.Translate("Lock Values", MyParentClass.languageID);
            unlockValuesToolStripMenuItem.Text                    = FastTranslate.Translate("Unlock Values", MyParentClass.languageID);
            viewToolStripMenuItem.Text = FastTranslate.Translate("View", MyParentClass.languageID);
            languagesToolStripMenuItem.Text = FastTranslate.Translate("Languages", MyParentClass.languageID);
            deutschToolStripMenuItem.Text = FastTranslate.Translate("Deutsch", MyParentClass.languageID);
            englishToolStripMenuItem.Text = FastTranslate.Translate("English", MyParentClass.languageID);
            alwaysOnTopToolStripMenuItem.Text = FastTranslate.Translate("Always On Top", MyParentClass.languageID);
            ConnectionToolStripMenuItem.Text = FastTranslate.Translate("Connection", MyParentClass.languageID);
            sendToolStripMenuItem.Text = FastTranslate.Translate("Send", MyParentClass.languageID);
            readToolStripMenuItem.Text = FastTranslate.Translate("Read", MyParentClass.languageID);
            UL_configurationToolStripMenuItem.Text = DL_configurationToolStripMenuItem.Text = FastTranslate.Translate("Configuration", MyParentClass.languageID);
            UL_programToolStripMenuItem.Text = DL_programToolStripMenuItem.Text = FastTranslate.Translate("Program", MyParentClass.languageID);
            UL_pRFTableToolStripMenuItem.Text = DL_pRFTableToolStripMenuItem.Text = FastTranslate.Translate("PRF Table", MyParentClass.languageID);
            UL_pDFTableToolStripMenuItem.Text = DL_pDFTableToolStripMenuItem.Text = FastTranslate.Translate("PDF Table", MyParentClass.languageID);
            UL_sMFMatrixToolStripMenuItem.Text = DL_sMFMatrixToolStripMenuItem.Text = FastTranslate.Translate("SMF Matrix", MyParentClass.languageID);
            recoverFromDeviceToolStripMenuItem.Text     = FastTranslate.Translate("Recover from device", MyParentClass.languageID);
            validationToolStripMenuItem.Text = FastTranslate.Translate("Validation", MyParentClass.languageID);
            generateExportToolStripMenuItem.Text = FastTranslate.Translate("Generate Export", MyParentClass.languageID);
            DLocktoolStripStatusLabel.Text = FastTranslate.Translate("Locked", MyParentClass.languageID);
            ParameterstabPage.Text = FastTranslate.Translate("Parameters", MyParentClass.languageID);
            D_ConfigcheckBox.Text = P_ConfigcheckBox.Text = FastTranslate.Translate("Send Configuration", MyParentClass.languageID);
            D_SendPRFcheckBox.Text = E_SendPRFcheckBox.Text = P_SendPRFcheckBox.Text = FastTranslate.Translate("Send PRF Table", MyParentClass.languageID);
            E_PRFMessageCRClabel.Text = FastTranslate.Translate("PRF CRC was changed!", MyParentClass.languageID);
            D_SendPDFcheckBox.Text = E_SendPDFcheckBox.Text = P_SendPDFcheckBox.Text = FastTranslate.Translate("Send PDF Table", MyParentClass.languageID);
            D_SendSMFcheckBox.Text = E_SendSMFcheckBox.Text = P_SendSMFcheckBox.Text = FastTranslate.Translate("Send SMF Matrix", MyParentClass.languageID);
            D_GenerateReportcheckBox.Text = E_GenerateReportcheckBox.Text = P_GenerateReportcheckBox.Text = FastTranslate.Translate("Generate Validation Report", MyParentClass.languageID);
            D_GotoRUNcheckBox.Text = FastTranslate.Translate("Change device state to RUN", MyParentClass.languageID);
            D_LockcheckBox.Text = P_LockcheckBox.Text = FastTranslate.Translate("Lock Configuration", MyParentClass.languageID);
            E_GenerateExportcheckBox.Text = FastTranslate.Translate("Generate Export", MyParentClass.languageID);
            E_GenerateExportReportcheckBox.Text = FastTranslate.Translate("Generate Export Report", MyParentClass.languageID);
            E_ValidateSavecheckBox.Text = FastTranslate.Translate("Validate and Save Export", MyParentClass.languageID);
            P_SavecheckBox.Text = FastTranslate.Translate("Save Project", MyParentClass.languageID);
            P_GeneratePMTReportcheckBox.Text = FastTranslate.Translate("Generate PMT Report", MyParentClass.languageID);
            P_GenerateCompleteReportcheckBox.Text = FastTranslate.Translate("Generate Complete Report", MyParentClass.languageID);
            InstallationLabel.Text = FastTranslate.Translate("Installation", MyParentClass.languageID);
            Customerlabel.Text = FastTranslate.Translate("Customer", MyParentClass.languageID);
            Supplierlabel.Text = FastTranslate.Translate("Supplier", MyParentClass.languageID);
            Installerlabel.Text = FastTranslate.Translate("Installer", MyParentClass.languageID);
            Versionlabel.Text = FastTranslate.Translate("Version", MyParentClass.languageID);
            Phonelabel1.Text = Phonelabel2.Text = Phonelabel3.Text = Phonelabel4.Text = FastTranslate.Translate("Phone", MyParentClass.languageID);
            AKZlabel.Text = FastTranslate.Translate("AKZ", MyParentClass.languageID);
            Faxlabel1.Text = Faxlabel2.Text = Faxlabel3.Text = Faxlabel4.Text = FastTranslate.Translate("Fax", MyParentClass.languageID);
            Functionalcharacteristicslabel.Text = FastTranslate.Translate("Functional characteristics", MyParentClass.languageID);
            Desclabel.Text = FastTranslate.Translate("Comments", MyParentClass.languageID);
            ContactDetailsgroupBox.Text = FastTranslate.Translate("Contact Details", MyParentClass.languageID);
            DescriptionsgroupBox.Text = FastTranslate.Translate("Descriptions", MyParentClass.languageID);
            EndCustomerlabel.Text = FastTranslate.Translate("End Customer", MyParentClass.languageID);
            Labellinglabel.Text = FastTranslate.Translate("Labelling", MyParentClass.languageID);
            Locationlabel.Text = FastTranslate.Translate("Location", MyParentClass.languageID);
            Installerlabel_Des.Text = FastTranslate.Translate("Installer", MyParentClass.languageID);
            Configurationlabel.Text = FastTranslate.Translate("Configuration", MyParentClass.languageID);
            Datelabel.Text = FastTranslate.Translate("Create Date", MyParentClass.languageID);
            Hardwarelabel.Text = FastTranslate.Translate("Hardware", MyParentClass.languageID);

            // These child controls are optional; each receives the language ID only when it
            // exists.
            if (DiagnosisControl != null)
                DiagnosisControl.LanguageID = MyParentClass.languageID;

            if (ScopeControl != null)
                ScopeControl.LanguageID = MyParentClass.languageID;

            // The column Name is the translation key for the header, so renaming a column changes
            // which text its header shows.
            foreach (System.Windows.Forms.DataGridViewColumn column in ParametersdataGridView.Columns)
                column.HeaderText = FastTranslate.Translate(column.Name, MyParentClass.languageID);

            // Only the Device and None cases set the window title; every other case keeps the
            // current title.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.Device:
                    this.Text = FastTranslate.Translate("Device Interface", MyParentClass.languageID);
                    break;
                case Config.ShowingCase.None:
                    this.Text = "";
                    break;
            }

            // The handler reads only ElementstreeView.SelectedNode, so null arguments are
            // accepted; the call rebuilds the rows with translated names and units.
            ElementstreeView_AfterSelect(null, null);

        }

        /// <summary>
        /// Asks for the target path before exporting, so the file dialog appears even when the
        /// export then fails. Only after a successful export is the config buffer packed and the
        /// PMT file written to that path.
        /// </summary>
        public void MainForm_ExportPMT(object sender, EventArgs e)
        {
            String FilePath = MyParentClass.CompilationHelper.ShowFileDialogPMT();
            // The flag passed to the export is true only in the SafePMT case.
            if (doExport(Config.FormCase == Config.ShowingCase.SafePMT))
            {
                // Packing has to come before SavePMTFile so that the written file contains the
                // current ConfigBuffer.
                MyParentClass.CompilationHelper.PackFileToLayout("ConfigBuffer", MyParentClass.ConfigBuffer);
                MyParentClass.CompilationHelper.SavePMTFile(FilePath);
                showMessageAndClose();
            }
        }

        //Generate Export
        public void MainForm_Export(object sender, EventArgs e)
        {
            // Runs the same export, but writes the PMT file only in the SafePMT case and only to
            // the known MyParentClass.PMTPath. When that path is null, the export succeeds and the
            // success message still appears, but no file is written.
            if (doExport(Config.FormCase == Config.ShowingCase.SafePMT))
            {
                if(Config.FormCase == Config.ShowingCase.SafePMT && MyParentClass.PMTPath != null)
                {
                    MyParentClass.CompilationHelper.PackFileToLayout("ConfigBuffer", MyParentClass.ConfigBuffer);
                    MyParentClass.CompilationHelper.SavePMTFile(MyParentClass.PMTPath);
                }
                showMessageAndClose();
            }
        }

        private void showMessageAndClose()
        {
            // The message text is translated here and translated again at each ShowMessage call.
            String Text = FastTranslate.Translate("Export was successful!", MyParentClass.languageID);
            var Result = DiMessageHelper.ShowMessage(FastTranslate.Translate(Text, MyParentClass.languageID), "Export", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            // If closingPending is already set after the first message, the method returns without
            // calling Exit.
            if (closingPending)
                return;
            DiMessageHelper.ShowMessage(FastTranslate.Translate(Text, MyParentClass.languageID), "Export", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // Exit(true) runs after the second message; the form is disposed and closed only if
            // Exit leaves closingPending set.
            Exit(true);
            if (closingPending)
            {
                Dispose();
                Close();
            }
        }

        /// <summary>
        /// Forwards to ExportDataDoc.ExportLayout. A true result is what lets both export handlers
        /// save and close.
        /// </summary>
        public bool doExport(bool isSafePMT = false)
        {
            return ExportDataDoc.ExportLayout(isSafePMT);
        }

        /// <summary>
        /// Handler with plain EventArgs that reuses the FormClosing logic. Passing null arguments
        /// means there is nothing to cancel, and the form is closed here only if Exit set
        /// closingPending.
        /// </summary>
        public void MainForm_FormClosing2(object sender, EventArgs e)
        {
            MainForm_FormClosing(sender, null);
            if (closingPending)
            {
                Dispose();
                Close();
            }
        }

        public void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Once closingPending is set, a later closing event goes through without running Exit
            // again.
            if (closingPending)
                return;
            // Exit(null) decides whether closing may proceed; a false closingPending afterwards
            // keeps the form open.
            Exit(null);
            // e is null when called from MainForm_FormClosing2, which has no cancellable
            // arguments.
            if (!closingPending && e != null)
                e.Cancel = true;
        }

        /// <summary>
        ///  Refreshing tabel and symbol
        /// </summary>
        /// <param name="node">Tree view node</param>
        public void ShowActiveParameters(TreeNode node)
        {
            // Title and large icon come from ElementstreeView.SelectedNode, not from node, so the
            // tree must have a selected node when this runs.
            Titlelabel.Text = ElementstreeView.SelectedNode.Text;
            // The large image list is indexed with the same ImageKey that the tree node uses.
            ElementSymbolpictureBox.Image = BigIconsimageList.Images[ElementstreeView.SelectedNode.ImageKey];
            List<ExportLayoutObject> LO = ExportDataDoc.getLayoutObject(node);
            // An empty or null list sets ActiveParamsExp to null and leaves the rows as they were;
            // ElementstreeView_AfterSelect then sees the null and clears the title, icon and rows.
            if (LO == null || LO.Count == 0)
            {
                this.ActiveParamsExp = null;
                return;
            }
            Titlelabel.Text = node.Text;
            // The cycle time text is fixed: the translated prefix followed by "1000 ms".
            CycleTimelabel.Text = FastTranslate.Translate("Cycle Time: ", MyParentClass.languageID) + (1000).ToString() + " ms";
            // Old rows are removed. Every object in the new list then gets a fresh RowID below,
            // either its new row index or -1.
            ParametersdataGridView.Rows.Clear();
            this.ActiveParamsExp = LO;
            foreach (ExportLayoutObject ELO in ActiveParamsExp)
            {
                // Hidden items, and inactive items in the SafePMT case, get no row and RowID -1,
                // so edit lookups by row index never match them. Row indexes can therefore differ
                // from list positions: for the list [A hidden, B, C], B gets row 0 and C gets row
                // 1.
                if (!ELO.Visible || (Config.FormCase == Config.ShowingCase.SafePMT && !ELO.Active))
                {
                    ELO.RowID = -1;
                    continue;
                }

                // You can fill tabel completely with almost one function.
                // Here is the faster and direct fill with more suitable style setting
                // by using properties of DataGridViewRow.
                int rowIndex = ParametersdataGridView.Rows.Add(new DataGridViewRow());
                ELO.RowID = rowIndex;
                // New cells are built for each row and then swapped into the row by column name.
                // The range flag cell gets no value.
                DataGridViewCell dgvcVisibleActive = new DataGridViewCheckBoxCell();
                DataGridViewCell dgvcName = new DataGridViewTextBoxCell();
                DataGridViewCell dgvcRenge = new DataGridViewCheckBoxCell();
                DataGridViewCell dgvcMin = new DataGridViewTextBoxCell();
                DataGridViewCell dgvcValue = new DataGridViewTextBoxCell();
                DataGridViewCell dgvcMax = new DataGridViewTextBoxCell();
                DataGridViewCell dgvcUnit = new DataGridViewTextBoxCell();
                DataGridViewCell dgvcDescription = new DataGridViewTextBoxCell();


                dgvcVisibleActive.Value = ELO.Active;
                dgvcName.Value = ELO.GetParamName(MyParentClass.languageID);
                dgvcMin.Value = ELO.Minimum;
                // When EnumTypeValue is set, it is shown instead of the numeric Value.
                if (ELO.EnumTypeValue != null)
                {
                    dgvcValue.Value = ELO.EnumTypeValue;
                }
                else
                {
                    dgvcValue.Value = ELO.Value;
                }
                dgvcMax.Value = ELO.Maximum;
                dgvcUnit.Value = FastTranslate.Translate(ELO.Unit, MyParentClass.languageID);
                dgvcDescription.Value = ELO.Description;
                // Rows of non-editable items are read-only and grey;
                // ParametersdataGridView_CellEndEdit returns early for read-only rows, so their
                // values are never written back.
                ParametersdataGridView.Rows[rowIndex].ReadOnly = !ELO.Editable;
                if (!ELO.Editable)
                    ParametersdataGridView.Rows[rowIndex].DefaultCellStyle.BackColor = Color.FromArgb(224, 224, 224);

                // Cells are assigned by column name, so the grid needs columns named Active, Name,
                // RengeFag, Min, Value, Max, Unit and Description.
                using (DataGridViewRow dgvr = ParametersdataGridView.Rows[rowIndex])
                {
                    dgvr.Cells["Active"] = dgvcVisibleActive;
                    dgvr.Cells["Name"] = dgvcName;
                    dgvr.Cells["RengeFag"] = dgvcRenge;
                    dgvr.Cells["Min"] = dgvcMin;
                    dgvr.Cells["Value"] = dgvcValue;
                    dgvr.Cells["Max"] = dgvcMax;
                    dgvr.Cells["Unit"] = dgvcUnit;
                    dgvr.Cells["Description"] = dgvcDescription;
                }
                
                // Value is read-only in the Export case, and in the PMT case while Locked. The
                // active check and the SafePMT block below can still override this.
                dgvcValue.ReadOnly = (Config.FormCase == Config.ShowingCase.Export || (Config.FormCase == Config.ShowingCase.PMT && Locked));

                // In the PMT case name, min, max and description start out read-only and grey; the
                // value cell is white unless Locked.
                dgvcDescription.ReadOnly = dgvcName.ReadOnly = dgvcMin.ReadOnly = dgvcMax.ReadOnly = (Config.FormCase == Config.ShowingCase.PMT);
                if (Config.FormCase == Config.ShowingCase.PMT)
                {
                    dgvcValue.Style.BackColor = dgvcName.Style.BackColor = dgvcDescription.Style.BackColor = dgvcMin.Style.BackColor = dgvcMax.Style.BackColor = Color.FromArgb(224, 224, 224);
                    if (!Locked)
                        dgvcValue.Style.BackColor = Color.White;
                }

                // The active-based rules run after the form-case rules. In the PMT case an active
                // row therefore gets name and description editable again, and min and max too
                // where the object has those bounds.
                setEnabledByActiveColumn(ELO, dgvcVisibleActive, dgvcName, dgvcValue, dgvcMin, dgvcMax, dgvcUnit, dgvcDescription, dgvcRenge);
                // The SafePMT rules run last, so they win: only the value cell stays editable and
                // white. Every other cell except the Active checkbox is read-only and grey.
                if (Config.FormCase == Config.ShowingCase.SafePMT)
                {
                    dgvcMax.ReadOnly = true;
                    dgvcMax.Style.BackColor = Color.FromArgb(224, 224, 224);
                    dgvcMin.ReadOnly = true;
                    dgvcMin.Style.BackColor = Color.FromArgb(224, 224, 224);
                    dgvcName.ReadOnly = true;
                    dgvcName.Style.BackColor = Color.FromArgb(224, 224, 224);
                    dgvcRenge.ReadOnly = true;
                    dgvcRenge.Style.BackColor = Color.FromArgb(224, 224, 224);
                    dgvcUnit.ReadOnly = true;
                    dgvcUnit.Style.BackColor = Color.FromArgb(224, 224, 224);
                    dgvcDescription.ReadOnly = true;
                    dgvcDescription.Style.BackColor = Color.FromArgb(224, 224, 224);
                    dgvcValue.ReadOnly = false;
                    dgvcValue.Style.BackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Change active parameters on select treeView item
        /// </summary>
        /// <param name="sender"></param>
        private void ElementstreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Takes the selection from the tree itself and ignores sender and e, which is why
            // other methods call this with nulls.
            if (ElementstreeView.SelectedNode != null)
            {
                ShowActiveParameters(ElementstreeView.SelectedNode);
            }
            else
                this.ActiveParamsExp = null;

            // Covers both cases, no selected node and a node without parameters, by clearing the
            // title, icon and rows.
            if (this.ActiveParamsExp == null)
            {
                Titlelabel.Text = "";
                CycleTimelabel.Text = "";
                ElementSymbolpictureBox.Image = null;
                ParametersdataGridView.Rows.Clear();
            }
            // The status bar counter is refreshed on every selection change.
            RefreshParameterCounter();
        }

        private void ParametersdataGridView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Save changed values into element
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParametersdataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Read-only rows and rows that map to no layout object are ignored.
            if (ParametersdataGridView.Rows[e.RowIndex].ReadOnly)
                return;
            if (ActiveParamsExp == null)
                return;
            // Hidden items hold RowID -1, so only objects that were given a row can match the
            // edited row index.
            if (!ActiveParamsExp.Exists(item => item.RowID == e.RowIndex))
                return;
            ExportLayoutObject data = ActiveParamsExp.Find(item => item.RowID == e.RowIndex);
            DataGridViewCell activeColumn = new DataGridViewCheckBoxCell();
            DataGridViewCell nameColumn = new DataGridViewTextBoxCell();
            DataGridViewCell renegFlagColumn = new DataGridViewCheckBoxCell();
            DataGridViewCell valColumn = new DataGridViewComboBoxCell();
            DataGridViewCell minColumn = new DataGridViewTextBoxCell();
            DataGridViewCell maxColumn = new DataGridViewTextBoxCell();
            DataGridViewCell unitColumn = new DataGridViewTextBoxCell();
            DataGridViewCell descriptionColumn = new DataGridViewTextBoxCell();
            using (DataGridViewRow dgvr = ParametersdataGridView.Rows[e.RowIndex])
            {

                // After these lookups the variables refer to the live cells of the edited row, so
                // assigning valColumn.Value below writes straight into the grid.
                activeColumn = dgvr.Cells["Active"];
                nameColumn = dgvr.Cells["Name"];
                renegFlagColumn = dgvr.Cells["RengeFag"];
                valColumn = dgvr.Cells["Value"];
                minColumn = dgvr.Cells["Min"];
                maxColumn = dgvr.Cells["Max"];
                unitColumn = dgvr.Cells["Unit"];
                descriptionColumn = dgvr.Cells["Description"];
            }

            // Only in the Export case is editability recomputed after an edit, so toggling Active
            // frees or greys the row at once. Other cases keep the layout built by
            // ShowActiveParameters until the next rebuild.
            if (Config.FormCase == Config.ShowingCase.Export)
                setEnabledByActiveColumn(data, activeColumn, nameColumn, valColumn, minColumn, maxColumn, unitColumn, descriptionColumn, renegFlagColumn);

            // A null Active value stops the method before anything is written back.
            if (activeColumn.Value == null)
                return;
            // Active is written, and MyParentClass.CRC_Table_Compact set to null, only when the
            // checkbox state actually differs from the object.
            if (data.Active != (bool)activeColumn.Value)
            {
                data.Active = (bool)activeColumn.Value;
                MyParentClass.CRC_Table_Compact = null;
            }
            
            // The name is stored as NewElementName only when it differs from the name shown for
            // the current language, so an untouched name is not saved as an override.
            if (data.GetParamName(MyParentClass.languageID) != (string)nameColumn.Value)
                data.NewElementName = (string)nameColumn.Value;
            data.Description = (string)descriptionColumn.Value;
            // -1 marks "no valid number" for max, min and value. A typed -1 is therefore treated
            // like unparseable text: for example, a max cell reading -1 leaves data.Maximum
            // unchanged.
            double checkNumber = -1;
            if (maxColumn.Value != null)
            {
                if (!double.TryParse(maxColumn.Value.ToString(), out checkNumber))
                    checkNumber = -1;
                if (checkNumber != -1)
                    data.Maximum = checkNumber;
            }
            double minVal = -1;
            if (minColumn.Value != null)
            {
                if (!double.TryParse(minColumn.Value.ToString(), out minVal))
                    minVal = -1;
                if (minVal != -1)
                    data.Minimum = minVal;
            }
            // A new value is accepted only if it parses and lies within the min and max just
            // parsed from this row's cells. For example, min 0, max 10 and a typed 12 fails the 10
            // >= 12 check, and the cell is set back to data.Value. Non-numeric text, such as an
            // enum display, is also replaced by data.Value.
            if (valColumn.Value != null)
            {
                double valVal = -1;
                if (!double.TryParse(valColumn.Value.ToString(), out valVal))
                    valVal = -1;
                if (valVal != -1 && (minVal == -1 || minVal <= valVal) && (checkNumber == -1 || checkNumber >= valVal))
                    data.Value = valVal;
                else
                    valColumn.Value = data.Value;

            }
            // The counter is refreshed because an Active toggle can change the count.
            RefreshParameterCounter();
        }

        /// <summary>
        /// Change Active parameter - the interface for an variable should change
        /// Name is changeable
        /// </summary>
        /// <param name="p">Selected parameter</param>
        private void setEnabledByActiveColumn(ExportLayoutObject p, DataGridViewCell activeColumn,
            DataGridViewCell nameColumn, DataGridViewCell valColumn, DataGridViewCell minColumn, DataGridViewCell maxColumn,
            DataGridViewCell unitColumn, DataGridViewCell descriptionColumn, DataGridViewCell rengeFlagColumn)
        {
            // Change Name, Max and Min if this parameter is active
            if (activeColumn.Value != null && (bool)activeColumn.Value)
            {
                // The active branch only unlocks cells. Unit, range flag and value cells keep
                // whatever state the caller gave them, and max or min are unlocked only when the
                // object has that bound.
                if (p.Maximum != null)
                {
                    maxColumn.ReadOnly = false;
                    maxColumn.Style.BackColor = Color.White;
                }
                if (p.Minimum != null)
                {
                    minColumn.ReadOnly = false;
                    minColumn.Style.BackColor = Color.White;
                }
                nameColumn.ReadOnly = false;
                nameColumn.Style.BackColor = Color.White;
                descriptionColumn.ReadOnly = false;
                descriptionColumn.Style.BackColor = Color.White;
            }
            else
            {
                // The inactive branch locks and greys every cell except the Active checkbox, so an
                // inactive parameter can only be switched back on.
                maxColumn.ReadOnly = true;
                maxColumn.Style.BackColor = Color.FromArgb(224, 224, 224);

                minColumn.ReadOnly = true;
                minColumn.Style.BackColor = Color.FromArgb(224, 224, 224);

                nameColumn.ReadOnly = true;
                nameColumn.Style.BackColor = Color.FromArgb(224, 224, 224);

                rengeFlagColumn.ReadOnly = true;
                rengeFlagColumn.Style.BackColor = Color.FromArgb(224, 224, 224);

                unitColumn.ReadOnly = true;
                unitColumn.Style.BackColor = Color.FromArgb(224, 224, 224);

                descriptionColumn.ReadOnly = true;
                descriptionColumn.Style.BackColor = Color.FromArgb(224, 224, 224);

                valColumn.ReadOnly = true;
                valColumn.Style.BackColor = Color.FromArgb(224, 224, 224);
            }
        }

        // show selected/active parameters counter in status bar
        private void RefreshParameterCounter()
        {
            // Builds the text as the localized label, ": ", and then the count, for example
            // "Parameters: 12". The SafePMT case passes true to ParameterCount.
            ParameterCounterlabel.Text = MyParentClass.CompilationHelper.GetLocalizationString("IDS_SafePMT_Parameters") + ": ";
            ParameterCounterlabel.Text += ExportDataDoc.ParameterCount(Config.FormCase == Config.ShowingCase.SafePMT);
        }

        /// <summary>
        /// Save changes into parameter instacly without the cell change event
        /// </summary>
        /// <param name="sender">DataGridView</param>
        /// <param name="e"></param>
        private void ParametersdataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Only column 0, which holds the Active checkbox, is committed at once; this needs a
            // current cell. Other columns wait for the normal end of the edit.
            if (ParametersdataGridView.CurrentCell.RowIndex < 0 || ParametersdataGridView.CurrentCell.ColumnIndex != 0)
                return;
            // Commits the checkbox change and then runs the end-of-edit logic directly, so the
            // toggle takes effect without leaving the cell.
            ParametersdataGridView.CommitEdit(default(DataGridViewDataErrorContexts));
            ParametersdataGridView_CellEndEdit(sender, new DataGridViewCellEventArgs(ParametersdataGridView.CurrentCell.ColumnIndex, ParametersdataGridView.CurrentCell.RowIndex));
        }

        /// <summary>
        /// Reset to default value
        /// </summary>
        /// <param name="Total">true to reload and reset the whole layout</param>
        private void ResetToOrigin(bool Total = true)
        {
            // Nothing happens until a configuration is loaded.
            if (!MyParentClass.IsConfigLoaded)
                return;
            List<int> selected_rowIndexes = new List<int>();
            List<ExportLayoutObject> selected_parameters = new List<ExportLayoutObject>();
            // Gathers the selected rows, each counted once through the RowID of its layout object,
            // so several selected cells in one row add a single entry.
            foreach (DataGridViewCell dgc in ParametersdataGridView.SelectedCells)
            {
                if (!selected_parameters.Exists(item => item.RowID == dgc.RowIndex))
                {
                    selected_parameters.Add(this.ActiveParamsExp.Find(item => item.RowID == dgc.RowIndex));
                    selected_rowIndexes.Add(dgc.RowIndex);
                }
            }
            // In the PMT case a total reset asks for confirmation and reloads through
            // InitLoad(false). It returns early, before the prompt, when Device.OrgCfg is null. A
            // partial reset only rebuilds the grid.
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                if (Total)
                {
                    string Text = FastTranslate.Translate("All parameters will be reset to the default values. Do you want to discard all changes and continue?", MyParentClass.languageID);
                    string Title = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                    if (Device.OrgCfg == null)
                        return;
                    if (DiMessageHelper.ShowMessage(Text, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        InitLoad(false);
                    }
                }
                else
                {
                    ElementstreeView_AfterSelect(null, null);
                }
            }

            // The Export case does the same as the PMT case, but without the Device.OrgCfg check.
            if (Config.FormCase == Config.ShowingCase.Export)
            {
                if (Total)
                {
                    string Text = FastTranslate.Translate("All parameters will be reset to the default values. Do you want to discard all changes and continue?", MyParentClass.languageID);
                    string Title = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                    if (DiMessageHelper.ShowMessage(Text, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        InitLoad(false);
                    }
                }
                else
                {
                    ElementstreeView_AfterSelect(null, null);
                }
            }

            // Restores the selection after the rebuild: the first selected row gets the current
            // cell, column 0 in the Export case and column 1 otherwise. The saved row indexes must
            // still exist in the rebuilt grid.
            if (ParametersdataGridView.RowCount > 0 && selected_rowIndexes.Count > 0)
            {
                if (Config.FormCase == Config.ShowingCase.Export)
                    ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[selected_rowIndexes[0]].Cells[0];
                else
                    ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[selected_rowIndexes[0]].Cells[1];
                foreach (int ri in selected_rowIndexes)
                    ParametersdataGridView.Rows[ri].Selected = true;
            }
        }
        /// <summary>
        /// Change back to last saved value
        /// </summary>
        /// <param name="Total">true to reload file and reset the whole layout</param>
        private void Undo(bool Total = false)
        {
            // Nothing happens until a configuration is loaded.
            if (!MyParentClass.IsConfigLoaded)
                return;
            List<int> selected_rowIndexes = new List<int>();
            List<DataClass.Parameter> selected_parameters = new List<DataClass.Parameter>();
            // Every selected cell adds its row index, so a row with several selected cells appears
            // more than once; selecting a row again below is harmless.
            foreach (DataGridViewCell dgc in ParametersdataGridView.SelectedCells)
            {
                if (!selected_parameters.Exists(item => item.RowID == dgc.RowIndex))
                {
                    selected_rowIndexes.Add(dgc.RowIndex);
                }
            }
            if (Config.FormCase == Config.ShowingCase.PMT)
            {
                if (Total)
                {
                    // In the PMT case the total branch builds only the prompt text and title.
                    string Text = FastTranslate.Translate("All parameter values will be reset to the last saved version. Do you want to continue?", MyParentClass.languageID);
                    string Title = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                }
                else
                {
                    // Each parameter's value is set back to DefVal, saved, and then reloaded from
                    // Device.Cfg.
                    foreach (DataClass.Parameter i in selected_parameters)
                    {
                        i.Val = i.DefVal;
                        i.Save();
                        i.Reload(Device.Cfg, true, false);
                    }
                }

            }
            if (Config.FormCase == Config.ShowingCase.Export)
            {
                if (Total)
                {
                    // In the Export case the total branch builds only the prompt text and title.
                    string Text = FastTranslate.Translate("All parameter name and Min/Max values will be reset to the default values! Do you want to continue?", MyParentClass.languageID);
                    string Title = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);
                }
                else
                {
                    // Each listed parameter is reset against Device.Cfg.
                    foreach (DataClass.Parameter dc in selected_parameters)
                        dc.Reset(Device.Cfg);
                }
            }
            // Rebuilds the grid from the layout objects, then restores the selection the same way
            // as ResetToOrigin.
            ElementstreeView_AfterSelect(null, null);
            if (ParametersdataGridView.RowCount > 0 && selected_rowIndexes.Count > 0)
            {
                if (Config.FormCase == Config.ShowingCase.Export)
                    ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[selected_rowIndexes[0]].Cells[0];
                else
                    ParametersdataGridView.CurrentCell = ParametersdataGridView.Rows[selected_rowIndexes[0]].Cells[1];
                foreach (int ri in selected_rowIndexes)
                    ParametersdataGridView.Rows[ri].Selected = true;
            }
        }
    }
}
