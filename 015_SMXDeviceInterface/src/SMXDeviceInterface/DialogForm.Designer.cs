using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ConnectionClassLibrary;
using System.IO;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class DialogForm :  System.Windows.Forms.Form, IDisposable

    {
        void ScopeControl_OnDeviceChange(byte DeviceNo)
        {
            ScopeControl.VFactor = ScopeControl.PFactor = 1;
            ScopeControl.Einheit = 5;

            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) DeviceNo--;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) DeviceNo--;

            if (DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + ScopeControl.CurrentActuallAxis) != null)
            {
                DataClass.Element Itemp = DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + ScopeControl.CurrentActuallAxis);
                ScopeControl.PFactor = (long)Itemp.FaktorPos;
                ScopeControl.VFactor = (long)Itemp.FaktorSpeed;
                ScopeControl.Einheit = Itemp.Einheit;
            }
        }

        public void ScopeControl_OnAxisChange(byte AxisNo)
        {
            Properties.Settings.Default.bScopeAxis = ScopeControl.CurrentAxis;
            ScopeControl.VFactor = ScopeControl.PFactor = 1;
            ScopeControl.Einheit = 5;

            int DeviceNo = ScopeControl.CurrentDevice;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) DeviceNo--;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) DeviceNo--;

            if (DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + AxisNo) != null)
            {
                DataClass.Element Itemp = DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + AxisNo);
                ScopeControl.PFactor = (long)Itemp.FaktorPos;
                ScopeControl.VFactor = (long)Itemp.FaktorSpeed;
                ScopeControl.Einheit = Itemp.Einheit;
            }
        }

        public void DiagnosisControl_OnDeviceChange(byte DeviceNo)
        {
            DiagnosisControl.VFactor = DiagnosisControl.PFactor = 1;

            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) DeviceNo--;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) DeviceNo--;

            if (DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + DiagnosisControl.CurrentActuallAxis) != null)
            {
                DataClass.Element Itemp = DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + DiagnosisControl.CurrentActuallAxis);
                DiagnosisControl.PFactor = (long)Itemp.FaktorPos;
                DiagnosisControl.VFactor = (long)Itemp.FaktorSpeed;
                DiagnosisControl.Einheit = Itemp.Einheit;
            }
        }

        void DiagnosisControl_OnAxisChange(byte AxisNo)
        {
            Properties.Settings.Default.bDiagAxis = DiagnosisControl.CurrentAxis;
            DiagnosisControl.VFactor = DiagnosisControl.PFactor = 1;
            int DeviceNo = DiagnosisControl.CurrentDevice;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) DeviceNo--;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) DeviceNo--;

            if (DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + AxisNo) != null)
            {
                DataClass.Element Itemp = DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == DeviceNo * 2 + AxisNo);
                DiagnosisControl.PFactor = (long)Itemp.FaktorPos;
                DiagnosisControl.VFactor = (long)Itemp.FaktorSpeed;
                DiagnosisControl.Einheit = Itemp.Einheit;
            }
        }

        void ScopeControl_OnAccessIDChange(Scope.ScopeControl.ScopeType Function, byte AccessID)
        {
            Properties.Settings.Default.bScopeAccessID = ScopeControl.CurrentAccessID;
            List<DataClass.Element> f = new List<DataClass.Element>();
            switch (Function)
            {
                case Scope.ScopeControl.ScopeType.eSLS_SCP:
                    f = DataDoc.Supervision.Elements.FindAll(item => item.Name == "SLS");
                    break;
                case Scope.ScopeControl.ScopeType.eSCA_SCP:
                    f = DataDoc.Supervision.Elements.FindAll(item => item.Name == "SCA");
                    break;
                default: break;
            }
            if (f.Exists(item => item.ID == AccessID)) ScopeControl.CurrentAxis = (byte)(f.Find(item => item.ID == AccessID).GetAxisID + 1);
        }

        private void uploadCurrentConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataDoc.UploadCurrentConfiguration();
        }

        private bool SetIdleCase(bool WaitAfter = false)
        {
            if (IsInDiag)
            {
                if (MaintabControl.TabPages.Contains(ControltabPage)) MaintabControl.SelectTab(ControltabPage);
                if (WaitAfter) ConnectClass.Wait(400);
            }
            return true;
        }


        void LoadSMFPRFtoGUI(byte[] PRF, byte[] SMF)
        {

            if (PRF != null)
            {
                GCHandle pinnedPacket = GCHandle.Alloc(PRF, GCHandleType.Pinned);
                smx_cfg.PRF_Transfer_Typ PRFStruct = (smx_cfg.PRF_Transfer_Typ)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), typeof(smx_cfg.PRF_Transfer_Typ));
                pinnedPacket.Free();


                if (PRFStruct.PositionTables.Used_Pos_X > 0)
                {
                    PRFXdataGridView.Visible = true;
                    PRFXdataGridView.ColumnCount = PRFStruct.PositionTables.Used_Pos_X;
                    PRFXdataGridView.RowCount = 2;
                    PRFXdataGridView.Rows[0].Height = 20;
                    PRFXdataGridView.Rows[1].Height = 30;

                    foreach (DataGridViewColumn column in PRFXdataGridView.Columns)
                    {
                        PRFXdataGridView.Rows[0].Cells[column.Index].Value = column.Index.ToString(); ;
                        PRFXdataGridView.Rows[0].Cells[column.Index].ReadOnly = true;
                        PRFXdataGridView.Rows[0].Cells[column.Index].Style = PRFXdataGridView.ColumnHeadersDefaultCellStyle;
                        column.Width = 40;
                        PRFXdataGridView.Rows[1].Cells[column.Index].Value = PRFStruct.PositionTables.PTableX[column.Index];
                    }
                    XCountlabel.Text = PRFStruct.PositionTables.Used_Pos_X.ToString();
                }
                else PRFXdataGridView.Visible = false;

                if (PRFStruct.PositionTables.Used_Pos_Y > 0)
                {
                    PRFYdataGridView.Visible = true;
                    PRFYdataGridView.ColumnCount = 2;
                    PRFYdataGridView.RowCount = PRFStruct.PositionTables.Used_Pos_Y;
                    PRFYdataGridView.Columns[0].Width = 25;
                    PRFYdataGridView.Columns[1].Width = 40;

                    foreach (DataGridViewRow row in PRFYdataGridView.Rows)
                    {
                        row.Cells[0].Value = row.Index;
                        row.Cells[0].ReadOnly = true;
                        row.Cells[0].Style = PRFYdataGridView.ColumnHeadersDefaultCellStyle;
                        row.Height = 30;
                        PRFYdataGridView.Rows[row.Index].Cells[1].Value = PRFStruct.PositionTables.PTableY[row.Index];
                    }
                    YCountlabel.Text = PRFStruct.PositionTables.Used_Pos_Y.ToString();
                }
                else PRFYdataGridView.Visible = false;
            }

            if (SMF != null)
            {
                SMFdataGridView.Visible = true;
                GCHandle pinnedPacke = GCHandle.Alloc(SMF, GCHandleType.Pinned);
                smx_cfg.SMF_Transfer_Typ SMFStruct = new smx_cfg.SMF_Transfer_Typ();
                SMFStruct = (smx_cfg.SMF_Transfer_Typ)Marshal.PtrToStructure(pinnedPacke.AddrOfPinnedObject(), typeof(smx_cfg.SMF_Transfer_Typ));
                pinnedPacke.Free();

                byte[,] SMFBuffMatrix = DataClass.ConvertMatrix(SMFStruct.Cellvalue, SMFStruct.Anzahl_X, SMFStruct.Anzahl_Y);

                SMFdataGridView.ColumnCount = SMFStruct.Anzahl_X;
                foreach (DataGridViewColumn column in SMFdataGridView.Columns)
                {
                    column.Width = 40;
                }

                SMFdataGridView.RowCount = SMFStruct.Anzahl_Y;
                foreach (DataGridViewRow row in SMFdataGridView.Rows)
                {
                    row.Height = 30;
                }

                foreach (DataGridViewRow row in SMFdataGridView.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        cell.Value = SMFBuffMatrix[cell.RowIndex, cell.ColumnIndex];
                    }
                }
            }
            else SMFdataGridView.Visible = false;
        }

        void StoreGUItoSMFPRF(ref byte[] PRF, ref byte[] SMF)
        {

            if (PRFXdataGridView.Visible || PRFYdataGridView.Visible)
            {
                smx_cfg.PRF_Transfer_Typ PRFbuff;
                if (PRF != null)
                {
                    GCHandle pinnedPacket = GCHandle.Alloc(PRF, GCHandleType.Pinned);
                    PRFbuff = (smx_cfg.PRF_Transfer_Typ)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(), typeof(smx_cfg.PRF_Transfer_Typ));
                    pinnedPacket.Free();
                }
                else
                {
                    PRFbuff = new smx_cfg.PRF_Transfer_Typ();
                    PRFbuff.PositionTables.PTableX = new int[2048];
                    PRFbuff.PositionTables.PTableY = new int[128];
                }

                PRFbuff.PositionTables.Used_Pos_X = (ushort)PRFXdataGridView.Columns.Count;
                PRFbuff.PositionTables.Used_Pos_Y = (ushort)PRFYdataGridView.Rows.Count;

                
                for (int i = 0; i < PRFXdataGridView.Columns.Count; i++)
                {
                    if (!int.TryParse(PRFXdataGridView.Rows[1].Cells[i].Value.ToString(), out PRFbuff.PositionTables.PTableX[i]))
                        PRFbuff.PositionTables.PTableX[i] = 0;
                }

                for (int i = 0; i < PRFYdataGridView.Rows.Count; i++)
                {
                    if (!int.TryParse(PRFYdataGridView.Rows[i].Cells[1].Value.ToString(), out PRFbuff.PositionTables.PTableY[i]))
                        PRFbuff.PositionTables.PTableY[i] = 0;
                }

                PRF = Device.StructureToByteArray(PRFbuff, 0);
                MyParentClass.SetCRC_PRF(ref PRF);
            }
            else PRF = null;

            if (SMFdataGridView.Visible)
            {
                smx_cfg.SMF_Transfer_Typ SMFbuff;
                if (SMF != null)
                {
                    GCHandle pinnedPacke = GCHandle.Alloc(SMF, GCHandleType.Pinned);
                    SMFbuff = new smx_cfg.SMF_Transfer_Typ();
                    SMFbuff = (smx_cfg.SMF_Transfer_Typ)Marshal.PtrToStructure(pinnedPacke.AddrOfPinnedObject(), typeof(smx_cfg.SMF_Transfer_Typ));
                    pinnedPacke.Free();
                }
                else
                {
                    SMFbuff = new smx_cfg.SMF_Transfer_Typ();
                }

                SMFbuff.Anzahl_X = (ushort)SMFdataGridView.ColumnCount;
                SMFbuff.Anzahl_Y = (ushort)SMFdataGridView.RowCount;
                SMFbuff.Cellvalue = new byte[SMFbuff.Anzahl_X * SMFbuff.Anzahl_Y];

                foreach (DataGridViewRow row in SMFdataGridView.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (!byte.TryParse(cell.Value.ToString(), out SMFbuff.Cellvalue[cell.ColumnIndex + SMFbuff.Anzahl_X * cell.RowIndex]))
                            SMFbuff.Cellvalue[cell.ColumnIndex + SMFbuff.Anzahl_X * cell.RowIndex] = 0;
                    }
                }
                SMF = DataClass.SMFStructureToByteArray(SMFbuff);

            }
            else SMF = null;

        }

        private void SMFdataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (SMFdataGridView.SelectedCells.Count == 1)
            {
                byte ValueBuff = 0;
                if (byte.TryParse(SMFdataGridView.SelectedCells[0].Value.ToString(), out ValueBuff))
                {
                    ByteEditorForm EditForm = new ByteEditorForm(ValueBuff, MyParentClass.languageID);

                    EditForm.ShowDialog();
                    if (EditForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        SMFdataGridView.SelectedCells[0].Value = EditForm.Value;
                        SMFdataGridView.CommitEdit(0);
                        SMFdataGridView.EndEdit();
                    }
                }
            }
        }

        private void SMFdataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            byte Buff = 0;
            if (!byte.TryParse(e.FormattedValue.ToString(), out Buff)) e.Cancel = true;
        }

        private void PrfSmftabPage_Enter(object sender, EventArgs e)
        {
            LoadSMFPRFtoGUI(MyParentClass.PRF, MyParentClass.SMF);
        }

        private void Originalbutton_Click(object sender, EventArgs e)
        {
            String strbuff = FastTranslate.Translate("All PRF and SMF data will be reset to the original file values. Do you want to discard all changes and continue?", MyParentClass.languageID);
            String Capbuff = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);

            if (MyParentClass.OrgPRF == null && MyParentClass.OrgSMF == null) return;

            if (DiMessageHelper.ShowMessage(strbuff, Capbuff, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                LoadSMFPRFtoGUI(MyParentClass.OrgPRF, MyParentClass.OrgSMF);
        }

        private void Devicebutton_Click(object sender, EventArgs e)
        {
            if (!MyParentClass.IsConfigLoaded)
            {
                DiMessageHelper.ShowMessage(FastTranslate.Translate("No Project loaded !", MyParentClass.languageID), Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            bool SMFChecked, PRFChecked;
            if (!DataDoc.ReadbackSMFPRF(out SMFChecked, out PRFChecked)) return;
            String strbuff = FastTranslate.Translate("All PRF and SMF data will be reset to the device values. Do you want to discard all changes and continue?", MyParentClass.languageID);
            String Capbuff = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);

            if (DiMessageHelper.ShowMessage(strbuff, Capbuff, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            if (!SMFChecked && !PRFChecked) DiMessageHelper.ShowMessage(FastTranslate.Translate("This device does not contains any PRF or SMF data.", MyParentClass.languageID), Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            int state, Fsize;
            byte[] NewSMF = null;
            byte[] NewPRF = null;

            if (PRFChecked) NewSMF = ConnectClass.Download_SMF(out state);
            if (SMFChecked) NewPRF = ConnectClass.Download_PRF(out Fsize);

            LoadSMFPRFtoGUI(NewPRF, NewSMF);
        }

        private void Exportbutton_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.DefaultExt = "psxml";
            saveFileDialog1.Filter = "PRF - SMF Data Files|*.psxml";
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;

            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(saveFileDialog1.FileName))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("PRFSMF");

                if (PRFXdataGridView.Visible)
                {
                    writer.WriteStartElement("PRFx");
                    writer.WriteAttributeString("Size", PRFXdataGridView.Columns.Count.ToString());

                    for (int i = 0; i < PRFXdataGridView.Columns.Count; i++)
                    {
                        writer.WriteStartElement("X" + i.ToString());
                        writer.WriteValue(PRFXdataGridView.Rows[1].Cells[i].Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                if (PRFYdataGridView.Visible)
                {
                    writer.WriteStartElement("PRFy");
                    writer.WriteAttributeString("Size", PRFYdataGridView.Rows.Count.ToString());

                    for (int i = 0; i < PRFYdataGridView.Rows.Count; i++)
                    {
                        writer.WriteStartElement("Y" + i.ToString());
                        writer.WriteValue(PRFYdataGridView.Rows[i].Cells[1].Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                if (SMFdataGridView.Visible)
                {
                    writer.WriteStartElement("SMF");
                    writer.WriteAttributeString("SizeX", SMFdataGridView.Columns.Count.ToString());
                    writer.WriteAttributeString("SizeY", SMFdataGridView.Rows.Count.ToString());

                    for (int iy = 0; iy < SMFdataGridView.Rows.Count; iy++)
                    {
                        for (int ix = 0; ix < SMFdataGridView.Columns.Count; ix++)
                        {
                            writer.WriteStartElement("X" + ix.ToString() + "Y" + iy.ToString());
                            writer.WriteValue(SMFdataGridView.Rows[iy].Cells[ix].Value);
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }

                writer.WriteComment("Created by Pmt-Scope: " + System.DateTime.Now.ToString());

                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }
        }

        private void Importbutton_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.DefaultExt = "sxml";
            openFileDialog1.Filter = "PRF - SMF Data Files|*.psxml";
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;
            smx_cfg.PRF_Transfer_Typ PRFStruct = new smx_cfg.PRF_Transfer_Typ();
            PRFStruct.PositionTables.PTableX = new int[2048];
            PRFStruct.PositionTables.PTableY = new int[128];

            smx_cfg.SMF_Transfer_Typ SMFStruct = null;

            try
            {
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(openFileDialog1.FileName))
                {
                    reader.MoveToContent();

                    while (!reader.EOF)
                    {
                        reader.Read();
                        switch (reader.Name)
                        {
                            case "PRFx":
                                if (ushort.TryParse(reader.GetAttribute("Size"), out PRFStruct.PositionTables.Used_Pos_X))
                                {
                                    PRFStruct.PositionTables.General_flags = 1;
                                    for (int i = 0; i < PRFStruct.PositionTables.Used_Pos_X; i++)
                                    {
                                        if (reader.Read() && reader.Name == "X" + i.ToString()) int.TryParse(reader.ReadString(), out PRFStruct.PositionTables.PTableX[i]);
                                    }
                                }
                                reader.ReadEndElement();
                                break;
                            case "PRFy":
                                if (ushort.TryParse(reader.GetAttribute("Size"), out PRFStruct.PositionTables.Used_Pos_Y))
                                {
                                    PRFStruct.PositionTables.General_flags = 1;
                                    for (int i = 0; i < PRFStruct.PositionTables.Used_Pos_Y; i++)
                                    {
                                        if (reader.Read() && reader.Name == "Y" + i.ToString()) int.TryParse(reader.ReadString(), out PRFStruct.PositionTables.PTableY[i]); ;
                                    }
                                }
                                reader.ReadEndElement();
                                break;
                            case "SMF":
                                SMFStruct = new smx_cfg.SMF_Transfer_Typ();
                                SMFStruct.Cellvalue = new byte[262144];
                                if (ushort.TryParse(reader.GetAttribute("SizeX"), out SMFStruct.Anzahl_X) &&
                                        ushort.TryParse(reader.GetAttribute("SizeY"), out SMFStruct.Anzahl_Y))
                                {
                                    SMFStruct.General_flags = 1;
                                    for (int note = 0; note < SMFStruct.Anzahl_Y; note++)
                                    {
                                        for (int param = 0; param < SMFStruct.Anzahl_X; param++)
                                        {
                                            if (reader.Read() && reader.Name == "X" + param.ToString() + "Y" + note.ToString())
                                                byte.TryParse(reader.ReadString(), out SMFStruct.Cellvalue[note * SMFStruct.Anzahl_X + param]);
                                        }
                                    }
                                }
                                reader.ReadEndElement();
                                break;
                            default:
                                break;
                        }
                    }

                    reader.Close();
                }

                LoadSMFPRFtoGUI(Device.StructureToByteArray(PRFStruct, 0), DataClass.SMFStructureToByteArray(SMFStruct));
            }
            catch
            {
                DiMessageHelper.ShowMessage(FastTranslate.Translate("Cannot load PRF SMF Data file!", MyParentClass.languageID));
            }
        }

        private void PRFXdataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (PRFXdataGridView.SelectedCells.Count == 1)
                if (PRFXdataGridView.SelectedCells[0].RowIndex == 0)
                    PRFXdataGridView.Rows[1].Cells[PRFXdataGridView.SelectedCells[0].ColumnIndex].Selected = true;

            try
            {
                if (PRFXdataGridView.SelectedCells[0].ColumnIndex != SMFdataGridView.SelectedCells[0].ColumnIndex)
                    SMFdataGridView.Rows[PRFYdataGridView.SelectedCells[0].RowIndex].Cells[PRFXdataGridView.SelectedCells[0].ColumnIndex].Selected = true;
            }
            catch { }
        }

        private void PRFYdataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (PRFYdataGridView.SelectedCells.Count == 1)
                if (PRFYdataGridView.SelectedCells[0].ColumnIndex == 0)
                    PRFYdataGridView.Rows[PRFYdataGridView.SelectedCells[0].RowIndex].Cells[1].Selected = true;

            try
            {
                if (PRFYdataGridView.SelectedCells[0].RowIndex != SMFdataGridView.SelectedCells[0].RowIndex)
                    SMFdataGridView.Rows[PRFYdataGridView.SelectedCells[0].RowIndex].Cells[PRFXdataGridView.SelectedCells[0].ColumnIndex].Selected = true;
            }
            catch { }
        }

        private void SMFdataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (SMFdataGridView.SelectedCells.Count == 1)
            {
                try
                {
                    if (PRFYdataGridView.SelectedCells[0].RowIndex != SMFdataGridView.SelectedCells[0].RowIndex)
                        PRFYdataGridView.Rows[SMFdataGridView.SelectedCells[0].RowIndex].Cells[1].Selected = true;
                }
                catch { }

                try
                {
                    if (PRFXdataGridView.SelectedCells[0].ColumnIndex != SMFdataGridView.SelectedCells[0].ColumnIndex)
                        PRFXdataGridView.Rows[1].Cells[SMFdataGridView.SelectedCells[0].ColumnIndex].Selected = true;
                }
                catch { }
            }
        }
        private void SMFdataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (PRFYdataGridView.FirstDisplayedScrollingRowIndex != SMFdataGridView.FirstDisplayedScrollingRowIndex)
                    PRFYdataGridView.FirstDisplayedScrollingRowIndex = SMFdataGridView.FirstDisplayedScrollingRowIndex;
            }
            catch { }

            try
            {
                if (PRFXdataGridView.FirstDisplayedScrollingColumnIndex != SMFdataGridView.FirstDisplayedScrollingColumnIndex)
                    PRFXdataGridView.FirstDisplayedScrollingColumnIndex = SMFdataGridView.FirstDisplayedScrollingColumnIndex;
            }
            catch { }
        }

        private void PRFYdataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (PRFYdataGridView.FirstDisplayedScrollingRowIndex != SMFdataGridView.FirstDisplayedScrollingRowIndex)
                    SMFdataGridView.FirstDisplayedScrollingRowIndex = PRFYdataGridView.FirstDisplayedScrollingRowIndex;
            }
            catch { }
        }

        private void PRFXdataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (PRFXdataGridView.FirstDisplayedScrollingColumnIndex != SMFdataGridView.FirstDisplayedScrollingColumnIndex)
                    SMFdataGridView.FirstDisplayedScrollingColumnIndex = PRFXdataGridView.FirstDisplayedScrollingColumnIndex;
            }
            catch { }
        }

        public bool CompaireGUItoSMFPRF(byte[] PRFbuff, byte[] SMFbuff)
        {
            byte[] CopyPRF = null;
            byte[] CopySMF = null;

            if (PRFbuff != null)
            {
                CopyPRF = new byte[PRFbuff.Length];
                PRFbuff.CopyTo(CopyPRF, 0);
            }
            if (SMFbuff != null)
            {
                CopySMF = new byte[SMFbuff.Length];
                SMFbuff.CopyTo(CopySMF, 0);
            }

            StoreGUItoSMFPRF(ref CopyPRF, ref CopySMF);

            return (DataClass.ByteArrayCompare(CopyPRF, PRFbuff) && DataClass.ByteArrayCompare(CopySMF, SMFbuff));
        }

        private void PrfSmftabPage_Leave(object sender, EventArgs e)
        {
            if (!CompaireGUItoSMFPRF(MyParentClass.PRF, MyParentClass.SMF))
            {
                ApplyApplyGUItoSMFPRFbuttonbutton_Click(sender, e);
            }
        }

        private void ApplyApplyGUItoSMFPRFbuttonbutton_Click(object sender, EventArgs e)
        {
            String strbuff = FastTranslate.Translate("All PRF and SMF data going to be changed. Do you want to discard all old data and continue?", MyParentClass.languageID);
            String Capbuff = FastTranslate.Translate("User Confirmation", MyParentClass.languageID);

            if (DiMessageHelper.ShowMessage(strbuff, Capbuff, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

            StoreGUItoSMFPRF(ref MyParentClass.PRF, ref MyParentClass.SMF);

            MyParentClass.SetCRC_PRF_Config(ref Device.Cfg, ref MyParentClass.PRF);

            E_PRFMessageCRClabel.Visible = true;
        }

        public bool CanExe_SendSerial
        {
            get
            {
                return false;
            }
        }

        public bool IsVisible_SendSerial
        {
            get
            {
                return false;
            }
        }

        public void Exe_SendSerial()
        {
        }

        private void sendSerialToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void prfSmfCRCToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (!ConnectClass.GotoStop) return;
            ConnectClass.Wait(1000);

            if (ConnectClass.Device_State !=  DynEnums.ValueOf("Device_State.Stop", DeviceId)) return;
            
            int SMF_CRC, PRF_CRC;
            ConnectClass.Download_PRFSMF_CRC(out SMF_CRC, out PRF_CRC);
            DiMessageHelper.ShowMessage("PRF CRC:" + PRF_CRC + "\nSMF CRC:" + SMF_CRC.ToString());

        }

        private void UL_pDFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (!ConnectClass.GotoStop) return;
            ConnectClass.Wait(1000);
            DataDoc.Boarding = FastTranslate.Translate("Sending PDF", MyParentClass.languageID);
            int Status = ConnectClass.Upload(DataDoc.LoadfileRequest("PDF Files|*.pdf",0), DynEnums.ValueOf("UploadCommand.PDF", DeviceId), false);
            if(Status != DynEnums.ValueOf("Upload_State.Success", DeviceId)) DiMessageHelper.ShowMessage(FastTranslate.Translate("PDF Data send state : ", MyParentClass.languageID) + Status.ToString());
        }


        private void DL_pDFTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!DataDoc.StartDevice(true, false)) return;
            if (!ConnectClass.GotoStop) return;
            ConnectClass.Wait(1000);
            int size;
            DataDoc.Boarding = FastTranslate.Translate("Reading PDF", MyParentClass.languageID);
            DataDoc.SavefileRequest(ConnectClass.Download_PDF(out size), "PDF Files|*.pdf", 0, MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename) + ".PDFbin");
        }
    }
}
