/*
 * Runs capture start and stop, saves the main and output scope traces to an XML package and loads
 * them back, refreshes the cursor and output grids and button states on a timer, and drives the
 * overview scope (Fullscope) used to pick the main scope's visible X range. Saving writes each
 * trace as the raw bytes of its double array in base64, with a shared X array taken from the first
 * main channel. Loading expects that same element order. Mouse handlers on the overview turn
 * pointer positions into CurrentXMin and CurrentXMax, and SetScopeProperties applies those bounds
 * to the main and output scopes. Shared fields such as Capturing, XDistance, IsPressed,
 * OnFullScope_CurrentSelectedCursor, MinValues and MaxValues carry state between the handlers and
 * the status timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using Mitov;
using Mitov.TimingLab;
using Mitov.SignalLab;
using Mitov.PlotLab;
using Vcl;
using ConnectionClassLibrary;
using AlneZo;


namespace Scope
{
    public partial class ScopeControl : UserControl
    {
        /// <summary>
        /// Sets the start/stop caption from Capturing, translated into CLanguageID. Both the click
        /// handler and every status tick call it, so the caption catches up with any change to
        /// Capturing.
        /// </summary>
        void CaptureLabel()
        {
            if (Capturing)
                SSbutton.Text = FastTranslate.Translate("Stop", CLanguageID);
            else
                SSbutton.Text = FastTranslate.Translate("Capture", CLanguageID);
        }


        /// <summary>
        /// Flips capture on or off. On stop it releases Hold so the main scope is not left frozen.
        /// </summary>
        void SSbutton_Click(object sender, EventArgs e)
        {
            Capturing = !Capturing;
            if (!Capturing && MitovScope.Hold)
                MitovScope.Hold = false;
            // A pending RecordingPath is written once, on stop, and then cleared so a later stop
            // does not write it again. At least one channel is required because SaveRecording
            // reads channel 0 for the X data.
            if (!Capturing && !string.IsNullOrEmpty(RecordingPath) && MitovScope.Channels.Count > 0)
            {
                SaveRecording(RecordingPath);
                RecordingPath = null;
            }
            CaptureLabel();
        }

        /// <summary>
        /// Copies the doubles' raw memory into bytes, 8 per value in machine byte order. For
        /// example, 3 values give 24 bytes. Buffer.BlockCopy counts bytes for both arrays, so
        /// bytes.Length is the right count.
        /// </summary>
        static byte[] GetBytesAlt(double[] values)
        {
            byte[] bytes = new byte[values.Length * 8];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Inverse of GetBytesAlt. The byte count is expected to be a multiple of 8, as GetBytesAlt
        /// produces, so 24 bytes give 3 doubles.
        /// </summary>
        static double[] GetDoublesAlt(byte[] bytes)
        {
            double[] values = new double[bytes.Length / 8];
            Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
            return values;
        }

        void Savebutton_Click(object sender, EventArgs e)
        {
            // With no channels there is nothing to save, and SaveRecording would index channel 0.
            if (MitovScope.Channels.Count == 0)
                return;
            
            SaveFileDialog File_Dialog = new SaveFileDialog();
            File_Dialog.DefaultExt = "sxml";
            File_Dialog.Filter = "Scope Package Files|*.sxml";

            // Cancelling the dialog leaves everything untouched.
            if (File_Dialog.ShowDialog() == DialogResult.Cancel)
                return;
            SaveRecording(File_Dialog.FileName);
        }

        /// <summary>
        /// Writes the root element with schema, device and axis attributes, then one XAxis element,
        /// then one Axis element per main channel, then one element per named output. Every data
        /// element carries Size, the byte count, and a Data child holding base64. The loader
        /// depends on XAxis being the root's first child.
        /// </summary>
        void SaveRecording(string fileName)
        {
            using (XmlWriter writer = XmlWriter.Create(fileName))
            {
                // Write the Document
                writer.WriteStartDocument();

                writer.WriteStartElement(ScopeXMLHeader);
                // Name holds the ScopeType as text. The loader parses it back with Enum.Parse, so
                // it must stay an enum member name.
                writer.WriteAttributeString("Name", CurrentSchemaValue.ToString());

                writer.WriteAttributeString("DeviceID", CurrentDevice.ToString());
                // AxisID is read back as a 1-based value: the loader subtracts 1 to get the combo
                // index. DeviceID is used as the index directly.
                writer.WriteAttributeString("AxisID", CurrentAxis.ToString());

                //XAxis
                writer.WriteStartElement("XAxis");
                // Only the first channel's X values are stored. The loader assigns this one array
                // to every restored channel and output.
                byte[] chars = GetBytesAlt(MitovScope.Channels[0].Data.GetXData());
                // Size is in bytes, not samples. For example, 1000 samples give 8000. The loader
                // allocates exactly this many bytes before decoding.
                writer.WriteAttributeString("Size", chars.Length.ToString());
                writer.WriteStartElement("Data");
                writer.WriteBase64(chars, 0, chars.Length);
                writer.WriteEndElement();
                writer.WriteEndElement();
                
                //Data
                foreach (Mitov.PlotLab.ScopeChannel channel in MitovScope.Channels)
                {
                    writer.WriteStartElement("Axis");
                    writer.WriteAttributeString("Name", channel.Name.ToString());

                    // chars is reused for each channel's Y data.
                    chars = GetBytesAlt(channel.Data.GetYData());
                    writer.WriteAttributeString("Size", chars.Length.ToString());

                    writer.WriteStartElement("Data");
                    writer.WriteBase64(chars, 0, chars.Length);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                //Outputs
                foreach (Mitov.PlotLab.ScopeChannel output in Outputsscope.Channels)
                {
                    // Output element names come from GetOutputName for the current device type and
                    // sub-id. The loader finds outputs only by the names it computes at load time.
                    String Name = GetOutputName(output.Index, Device_Type, Devicesubid);
                    // An empty name cannot be used as an XML element name (XmlWriter rejects it),
                    // so such outputs are left out of the file.
                    if (Name.Trim() == "")
                        continue;
                    writer.WriteStartElement(Name);
                    chars = GetBytesAlt(output.Data.GetYData());
                    writer.WriteAttributeString("Size", chars.Length.ToString());

                    writer.WriteStartElement("Data");
                    writer.WriteBase64(chars, 0, chars.Length);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                // End Root
                writer.WriteComment("Created by Mireno-Scope: " + DateTime.Now.ToString());
                // WriteEndDocument closes every element still open, here the root.
                writer.WriteEndDocument();
                
                // write the xml to a file
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Restores the device, axis and schema selections from the root attributes, rebuilds the
        /// main channels from the Axis elements, refills the output channels by name, then
        /// recomputes the Y ranges and per-channel minimum and maximum. Any exception shows one
        /// message. Steps already applied, such as cleared channels, are not rolled back.
        /// </summary>
        void Loadbutton_Click(object sender, EventArgs e)
        {
            OpenFileDialog File_Dialog = new OpenFileDialog();
            File_Dialog.DefaultExt = "sxml";
            File_Dialog.Filter = "Scope Package Files|*.sxml";

            if (File_Dialog.ShowDialog() == DialogResult.Cancel)
                return;

            try
            {
                double[] XAxis = null;
                using (XmlReader reader = XmlReader.Create(File_Dialog.FileName))
                {
                    // Moves to the root element so GetAttribute reads the root's attributes.
                    reader.MoveToContent();
                    // A missing or unknown Name throws here, which ends the load through the catch
                    // below.
                    CurrentSchemaValue = (ScopeType)Enum.Parse(typeof(ScopeType), reader.GetAttribute("Name"));
                    int IntValue;
                    // A missing, unparsable or too large DeviceID falls back to index 0. For
                    // example, 5 with 3 items gives 0.
                    if ((reader.GetAttribute("DeviceID") != null) && int.TryParse(reader.GetAttribute("DeviceID"), out IntValue))
                    {
                        if (IntValue < DevicecomboBox.Items.Count)
                            DevicecomboBox.SelectedIndex = IntValue;
                        else
                            DevicecomboBox.SelectedIndex = 0;
                    }
                    else
                        DevicecomboBox.SelectedIndex = 0;

                    if ((reader.GetAttribute("AxisID") != null) && int.TryParse(reader.GetAttribute("AxisID"), out IntValue))
                    {
                        // AxisID is 1-based, so 3 selects index 2. If the converted index is not
                        // below the item count, index 0 is selected.
                        if (IntValue - 1 < IDcomboBox.Items.Count)
                            IDcomboBox.SelectedIndex = IntValue - 1;
                        else
                            IDcomboBox.SelectedIndex = 0;
                    }
                    else
                        IDcomboBox.SelectedIndex = 0;

                    CurrentSchemaValue = (ScopeType)Enum.Parse(typeof(ScopeType), reader.GetAttribute("Name"));
                    // Selects the schema item whose Schema equals the parsed value. If no item
                    // matches, the selection is unchanged.
                    foreach (SchemaComboboxItem item in SchemacomboBox.Items)
                    {
                        if (CurrentSchemaValue == item.Schema)
                            SchemacomboBox.SelectedItem = item;
                    }


                    // One Read steps from the root to its first child. The writer emits no
                    // whitespace between elements, so that child is the XAxis element.
                    reader.Read();
                    if (reader.Name == "XAxis")
                    {
                        int Size = 0;
                        // Size, in bytes, sizes the buffer that the base64 content is decoded
                        // into.
                        if (int.TryParse(reader.GetAttribute("Size"), out Size))
                        {
                            reader.Read();
                            if (reader.Name == "Data")
                            {
                                byte[] chars = new byte[Size];
                                reader.ReadElementContentAsBase64(chars, 0, chars.Length);
                                XAxis = GetDoublesAlt(chars);
                            }
                        }
                    }
                    // RecordedMS takes the last X value, truncated. For example, 1234.7 gives
                    // 1234.
                    RecordedMS = (int)XAxis[XAxis.Length - 1];
                    // Output channels are kept and only emptied, while main channels are removed
                    // and recreated one per Axis element in the file.
                    foreach (Mitov.PlotLab.ScopeChannel output in Outputsscope.Channels)
                        output.Data.Clear();
                    MitovScope.Channels.Clear();
                    
                    
                    // Walks the remaining nodes one by one. End tags of Axis elements also report
                    // the name Axis but carry no Size attribute, so TryParse fails and they are
                    // skipped.
                    while (!reader.EOF)
                    {
                        reader.Read();

                        if (reader.Name == "Axis")
                        {
                            int Size = 0;
                            if (int.TryParse(reader.GetAttribute("Size"), out Size))
                            {
                                String Name = reader.GetAttribute("Name");

                                // The count before Add is the index of the channel Add appends.
                                int Index = MitovScope.Channels.Count;
                                MitovScope.Channels.Add();
                                // Removes every " 0" in the stored name. For example, "Position 0"
                                // becomes "Position".
                                MitovScope.Channels[Index].Name = Name.Replace(" 0","");

                                if (Index > -1)
                                {
                                    reader.Read();
                                    if (reader.Name == "Data")
                                    {
                                        byte[] chars = new byte[Size];
                                        reader.ReadElementContentAsBase64(chars, 0, chars.Length);
                                        // Each restored channel pairs the shared X array with its
                                        // own Y values.
                                        MitovScope.Channels[Index].Data.SetXYData(XAxis, GetDoublesAlt(chars));
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (Mitov.PlotLab.ScopeChannel output in Outputsscope.Channels)
                            {
                                // An output is filled only when the element name equals its name
                                // under the current device settings. Unmatched outputs stay empty
                                // after the clear above.
                                if (reader.Name == GetOutputName(output.Index, Device_Type, Devicesubid))
                                {
                                    int Size = 0;
                                    if (int.TryParse(reader.GetAttribute("Size"), out Size))
                                    {
                                        reader.Read();
                                        if (reader.Name == "Data")
                                        {
                                            byte[] chars = new byte[Size];
                                            reader.ReadElementContentAsBase64(chars, 0, chars.Length);
                                            output.Data.SetXYData(XAxis, GetDoublesAlt(chars));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    reader.Close();

                    // XDistance starts as the overview's zoom width, capped so it never exceeds
                    // MinXDistance. For example, a 0..5000 zoom with MinXDistance 1000 gives 1000.
                    XDistance = (int)(((DataDisplay)Fullscope).Zooming.XMax - ((DataDisplay)Fullscope).Zooming.XMin);
                    if (XDistance > MinXDistance)
                        XDistance = MinXDistance;
                    // Seeds for the peak scan below: MaxYAxis starts at 100 and MaxYAxis_Ori at 1.
                    // The status timer sizes the overview Y axis to ±1.2 times MaxYAxis_Ori.
                    MaxYAxis = 100;
                    MaxYAxis_Ori = 1;
                    YAxisPanvScrollBar.Value = 0;
                    YAxisZoomvScrollBar.Maximum = 1000000;
                    YAxisZoomvScrollBar.Minimum = 1;
                    YAxisPanvScrollBar.Maximum = 1000000;
                    YAxisPanvScrollBar.Minimum = -1000000;
                    MitovScope.YAxis.Max.Value = MaxYAxis;
                    MitovScope.YAxis.Min.Value = -MaxYAxis;
                    // The overview gets one channel per main channel, each holding a copy of that
                    // channel's data.
                    Fullscope.Channels.Clear();
                    Fullscope.Channels.Add(MitovScope.Channels.Count);
                    // One slot per channel. The status timer shows these in the Min and Max grid
                    // rows.
                    MinValues = new double[MitovScope.Channels.Count];
                    MaxValues = new double[MitovScope.Channels.Count];
                    foreach (Mitov.PlotLab.ScopeChannel channel in MitovScope.Channels)
                    {
                        Fullscope.Channels[channel.Index].Data.SetXYData(channel.Data.GetXData(), channel.Data.GetYData());
                        double[] tempvalues = (double[])channel.Data.GetYData();
                        // Both maxima grow to the largest absolute sample. For example, samples
                        // {-250, 40} give MaxYAxis 250 and MaxYAxis_Ori 250. At i == 0 the minimum
                        // and maximum are seeded from the first sample, so the arrays' initial
                        // zeros are never reported.
                        for (int i = 0; i < tempvalues.Length - 1; i++)
                        {
                            if (tempvalues[i] > MaxYAxis)
                                MaxYAxis = tempvalues[i];
                            if (tempvalues[i] < -MaxYAxis)
                                MaxYAxis = -tempvalues[i];
                            if (tempvalues[i] > MaxYAxis_Ori)
                                MaxYAxis_Ori = tempvalues[i];
                            if (tempvalues[i] < -MaxYAxis_Ori)
                                MaxYAxis_Ori = -tempvalues[i];

                            if ((MinValues[channel.Index] > tempvalues[i]) || (i == 0))
                                MinValues[channel.Index] = tempvalues[i];
                            if ((MaxValues[channel.Index] < tempvalues[i]) || (i == 0))
                                MaxValues[channel.Index] = tempvalues[i];
                        }
                    }
                }
            }
            catch
            {
                DiMessageHelper.ShowMessage("Cannot load scope file!");
            } 
        }


        void Pausebutton_Click(object sender, EventArgs e)
        {
            // Hold freezes the main scope display. SSbutton_Click releases it when capture stops.
            MitovScope.Hold = !MitovScope.Hold;
        }

        /// <summary>
        /// Periodic refresh: the overview Y range, Parameter3 visibility, the clock generator,
        /// captions, the Live, Min, Max and cursor grid rows, output states and which controls are
        /// enabled.
        /// </summary>
        void Statustimer_Tick(object sender, EventArgs e)
        {
            if (Fullscope.YAxis == null)
                return;

            // The axis is written only when the target changes. For example, MaxYAxis_Ori 250
            // gives a range of -300..300.
            if (Fullscope.YAxis.Max.Value != MaxYAxis_Ori * 1.2)
            {
                Fullscope.YAxis.Max.Value = MaxYAxis_Ori * 1.2;
                Fullscope.YAxis.Min.Value = -MaxYAxis_Ori * 1.2;
            }

            // Parameter3 and its label show only when the S-shape box is checked and the schema is
            // eELC3.
            if ((SShapeCheck.Checked) && (CurrentSchema == ScopeType.eELC3))
            {
                Parameter3.Visible = true;
                Parameter3_label.Visible = true;
            }
            else
            {
                Parameter3.Visible = false;
                Parameter3_label.Visible = false;
            }
            // Restarts DeviceClockGen whenever a tick finds it stopped.
            if (!DeviceClockGen.Enabled)
                DeviceClockGen.Start();
            
            CaptureLabel();

            // Column 0 holds the row label, so value i goes to cell i + 1. The cell count check
            // skips values that have no column. The format groups thousands and keeps up to six
            // decimals; for example, 1234.5 gives "1,234.5" in a culture with comma grouping.
            int index = CursordataGridViewRowIndex("Live", 0);
            if (index != -1)
            {
                for (int i = 0; i < LiveValues.Length; i++)
                    if (CursordataGridView.Rows[index].Cells.Count > i + 1)
                    {
                        CursordataGridView.Rows[index].Cells[i + 1].ReadOnly = false;
                        CursordataGridView.Rows[index].Cells[i + 1].Value = string.Format("{0:0,0.######}", LiveValues[i]);
                    }
            }
            index = CursordataGridViewRowIndex("Min", 0);
            if (index != -1)
            {
                for (int i = 0; i < MinValues.Length; i++)
                    if (CursordataGridView.Rows[index].Cells.Count > i + 1)
                    { CursordataGridView.Rows[index].Cells[i + 1].Value = string.Format("{0:0,0.######}", MinValues[i]); }
            }
            index = CursordataGridViewRowIndex("Max", 0);
            if (index != -1)
            {
                for (int i = 0; i < MaxValues.Length; i++)
                    if (CursordataGridView.Rows[index].Cells.Count > i + 1)
                    { CursordataGridView.Rows[index].Cells[i + 1].Value = string.Format("{0:0,0.######}", MaxValues[i]); }
            }

            // For each main scope cursor that has a grid row, writes each channel's Y value at the
            // cursor X into column channel.Index + 1, with two decimals. Lookup or cell errors are
            // swallowed, so one bad cell does not stop the rest.
            foreach (Mitov.PlotLab.ScopeCursor cursor in MitovScope.Cursors)
            {
                index = CursordataGridViewRowIndex(cursor.Name, -1);
                if (index != -1)
                {
                    foreach (Mitov.PlotLab.ScopeChannel channel in MitovScope.Channels)
                    {
                        if (channel.GetYPointsAtValue(cursor.Position.X).Length != 0)
                        {
                            try { CursordataGridView.Rows[index].Cells[channel.Index + 1].Value = string.Format("{0,0:0.00}", channel.GetYPointsAtValue(cursor.Position.X).GetValue(0)); }
                            catch { }
                        }
                    }
                    // Cursor X is written to the Time column, the last one, whatever the number of
                    // channel columns before it.
                    try { CursordataGridView.Rows[index].Cells["Time"].Value = string.Format("{0,0:0.00}", cursor.Position.X); }
                    catch { }
                }
            }

            // Output row i shows "1" or "0" in column 1 from LiveOutputs[i]. Rows that do not
            // exist yet are skipped.
            if (IsScopeHaveOutputs(CurrentSchemaValue))
                for (int i = 0; i < GetOutputCount(Device_Type); i++)
                {
                    if (this.OutputsdataGridView.Rows.Count >= i + 1)
                        this.OutputsdataGridView.Rows[i].Cells[1].Value = LiveOutputs[i] ? "1" : "0";
                }

            // Capture may start only with a connection and a device state of Run, RunIntern, Alarm
            // or BusInit. Each state value is resolved for DeviceId through DynEnums.
            SSbutton.Enabled = (ConnectClass != null) && ((ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Run", DeviceId)) || (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.RunIntern", DeviceId)) || (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.Alarm", DeviceId)) || (ConnectClass.Device_State == DynEnums.ValueOf("Device_State.BusInit", DeviceId)));
            // With dcs_Check set and VFactor zero, the capture button is disabled.
            if ((ConnectClass != null) && (ConnectClass.dcs_Check))
            {
                if ((VFactor == 0) && (VFactor == 0))
                {
                    SSbutton.Enabled = false;
                    Pausebutton.Enabled = false;
                }
            }

            Pausebutton.Enabled = (Capturing);
            // Both capture buttons are hidden while the port is not connected.
            Pausebutton.Visible = SSbutton.Visible = (ConnectClass != null) && ConnectClass.IsPortConnected;

            // The device, schema and ID selectors are locked while capturing or disconnected. The
            // ID selector is also locked when it has no items.
            DevicecomboBox.Enabled = SchemacomboBox.Enabled = IDcomboBox.Enabled = (ConnectClass != null) && (ConnectClass.IsPortConnected) && !Capturing;
            IDcomboBox.Enabled &= (IDcomboBox.Items.Count > 0);
            Resetbutton.Enabled = (!Capturing);
            if (MitovScope.Hold)
                Pausebutton.Text = FastTranslate.Translate("Continue", CLanguageID);
            else
                Pausebutton.Text = FastTranslate.Translate("Hold", CLanguageID);
            
        }

        /// <summary>
        /// Zooms the main and output scopes to CurrentXMin..CurrentXMax when their zoom differs,
        /// and moves the overview's two cursors to those bounds. SetScopePropertiesExecute makes a
        /// nested call return at once while one is running.
        /// </summary>
        public void SetScopeProperties()
        {
            if (SetScopePropertiesExecute)
                return;
            SetScopePropertiesExecute = true;            

            if ((MitovScope.XAxis == null) || (MitovScope.XAxis == null))
                return;

            if ((MitovScope.XAxis.Zooming.Min != CurrentXMin) || (MitovScope.XAxis.Zooming.Max != CurrentXMax))
            {
                // Both scopes are zoomed together so output traces stay aligned in time with the
                // main traces.
                MitovScope.XAxis.ZoomTo(CurrentXMin, CurrentXMax, false);
                this.Outputsscope.XAxis.ZoomTo(CurrentXMin, CurrentXMax, false);
            }

            if ((Fullscope.Cursors != null) && (Fullscope.Cursors.Count == 2))
            {
                Fullscope.Cursors[0].Position.X = CurrentXMin;
                Fullscope.Cursors[1].Position.X = CurrentXMax;
            }

            SetScopePropertiesExecute = false;
        }

        void Outputsscope_MouseDown(object sender, MouseEventArgs e)
        {
        }

        void Outputsscope_MouseMove(object sender, MouseEventArgs e)
        {
        }

        void Outputsscope_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// While a cursor is selected, the pointer X becomes that cursor's new position and the
        /// other cursor's X (held in Y) is the fixed end. Both are clamped to 0..axis end, and the
        /// gap is widened to at least XDistanceMin. Without a selected cursor, a pressed button
        /// recentres the window on the pointer instead.
        /// </summary>
        void Fullscope_MouseMove(object sender, MouseEventArgs e)
        {
            if (OnFullScope_CurrentSelectedCursor != null)
            {
                double X = Fullscope.XAxis.PixelToScale(Fullscope.PointToClient(System.Windows.Forms.Cursor.Position).X);
                double Y = Fullscope.Cursors[0].Position.X;
                if (OnFullScope_CurrentSelectedCursor == Fullscope.Cursors[0])
                    Y = Fullscope.Cursors[1].Position.X;

                if (X < 0)
                    X = 0;
                if (Y < 0)
                    Y = 0;

                if (X > Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width))
                    X = Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width);
                if (Y > Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width))
                    Y = Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width);

                // The cast truncates, so a 49.8 gap counts as 49.
                XDistance = (int)Math.Abs(X - Y);
                // The fixed end moves away first; if that would pass 0, the moving end moves
                // instead. For example, with XDistanceMin 100, X=250 and Y=200, the gap is 50 and
                // Y becomes 150, giving 150..250.
                if (XDistance < XDistanceMin)
                {
                    if (X > Y)
                    {
                        if (Y - (XDistanceMin - XDistance) > 0)
                            Y -= (XDistanceMin - XDistance);
                        else
                            X += (XDistanceMin - XDistance);
                    }
                    else
                    {
                        if (X - (XDistanceMin - XDistance) > 0)
                            X -= (XDistanceMin - XDistance);
                        else
                            Y += (XDistanceMin - XDistance);
                    }
                }
                XDistance = (int)Math.Abs(X - Y);
                // Only the bounds are stored here. SetScopeProperties moves the cursors and zooms
                // the scopes.
                CurrentXMin = (X < Y) ? X : Y;
                CurrentXMax = (X >= Y) ? X : Y;
            }
            else
            {
                if (IsPressed)
                {
                    MoveToScalePoint(Fullscope.XAxis.PixelToScale(Fullscope.PointToClient(System.Windows.Forms.Cursor.Position).X));
                }
            }
        }

        /// <summary>
        /// Centres a window XDistance wide, at least XDistanceMin, on X, or pins it to the axis end
        /// when it would run past. For example, with width 1000 and end 5000, X=3000 gives
        /// 2500..3500 and X=4800 gives 4000..5000.
        /// </summary>
        void MoveToScalePoint(double X)
        {
            if (XDistance < XDistanceMin)
                XDistance = XDistanceMin;
            if (X + XDistance / 2 < Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width))
            {
                CurrentXMin = X - XDistance / 2;
                CurrentXMax = X + XDistance / 2;
            }
            else
            {
                CurrentXMin = Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width) - XDistance;
                CurrentXMax = Fullscope.XAxis.PixelToScale(Fullscope.XAxis.Width);
            }
        }

        void Fullscope_MouseDown(object sender, MouseEventArgs e)
        {
            // OnDisableCursorInsert is set while the pointer is over a cursor, so clicking a
            // cursor is not handled as a range click.
            if (Capturing) // You cannot add cursors while data is captured.
                return;
            if (OnDisableCursorInsert)
                return;
            
            // The first click creates both range cursors at the pointer. The first cannot be
            // dragged until the mouse is released. The second becomes the selected cursor, so
            // dragging sets the range's other end.
            if (Fullscope.Cursors.Count == 0)
            {
                Fullscope.Cursors.Add(new Mitov.PlotLab.ScopeCursor());
                Fullscope.Cursors[Fullscope.Cursors.Count - 1].Position.X = Fullscope.XAxis.PixelToScale(Fullscope.PointToClient(System.Windows.Forms.Cursor.Position).X);
                Fullscope.Cursors[Fullscope.Cursors.Count - 1].CanDrag = false;
                Fullscope.Cursors[Fullscope.Cursors.Count - 1].Name = "1st";

                Fullscope.Cursors.Add(new Mitov.PlotLab.ScopeCursor());
                Fullscope.Cursors[Fullscope.Cursors.Count - 1].Position.X = Fullscope.XAxis.PixelToScale(Fullscope.PointToClient(System.Windows.Forms.Cursor.Position).X);
                Fullscope.Cursors[Fullscope.Cursors.Count - 1].Name = "2nd";

                // The link between the two cursors shows the selected span.
                Fullscope.CursorLinks.Add();
                Fullscope.CursorLinks[0].Selection.Visible = true;

                foreach (Mitov.PlotLab.ScopeCursor cursor in Fullscope.Cursors)
                {
                    // Handlers are attached only when the cursors are created, so each cursor gets
                    // one set.
                    cursor.MouseEnter += new System.EventHandler(Cursor_MouseEnter);
                    cursor.MouseLeave += new System.EventHandler(Cursor_MouseLeave);
                    cursor.MouseDown += new MouseEventHandler(FullScope_Cursor_MouseDown);
                    cursor.MouseUp += new MouseEventHandler(FullScope_Cursor_MouseUp);
                }
                OnFullScope_CurrentSelectedCursor = Fullscope.Cursors[Fullscope.Cursors.Count - 1];
            }

            IsPressed = true;
            // Handles the press position right away, so a click alone updates the range.
            Fullscope_MouseMove(sender, e);
        }

        void Fullscope_MouseUp(object sender, MouseEventArgs e)
        {
            if ((Fullscope.Cursors.Count > 0) && !Fullscope.Cursors[0].CanDrag)
            {
                // Lets the first cursor be dragged once the press that created it has ended.
                Fullscope.Cursors[0].CanDrag = true;
            }
            // Clearing the selection and IsPressed stops pointer moves from changing the range.
            OnFullScope_CurrentSelectedCursor = null;
            IsPressed = false;
        }

        /// <summary>
        /// Reselects the current schema and rebuilds the channels, from the count SetSchemaGraphs
        /// returns through ref. A zero count returns after the schema step has already run.
        /// Otherwise it clears cursors, links, the time seed and the recorded length.
        /// </summary>
        void Resetbutton_Click(object sender, EventArgs e)
        {
            ScopeType tempCurrentaxis = CurrentSchema;
            foreach (SchemaComboboxItem item in SchemacomboBox.Items)
            {
                if (tempCurrentaxis == item.Schema)
                {
                    CurrentSchemaValue = tempCurrentaxis;
                    SchemacomboBox.SelectedItem = item;
                }
            }
            int ChannelCount = 0;
            SetSchemaGraphs(ref ChannelCount);
            if (ChannelCount == 0)
                return;
            MinValues = new double[ChannelCount];
            MaxValues = new double[ChannelCount];
            Outputsscope.Channels.Clear();
            Outputsscope.Channels.Add(GetOutputCount(Device_Type));
            // The output Y axis goes up to the output count plus one. For example, 4 outputs give
            // 5.
            Outputsscope.YAxis.Max.Value = (double)GetOutputCount(Device_Type) + 1;
            Outputsscope.YAxis.Max.DataValue = (double)GetOutputCount(Device_Type) + 1;
            Outputsscope.YAxis.Max.Tick.Value = (double)GetOutputCount(Device_Type) + 1;
            MitovScope.Channels.Clear();
            Fullscope.Channels.Clear();
            MitovScope.Channels.Add(ChannelCount);
            Fullscope.Channels.Add(ChannelCount);
            // Zero makes the next MoveToScalePoint use XDistanceMin.
            XDistance = 0;
            Fullscope.Cursors.Clear();
            OnDisableCursorInsert = false;
            Fullscope.CursorLinks.Clear();
            TimeSeed = new DateTime(0);
            RecordedMS = 0;
            CurrentSchema = CurrentSchema;
        }

        private void ScopessplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Keeps the right panel's splitter at the same distance. A value that panel cannot
            // accept is ignored.
            try { RightPanelsplitContainer.SplitterDistance = ScopessplitContainer.SplitterDistance; }
            catch { }
        }

        private void CursordataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Column 0 holds row labels and is never selected.
            if ((e.ColumnIndex > 0) && (e.ColumnIndex < CursordataGridView.Columns.Count))
                CursordataGridView.Columns[e.ColumnIndex].Selected = true;
        }

        private void CursordataGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Column c maps to channel c - 1, which is drawn thicker while the pointer is over it.
            // Rows after the first light the cursor whose name matches the row label, saving its
            // color for the leave handler.
            if ((e.ColumnIndex > 0) && (e.ColumnIndex <= MitovScope.Channels.Count))
                MitovScope.Channels[e.ColumnIndex - 1].Width = 3;
            if ((e.RowIndex > 0) && (CursordataGridView.Columns.Count > 0))
            {
                foreach (Mitov.PlotLab.ScopeCursor cursor in MitovScope.Cursors)
                {
                    if (cursor.Name.Equals(CursordataGridView.Rows[e.RowIndex].Cells[0].Value.ToString()))
                    {
                        CurrentCursorColor = cursor.Color;
                        cursor.Color = Color.Yellow;
                    }
                }
            }
        }

        private void CursordataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Undoes the enter handler: width 1, and the saved cursor color is restored, after
            // which the saved color is reset to black.
            if ((e.ColumnIndex > 0) && (e.ColumnIndex <= MitovScope.Channels.Count))
                MitovScope.Channels[e.ColumnIndex - 1].Width = 1;
            if ((e.RowIndex > 0) && (CursordataGridView.Columns.Count > 0))
            {
                foreach (Mitov.PlotLab.ScopeCursor cursor in MitovScope.Cursors)
                {
                    if (cursor.Name.Equals(CursordataGridView.Rows[e.RowIndex].Cells[0].Value.ToString()))
                    {
                        cursor.Color = CurrentCursorColor;
                        CurrentCursorColor = Color.Black;
                    }
                }
            }
        }

        private void MitovScope_OverChannel(object sender, OverChannelEventArgs Args)
        {
            if ((Args.ChannelIndex <= CursordataGridView.Columns.Count) && (Args.ChannelIndex > 0))
                CursordataGridView.Columns[Args.ChannelIndex + 1].Selected = true;
        }

        private void Cursor_MouseEnter(object sender, EventArgs e)
        {
            // Only an exact ScopeCursor sender is handled. Rows labelled with its name are
            // selected, and range clicks on the overview are blocked while the pointer stays on
            // the cursor.
            if (sender.GetType() != typeof(Mitov.PlotLab.ScopeCursor))
                return;

            foreach (DataGridViewRow row in CursordataGridView.Rows)
                if (((Mitov.PlotLab.ScopeCursor)sender).Name.Equals(row.Cells[0].Value.ToString()))
                    row.Selected = true;
            OnDisableCursorInsert = true;
        }

        private void Cursor_MouseLeave(object sender, EventArgs e)
        {
            if (sender.GetType() != typeof(Mitov.PlotLab.ScopeCursor))
                return;

            // Allows range clicks on the overview again once the pointer leaves the cursor.
            OnDisableCursorInsert = false;
        }
    }
}
