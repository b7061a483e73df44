/*
 * Switches the oscilloscope control between measurement schemas and rebuilds everything that
 * depends on the chosen one. The CurrentSchema setter first stops DeviceClockGen and resolves the
 * requested schema against the entries of SchemacomboBox. It then asks SetSchemaGraphs for the
 * channel count N. Under nested locks on LiveValues and CursordataGridView it resizes the value
 * buffers, rebuilds the digital-output plot and its grid, and resets the main plots and Y-axis
 * state when needed; it also names every channel and cursor column for the schema in the unit
 * chosen by Einheit. Column headers are then centred and auto-sized, and DeviceClockGen is started
 * again.
 */
#pragma warning disable 1591

using System;
using System.Windows.Forms;

namespace Scope
{
	partial class ScopeControl
	{
		/// <summary>
		/// Reading returns the stored schema. Writing runs the whole rebuild even when the new
		/// value equals the current one. ChangeScope only decides whether buffers, plots and axis
		/// state are reset. The combo box selection, output panels, cursor grid, titles and channel
		/// names are refreshed on every assignment.
		/// </summary>
		public ScopeType CurrentSchema
		{
			// CurrentSchemaValue is the backing field. The setter stores into it only a schema
			// found in SchemacomboBox or one of the two speed-encoder defaults.
			get { return CurrentSchemaValue; }
			set
			{
				// Computed before anything changes, so it compares against the old schema. For
				// example, moving from eSDI_SCP to eSOS_SCP gives true and forces the plots and
				// buffers to be rebuilt. Assigning eSOS_SCP again gives false and leaves the main
				// plot channels and Y-axis state alone, unless Fullscope has no channels.
				var ChangeScope = !(CurrentSchema == value);
				// Stopped first so DeviceClockGen is not running while arrays, channels and grid
				// columns are replaced. The matching Start is the last statement of the setter.
				// The early return on N == 0 skips it, leaving the clock stopped.
				DeviceClockGen.Stop();

				// Schema resolution happens only on a real change. A default is chosen from the
				// device type first and is overwritten if the requested value matches an entry of
				// SchemacomboBox. A schema not offered in the combo box is therefore replaced by
				// the default without any error.
				if (ChangeScope)
				{
					// Example: with Device_Type equal to the Modular200 value, a request for a
					// schema missing from the combo box ends as eSpeedEncoderSCP. On any other
					// device type it ends as eSpeedEncoder. Both defaults have their own case in
					// the switch below.
					if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
						CurrentSchemaValue = ScopeType.eSpeedEncoderSCP;
					else
						CurrentSchemaValue = ScopeType.eSpeedEncoder;
					// The foreach casts each item to SchemaComboboxItem, so an item of any other
					// type in the list throws InvalidCastException. The loop does not stop at the
					// first hit, but since it only ever assigns value, duplicate entries give the
					// same result.
					foreach (SchemaComboboxItem Item in this.SchemacomboBox.Items)
						if (value == Item.Schema)
							CurrentSchemaValue = value;
				}

				// Runs on every assignment so the combo box shows the resolved schema, which may
				// differ from the requested one. If no item carries CurrentSchemaValue, the
				// previous selection stays as it was; if several do, the last match wins.
				foreach (SchemaComboboxItem Item in this.SchemacomboBox.Items)
					if (CurrentSchemaValue == Item.Schema)
						this.SchemacomboBox.SelectedItem = Item;
				// N starts at zero and is filled by SetSchemaGraphs through ref. It becomes the
				// channel count of MitovScope and Fullscope and the length of LiveValues,
				// MinValues and MaxValues.
				int N = 0;
				SetSchemaGraphs(ref N);

				// The output panels are shown or hidden on every call, before the N == 0 check, so
				// the layout follows the schema even when no graphs are configured.
				if (IsScopeHaveOutputs(CurrentSchemaValue)) {
					MinimizepictureBox.Visible = true;
					// Chained assignment: both splitters get the same collapsed state, so the
					// right-hand panel and the outputs panel open or close together.
					RightPanelsplitContainer.Panel2Collapsed = ScopessplitContainer.Panel2Collapsed = false;
				}
				else {
					MinimizepictureBox.Visible = false;
					RightPanelsplitContainer.Panel2Collapsed = ScopessplitContainer.Panel2Collapsed = true;
				}

				// With no graphs there is nothing to size. The buffers, plots and cursor grid keep
				// their previous contents, and this return also bypasses the DeviceClockGen.Start
				// call at the end.
				if (N == 0)
					return;

				// Locks are nested in a fixed order: LiveValues first, CursordataGridView second.
				// Any other code that takes both should use the same order. Otherwise two threads
				// can each hold one lock and wait forever for the other.
				lock (LiveValues)
				{
					// LiveValues is reallocated on every pass, even when the schema is unchanged,
					// so live values held before are dropped. The new array holds N zeros.
					LiveValues = new double[N];
					lock (CursordataGridView)
					{
						// The digital-output section is rebuilt on a schema change or when the
						// plot's channel count no longer matches GetOutputCount for the current
						// Device_Type. For example, if the plot has 8 channels but GetOutputCount
						// returns 16, the plot and grid are rebuilt even though the schema is the
						// same.
						if (ChangeScope || this.Outputsscope.Channels.Count != GetOutputCount(Device_Type))
						{
							// MinValues and MaxValues are sized with N, the schema graph count,
							// not the output count, and are reallocated only in this branch. The
							// zeroing loop further down indexes both arrays with the length of
							// MinValues, so the two must stay the same length.
							MinValues = new double[N];
							MaxValues = new double [N];
							// Clearing before adding makes the channel count exactly
							// GetOutputCount(Device_Type) instead of adding to whatever was there.
							this.Outputsscope.Channels.Clear();
							this.Outputsscope.Channels.Add(GetOutputCount(Device_Type));
							// The Y range is set one above the output count; for example, 8
							// outputs give a maximum of 9. The same number is written to Value,
							// DataValue and the tick value so the three agree.
							this.Outputsscope.YAxis.Max.Value = GetOutputCount(Device_Type) + 1;
							this.Outputsscope.YAxis.Max.DataValue = GetOutputCount(Device_Type) + 1;
							this.Outputsscope.YAxis.Max.Tick.Value = GetOutputCount(Device_Type) + 1;

							// Rows are cleared along with columns and rebuilt below, one per
							// output, so row index iOut matches channel index iOut of
							// Outputsscope.
							this.OutputsdataGridView.Columns.Clear();
							this.OutputsdataGridView.Rows.Clear();
							// Column order is Name, Live, Min, Max, then the Trigger check box.
							// The rows below address cells by these names, so renaming a column
							// here means updating those lookups too. The Name header is
							// intentionally empty.
							this.OutputsdataGridView.Columns.Add("Name", "");
							this.OutputsdataGridView.Columns.Add("Live", "Live");
							this.OutputsdataGridView.Columns.Add("Min", "Min");
							this.OutputsdataGridView.Columns.Add("Max", "Max");
							this.OutputsdataGridView.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
							// ReadOnly is set to false explicitly so the user can tick the box.
							// Name and Live are made read-only per row below, while Min and Max
							// keep the grid's default setting. The header text is translated with
							// CLanguageID.
							DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
							checkColumn.Name = "Trigger";
							checkColumn.ReadOnly = false;
							checkColumn.HeaderText = FastTranslate.Translate("Hold on change", CLanguageID);
							this.OutputsdataGridView.Columns.Add(checkColumn);
							// GetOutputCount is called again on each iteration. The loop relies on
							// it returning the same count passed to Channels.Add above; otherwise
							// Channels[iOut] or Rows[iOut] would go out of range.
							for (int iOut = 0; iOut < GetOutputCount(Device_Type); iOut++)
							{
								this.Outputsscope.Channels[iOut].Name = GetOutputName(iOut, Device_Type, DeviceSubId);
								// Each output channel is drawn in digital mode with width 3. Its
								// name comes from GetOutputName for the output index, the device
								// type and DeviceSubId.
								this.Outputsscope.Channels[iOut].ChannelMode = Mitov.PlotLab.ScopeChannelMode.Digital;
								this.Outputsscope.Channels[iOut].Width = 3;

								// Rows.Add with one value fills the Name cell. That cell's back
								// colour is then copied from the channel so each grid row can be
								// matched to its trace by colour.
								this.OutputsdataGridView.Rows.Add(Outputsscope.Channels[iOut].Name);
								this.OutputsdataGridView.Rows[iOut].Cells["Name"].Style.BackColor = this.Outputsscope.Channels[iOut].Color;
								this.OutputsdataGridView.Rows[iOut].Cells["Name"].ReadOnly = true;
								this.OutputsdataGridView.Rows[iOut].Cells["Live"].ReadOnly = true;
								// Every Trigger box starts unchecked, and Statustrigger is reset
								// to 0 once all rows exist, so both start from the same cleared
								// state after a rebuild.
								this.OutputsdataGridView.Rows[iOut].Cells["Trigger"].Value = false;
							}
							Statustrigger = 0;
						}

						// Cursor columns and the cursors of MitovScope and Outputsscope are
						// cleared on every pass. The column set depends on the schema and on
						// Einheit, and either may differ from the previous call.
						CursordataGridView.Columns.Clear();
						CursordataGridView.Rows.Clear();
						this.MitovScope.Cursors.Clear();
						this.Outputsscope.Cursors.Clear();

						// The main plots are rebuilt on a schema change or when Fullscope has no
						// channels, which covers a control that has never been given channels.
						// Otherwise their channels, recorded data and Y-axis settings survive a
						// repeated assignment of the same schema.
						if (ChangeScope || this.Fullscope.Channels.Count == 0)
						{
							// MitovScope and Fullscope both get N channels, so the switch below
							// can only name indexes 0 to N - 1. For example, eELC3 names channels
							// 0 to 7 and needs N of at least 8. On a repeated assignment with this
							// block skipped, the channel count stays as it was.
							this.Fullscope.Channels.Clear();
							this.MitovScope.Channels.Clear();
							this.MitovScope.Channels.Add(N);
							this.Fullscope.Channels.Add(N);

							// Time and recording state are reset together: TimeSeed goes back to
							// DateTime ticks 0, RecordedMS to 0, and the min and max buffers to
							// 0.0.
							TimeSeed = new DateTime(0);
							// The loop bound is MinValues.Length, and MaxValues is written with
							// the same index. This relies on both arrays having been allocated
							// together with the same N.
							for (int i = 0; i < MinValues.Length; i++)
								MinValues[i] = MaxValues[i] = 0.0;
							RecordedMS = 0;
							// MaxYAxis of 100 gives MitovScope a symmetric Y range of -100 to 100
							// below. MaxYAxis_Ori is reset to 1.0 alongside it.
							MaxYAxis = 100.0;
							MaxYAxis_Ori = 1.0;
							// The zoom bar spans 1 to 1000000 and the pan bar -1000000 to 1000000.
							// Only the zoom bar's range is set here, not its Value.
							YAxisZoomvScrollBar.Maximum = 1000000;
							YAxisZoomvScrollBar.Minimum = 1;
							YAxisPanvScrollBar.Maximum = 1000000;
							YAxisPanvScrollBar.Minimum = -1000000;
							try
							{
								// Centres the pan bar: -1000000 + (1000000 - (-1000000)) / 2 =
								// -1000000 + 1000000 = 0. If the assignment throws, the empty
								// catch swallows the exception and the bar keeps its old value.
								YAxisPanvScrollBar.Value = YAxisPanvScrollBar.Minimum + ((YAxisPanvScrollBar.Maximum - YAxisPanvScrollBar.Minimum) / 2);
							}
							catch { }

							// The axis limits mirror each other around zero, giving -100 to 100
							// with the value set above.
							this.MitovScope.YAxis.Max.Value = MaxYAxis;
							this.MitovScope.YAxis.Min.Value = -MaxYAxis;
						}

						// Every cursor layout begins with this Name column, whose header is empty,
						// and ends with the Time column added after the switch. The schema's value
						// columns sit between them. A schema that matches no case gets just these
						// two columns.
						CursordataGridView.Columns.Add("Name", "");

						// Fix einheit
						if (Einheit == 0)
							Einheit = 1;
						// The remapping runs in order: 0 becomes 1, 15 becomes 6, 51 becomes 7,
						// and anything still above 7 becomes 1. Doing the > 7 test last keeps 15
						// and 51 from collapsing to 1. For a non-negative input the result is 1 to
						// 7, so Einheit - 1 indexes 0 to 6 in Einheit_S, Einheit_V and Einheit_A.
						// For example, 15 ends as 6 and reads index 5, while 9 ends as 1 and reads
						// index 0.
						if (Einheit == 15)
							Einheit = 6;

						if (Einheit == 51)
							Einheit = 7;

						if (Einheit > 7)
							Einheit = 1;

						// ELC3
						Ref_Max_Label.Visible = false;
						// The twelve controls hidden here are used only by eELC3. Hiding them
						// before the switch makes every other schema start from the plain layout;
						// the eELC3 case turns them back on.
						Ref_Max.Visible = false;
						Ref_Min.Visible = false;
						Ref_Min_Label.Visible = false;
						Parameter1.Visible = false;
						Parameter1_label.Visible = false;
						Parameter2.Visible = false;
						Parameter2_label.Visible = false;
						Parameter3.Visible = false;
						Parameter3_label.Visible = false;
						SShapeCheck.Visible = false;
						CurveType_label.Visible = false;
						// XDistanceMin is the default top offset of the cursor grid. Only eELC3
						// overrides it, with 119, to leave room for its parameter fields.
						CursordataGridView.Location = new System.Drawing.Point(0, XDistanceMin);

						// Each case sets the MitovScope title, names its channels by index and
						// adds matching cursor columns. Names with units are built from the
						// translated label plus a translated unit at index Einheit - 1. That unit
						// comes from Einheit_S, Einheit_V or Einheit_A, the tables paired here
						// with position, speed and acceleration labels. Cursor headers mostly put
						// a line break before the unit so it wraps to a second header line. The
						// column key stays the untranslated label.
						switch (CurrentSchemaValue)
						{
							// eEncoderSCP uses channels 0 and 1 only, so N of 2 is enough.
							// Position takes its unit from Einheit_S and speed from Einheit_V.
							// MakeRobotList(false) follows ShowAxisCase, as in the other SCP and
							// dcs cases.
							case ScopeControl.ScopeType.eEncoderSCP:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Encoder Data", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;
							// Needs N of at least 4: acceleration on channel 0 with an Einheit_A
							// unit, positions A and B on 1 and 2 with Einheit_S, and speed on 3
							// with Einheit_V. The cursor columns are added in the same order as
							// the channels, so grid column k + 1 sits beside channel k, column 0
							// being Name.
							case ScopeControl.ScopeType.dcs_Encoder_data:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Encoder Data", CLanguageID);
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position A", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Position B", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position A", FastTranslate.Translate("Position A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position B", FastTranslate.Translate("Position B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;
							// Four channels, indexes 0 to 3. The State column is the only one here
							// whose header carries no unit, and the title is the fixed text ESS1
							// Data.
							case ScopeControl.ScopeType.dcs_ESS1_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("ESS1 Data", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("State", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Limit Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Act Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								CursordataGridView.Columns.Add("Limit Speed", FastTranslate.Translate("Limit Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Act Speed", FastTranslate.Translate("Act Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;
							// Three channels are named, so N of 3 suffices. Speed Difference
							// carries no unit, unlike Speed A and Speed B, which use Einheit_V.
							case ScopeControl.ScopeType.dcs_Speed_Encoder:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("Speed Encoder", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed A", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed B", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID);

								CursordataGridView.Columns.Add("Speed A", FastTranslate.Translate("Speed A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed B", FastTranslate.Translate("Speed B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Difference", FastTranslate.Translate("Speed Difference", CLanguageID));
								MakeRobotList(false);
								break;
							// dcs_ELC1_data and dcs_ELC2_data fall into one block and produce the
							// same title, channels and columns. Stop distance shares the Einheit_S
							// unit with the actual position.
							case ScopeControl.ScopeType.dcs_ELC1_data:
							case ScopeControl.ScopeType.dcs_ELC2_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("ELC1 Data", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Act. Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Stop Distance", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Act. Position", FastTranslate.Translate("Act. Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Stop Distance", FastTranslate.Translate("Stop Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;
							// Four channels; Integral Value and State carry no unit.
							case ScopeControl.ScopeType.dcs_MSC1_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("MSC1 Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Integral Value", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Limit", FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Integral Value", FastTranslate.Translate("Integral Value", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								break;
							// MSC2, MSC3 and MSC4 repeat the MSC1 layout word for word apart from
							// the title. A change to the shared layout has to be repeated in each
							// of the four blocks.
							case ScopeControl.ScopeType.dcs_MSC2_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("MSC2 Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Integral Value", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Limit", FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Integral Value", FastTranslate.Translate("Integral Value", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								break;
							// Same four channels and columns as the other MSC blocks, titled MSC3
							// Filter.
							case ScopeControl.ScopeType.dcs_MSC3_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("MSC3 Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Integral Value", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Limit", FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Integral Value", FastTranslate.Translate("Integral Value", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								break;
							// Same four channels and columns as the other MSC blocks, titled MSC4
							// Filter.
							case ScopeControl.ScopeType.dcs_MSC4_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("MSC4 Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Integral Value", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Limit", FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Integral Value", FastTranslate.Translate("Integral Value", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								break;
							// All four SLA blocks share one layout and the title "SLA 1". Four
							// channels are named here, and the cursor table gets four columns.
							case ScopeControl.ScopeType.dcs_SLA1_data:
							case ScopeControl.ScopeType.dcs_SLA2_data:
							case ScopeControl.ScopeType.dcs_SLA3_data:
							case ScopeControl.ScopeType.dcs_SLA4_data:
								ShowAxisCase();
								if (Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId) && Einheit == 0)
									Einheit = 1;
								this.MitovScope.Title.Text = FastTranslate.Translate("SLA 1", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Actual Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								// The SLA channel names use indexes 0, 1, 2 and 3, so N must be at
								// least 4 for this view.
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Forecast Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Speed Difference Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								// All four cursor headers use the Einheit_V unit, matching the
								// channel names above.
								CursordataGridView.Columns.Add("Actual Speed", FastTranslate.Translate("Actual Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Forecast Speed", FastTranslate.Translate("Forecast Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Difference", FastTranslate.Translate("Speed Difference", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Difference Limit", FastTranslate.Translate("Speed Difference Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;

							// Three channels, position, speed and acceleration, each with its own
							// unit table; N must be at least 3.
							case ScopeControl.ScopeType.eEncoderDSMD:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Encoder Data", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;




							// This is the fallback schema chosen for a Modular200 device when the
							// requested schema is not in the combo box. It names a single channel,
							// so N of 1 is enough.
							case ScopeControl.ScopeType.eSpeedEncoderSCP:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Speed Encoder", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								MakeRobotList(false);
								break;
							// Unlike the neighbouring SCP cases, the two pass-1 cases do not call
							// MakeRobotList. Both channels here use the Einheit_S unit.
							case ScopeType.eEncoderPositionPass1SCP:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Position Pass 1", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position A", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position B", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Position A", FastTranslate.Translate("Position A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position B", FastTranslate.Translate("Position B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								break;
							// Mirrors the position pass-1 case, with Speed A and Speed B in
							// Einheit_V units; two channels in all.
							case ScopeType.eEncoderSpeedPass1SCP:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Speed Pass 1", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed A", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed B", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Speed A", FastTranslate.Translate("Speed A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed B", FastTranslate.Translate("Speed B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								break;

							// The SDI, SLI, SEL, SSX, SAR, SLP, SLS, SCA and SOS cases skip
							// ShowAxisCase and call ShowAccessIDCase instead. eSDI_SCP names five
							// channels, 0 to 4, so N must be at least 5. Threshold, Enable and
							// State carry no unit.
							case ScopeControl.ScopeType.eSDI_SCP:
								this.MitovScope.Title.Text = FastTranslate.Translate("SDI", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID));
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								ShowAccessIDCase();
								break;
							// Four channels, so N must be at least 4. Threshold carries the same
							// Einheit_S unit as Position, in both the channel name and the column
							// header.
							case ScopeControl.ScopeType.eSDI_Pos:
								this.MitovScope.Title.Text = FastTranslate.Translate("SDI Position", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								ShowAccessIDCase();
								break;
							// The speed variant of the SDI view: four channels, with Speed and
							// Threshold both in Einheit_V units.
							case ScopeControl.ScopeType.eSDI_Speed:
								this.MitovScope.Title.Text = FastTranslate.Translate("SDI Speed", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								MakeRobotList(false);
								ShowAccessIDCase();
								break;

							// eSLI_SCP and eSLI_DSMD share one block with five channels; Jog Step,
							// Enable and State carry no unit. ShowAccessIDCase is called before
							// MakeRobotList here, the reverse of the SDI cases.
							case ScopeControl.ScopeType.eSLI_SCP:
							case ScopeControl.ScopeType.eSLI_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLI", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Jog Step", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID));
								CursordataGridView.Columns.Add("Jog Step", FastTranslate.Translate("Jog Step", CLanguageID));
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;

							// SEL names six channels, 0 to 5, as eSOMc does; only eELC3 names
							// more, so N must be at least 6. The channel names carry units, but
							// the cursor headers after Position are plain labels.
							case ScopeControl.ScopeType.eSEL_SCP:
							case ScopeControl.ScopeType.eSEL_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SEL", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position Brake", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Stop Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[5].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position Brake", FastTranslate.Translate("Position Brake", CLanguageID));
								CursordataGridView.Columns.Add("Stop Distance", FastTranslate.Translate("Stop Distance", CLanguageID));
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID));
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// Five channels. Every cursor header here is a plain translated label
							// without a unit, although the channel names carry one.
							case ScopeControl.ScopeType.eSSX_SCP:
							case ScopeControl.ScopeType.eSSX_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SSX", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Limit", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Status", CLanguageID);
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Speed Limit", FastTranslate.Translate("Speed Limit", CLanguageID));
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID));
								CursordataGridView.Columns.Add("Status", FastTranslate.Translate("Status", CLanguageID));
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;

							// SAR has only a DSMD variant in this switch. Five channels: speed
							// with high and low limits, all in Einheit_V, then Status and Result.
							case ScopeControl.ScopeType.eSAR_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SAR", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Limit High", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Limit Low", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Status", CLanguageID);
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Speed Limit High", FastTranslate.Translate("Speed Limit High", CLanguageID));
								CursordataGridView.Columns.Add("Speed Limit Low", FastTranslate.Translate("Speed Limit Low", CLanguageID));
								CursordataGridView.Columns.Add("Status", FastTranslate.Translate("Status", CLanguageID));
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;

							// Four channels. Position and Position Config use Einheit_S, Speed
							// uses Einheit_V, and Result has no unit; only the Position cursor
							// header shows a unit.
							case ScopeControl.ScopeType.eSLP_SCP:
							case ScopeControl.ScopeType.eSLP_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLP", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position Config", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position Config", FastTranslate.Translate("Position Config", CLanguageID));
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// Four channels. The overspeed distance is in Einheit_S units and is
							// the one cursor column here whose header includes a unit.
							case ScopeControl.ScopeType.eSLS_SCP:
							case ScopeControl.ScopeType.eSLS_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLS", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Overspeed Distance Monitoring", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Speed Threshold", FastTranslate.Translate("Speed Threshold", CLanguageID));
								CursordataGridView.Columns.Add("Overspeed Distance Monitoring", FastTranslate.Translate("Overspeed Distance Monitoring", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// Same shape as SLS, with Fault Distance in place of the overspeed
							// distance; four channels, so N must be at least 4.
							case ScopeControl.ScopeType.eSCA_SCP:
							case ScopeControl.ScopeType.eSCA_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SCA", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Fault Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Speed Threshold", FastTranslate.Translate("Speed Threshold", CLanguageID));
								CursordataGridView.Columns.Add("Fault Distance", FastTranslate.Translate("Fault Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// The two position thresholds are separate channels, 1 and 2, both in
							// Einheit_S; four channels in all.
							case ScopeControl.ScopeType.eSCA_Position:
							case ScopeControl.ScopeType.eSCA_Position_DSMD:
								this.MitovScope.Title.Text = FastTranslate.Translate("SCA Position", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position Threshold 1", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Position Threshold 2", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position Threshold 1", FastTranslate.Translate("Position Threshold 1", CLanguageID));
								CursordataGridView.Columns.Add("Position Threshold 2", FastTranslate.Translate("Position Threshold 2", CLanguageID));
								CursordataGridView.Columns.Add("Result", FastTranslate.Translate("Result", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// Five channels with the same labels, in the same order, as eSDI_SCP.
							// Here ShowAccessIDCase runs before MakeRobotList, and the Speed
							// cursor header has no unit.
							case ScopeControl.ScopeType.eSOS_SCP:
								this.MitovScope.Title.Text = FastTranslate.Translate("SOS", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID));
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID));
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// Mirrors eSDI_Pos: four channels, with Position and Threshold in
							// Einheit_S units.
							case ScopeControl.ScopeType.eSOS_Pos:
								this.MitovScope.Title.Text = FastTranslate.Translate("SOS Position", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// Mirrors eSDI_Speed: four channels, with Speed and Threshold in
							// Einheit_V units.
							case ScopeControl.ScopeType.eSOS_Speed:
								this.MitovScope.Title.Text = FastTranslate.Translate("SOS Speed", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Enable", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Enable", FastTranslate.Translate("Enable", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								MakeRobotList(false);
								break;
							// The robot cases switch to the robot layout with ShowRobotCase and
							// MakeRobotList(true). This one also calls ShowAccessIDCaseSCP with 11
							// and 192. The Device label and combo box are hidden after the helper
							// calls, so this is their final state in the setter. Three channels,
							// so N must be at least 3.
							case ScopeControl.ScopeType.eRobotAxis:
								this.MitovScope.Title.Text = FastTranslate.Translate("Robot Axis", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowRobotCase();
								MakeRobotList(true);
								ShowAccessIDCaseSCP(11, 192);
								Devicelabel.Visible = DevicecomboBox.Visible = false;
								break;
							// Five channels: X, Y and Z in Einheit_S units, path speed in
							// Einheit_V, then the guard state. No access-ID helper is called;
							// instead the ID label and combo box are hidden.
							case ScopeControl.ScopeType.eTcpPosition:
								this.MitovScope.Title.Text = FastTranslate.Translate("TCP Position", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("X", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Y", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Z", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Path Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("Guard State", CLanguageID);

								CursordataGridView.Columns.Add("X", FastTranslate.Translate("X", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Y", FastTranslate.Translate("Y", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Z", FastTranslate.Translate("Z", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Path Speed", FastTranslate.Translate("Path Speed", CLanguageID));
								CursordataGridView.Columns.Add("Guard State", FastTranslate.Translate("Guard State", CLanguageID));
								ShowRobotCase();
								MakeRobotList(true);
								IDlabel.Visible = IDcomboBox.Visible = false;
								break;
							// Four channels: A, B and C take their unit from Einheit_S, then
							// Guard-State has none. As with TCP position, the ID controls are
							// hidden.
							case ScopeControl.ScopeType.eTcpOrientation:
								this.MitovScope.Title.Text = FastTranslate.Translate("TCP Orientation", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("A", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("B", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("C", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Guard-State", CLanguageID);

								CursordataGridView.Columns.Add("A", FastTranslate.Translate("A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("B", FastTranslate.Translate("B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("C", FastTranslate.Translate("C", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Guard-State", FastTranslate.Translate("Guard-State", CLanguageID));
								ShowRobotCase();
								MakeRobotList(true);
								IDlabel.Visible = IDcomboBox.Visible = false;
								break;
							// Four channels. This case calls ShowAccessIDCaseSCP with 68 and 352
							// but not ShowRobotCase, then builds the robot list and hides the
							// Device controls.
							case ScopeControl.ScopeType.eGuard:
								this.MitovScope.Title.Text = FastTranslate.Translate("Guard", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("X", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Y", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Z", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Path Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("X", FastTranslate.Translate("X", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Y", FastTranslate.Translate("Y", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Z", FastTranslate.Translate("Z", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Path Speed", FastTranslate.Translate("Path Speed", CLanguageID));
								ShowAccessIDCaseSCP(68, 352);
								MakeRobotList(true);
								Devicelabel.Visible = DevicecomboBox.Visible = false;
								break;
							// Three channels without units. The first channel is named Release,
							// but its cursor column key and header are State, so lookups by column
							// name must use State.
							case ScopeControl.ScopeType.eSLSc:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLSc", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Release", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("DiagCode", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("ViolatedGuardID", CLanguageID);

								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								CursordataGridView.Columns.Add("DiagCode", FastTranslate.Translate("DiagCode", CLanguageID));
								CursordataGridView.Columns.Add("ViolatedGuardID", FastTranslate.Translate("ViolatedGuardID", CLanguageID));
								ShowRobotCase();
								ShowAccessIDCaseSCP(8, 16);
								MakeRobotList(true);
								Devicelabel.Visible = DevicecomboBox.Visible = false;
								break;
							// Adds a fourth channel, ViolatedBasicZoneID, to the three from eSLSc.
							// ShowAccessIDCaseSCP(8, 64) runs before ShowRobotCase here, whereas
							// eSLSc calls ShowRobotCase first.
							case ScopeControl.ScopeType.eSZMc:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLSc", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Release", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("DiagCode", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("ViolatedGuardID", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("ViolatedBasicZoneID", CLanguageID);

								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								CursordataGridView.Columns.Add("DiagCode", FastTranslate.Translate("DiagCode", CLanguageID));
								CursordataGridView.Columns.Add("ViolatedGuardID", FastTranslate.Translate("ViolatedGuardID", CLanguageID));
								CursordataGridView.Columns.Add("ViolatedBasicZoneID", FastTranslate.Translate("ViolatedBasicZoneID", CLanguageID));
								ShowAccessIDCaseSCP(8, 64);
								ShowRobotCase();
								MakeRobotList(true);
								Devicelabel.Visible = DevicecomboBox.Visible = false;
								break;
							// Six channels, 0 to 5: four angle values in Einheit_S units, then
							// Release and DiagCode. The cursor headers keep the unit on the same
							// line, with no line break before the bracket.
							case ScopeControl.ScopeType.eSOMc:
								this.MitovScope.Title.Text = FastTranslate.Translate("SOMc", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Tolerance Angle X", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Tolerance Angle Z", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Current diff. Angle Z", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Current diff. Angle X", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("Release", CLanguageID);
								this.MitovScope.Channels[5].Name = FastTranslate.Translate("DiagCode", CLanguageID);

								CursordataGridView.Columns.Add("Tolerance Angle X", FastTranslate.Translate("Tolerance Angle X", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Tolerance Angle Z", FastTranslate.Translate("Tolerance Angle Z", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Current diff. Angle Z", FastTranslate.Translate("Current diff. Angle Z", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Current diff. Angle X", FastTranslate.Translate("Current diff. Angle X", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Release", FastTranslate.Translate("Release", CLanguageID));
								CursordataGridView.Columns.Add("DiagCode", FastTranslate.Translate("DiagCode", CLanguageID));
								ShowAccessIDCaseSCP(6, 112);
								ShowRobotCase();
								MakeRobotList(true);
								Devicelabel.Visible = DevicecomboBox.Visible = false;
								break;
							// Three channels, Release, Current ToolID and DiagCode, none with a
							// unit. As in eSLSc, the first cursor column is keyed State.
							case ScopeControl.ScopeType.eSCUc:
								this.MitovScope.Title.Text = FastTranslate.Translate("SCUc", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Release", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Current ToolID", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("DiagCode", CLanguageID);

								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								CursordataGridView.Columns.Add("Current ToolID", FastTranslate.Translate("Current ToolID", CLanguageID));
								CursordataGridView.Columns.Add("DiagCode", FastTranslate.Translate("DiagCode", CLanguageID));
								ShowAccessIDCaseSCP(6, 160);
								ShowRobotCase();
								MakeRobotList(true);
								Devicelabel.Visible = DevicecomboBox.Visible = false;
								break;
							// Only the word Position is translated; the A and B suffixes are
							// appended outside FastTranslate, so they stay the same in every
							// language. The column keys are still Position A and Position B. Four
							// channels, so N must be at least 4.
							case ScopeControl.ScopeType.eEncoder:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Encoder Data", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position", CLanguageID) + " A (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Position", CLanguageID) + " B (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position A", FastTranslate.Translate("Position", CLanguageID) + " A\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position B", FastTranslate.Translate("Position", CLanguageID) + " B\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								break;
							// The fallback schema for any device type other than Modular200. Three
							// channels; as in eEncoder, only Speed is translated and the A and B
							// letters are fixed text.
							case ScopeControl.ScopeType.eSpeedEncoder:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Speed Encoder", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " A (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " B (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Difference", CLanguageID);

								CursordataGridView.Columns.Add("Speed A", FastTranslate.Translate("Speed", CLanguageID) + " A \n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed B", FastTranslate.Translate("Speed", CLanguageID) + " B \n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Difference", FastTranslate.Translate("Difference", CLanguageID));
								break;
							// Same four channels and columns as the dcs SLA blocks but titled SLA.
							// It calls ShowAccessIDCase rather than ShowAxisCase.
							case ScopeControl.ScopeType.eSLA:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLA", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Actual Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Forecast Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Speed Difference Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Actual Speed", FastTranslate.Translate("Actual Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Forecast Speed", FastTranslate.Translate("Forecast Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Difference", FastTranslate.Translate("Speed Difference", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Difference Limit", FastTranslate.Translate("Speed Difference Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								ShowAccessIDCase();
								break;
							// The title is built from the last character of the enum name before
							// translation. For example, eESS3 gives "3" and the text Dat SSX 3
							// Block. This relies on all four enum names ending in one digit. Four
							// channels: acceleration in Einheit_A and three speeds in Einheit_V.
							case ScopeControl.ScopeType.eESS1:
							case ScopeControl.ScopeType.eESS2:
							case ScopeControl.ScopeType.eESS3:
							case ScopeControl.ScopeType.eESS4:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("Dat SSX " + CurrentSchemaValue.ToString()[CurrentSchemaValue.ToString().Length - 1] + " Block", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Lower Limit Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Upper Limit Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Act. Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Lower Limit Speed", FastTranslate.Translate("Lower Limit Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Upper Limit Speed", FastTranslate.Translate("Upper Limit Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Act. Speed", FastTranslate.Translate("Act. Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								break;
							// Same four channels and columns as the dcs ELC blocks, with the title
							// SEL (Time Based). The stop distance uses the Einheit_S unit.
							case ScopeControl.ScopeType.eELC2:
								ShowAxisCase();
								this.MitovScope.Title.Text = FastTranslate.Translate("SEL (Time Based)", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Act. Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Stop Distance", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								CursordataGridView.Columns.Add("Act. Position", FastTranslate.Translate("Act. Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Stop Distance", FastTranslate.Translate("Stop Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								break;
							// The only case that turns the ELC3 controls back on and moves the
							// cursor grid to y = 119. It names eight channels, 0 to 7, so N must
							// be at least 8, the largest requirement in this switch.
							case ScopeControl.ScopeType.eELC3:
								ShowAxisCase();

								// ELC3 parameter
								Ref_Max_Label.Visible = true;
								Ref_Max.Visible = true;
								Ref_Min.Visible = true;
								Ref_Min_Label.Visible = true;
								Parameter1.Visible = true;
								Parameter1_label.Visible = true;
								// Only the unit part of each parameter label goes through
								// FastTranslate. The prefixes Max. Speed and Max. Acc. are used as
								// written, followed by a space and the unit from Einheit_V or
								// Einheit_A.
								string Para = "Max. Speed";
								Para += " " + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID);
								Parameter1_label.Text = Para;
								Parameter2.Visible = true;
								Para = "Max. Acc.";
								Para += " " + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID);
								Parameter2_label.Text = Para;
								Parameter2_label.Visible = true;
								// Parameter3 and its label follow the state of SShapeCheck at the
								// moment the schema is set. This setter does not change them again
								// if the box is toggled later.
								if (SShapeCheck.Checked)
								{
									Parameter3.Visible = true;
									Parameter3_label.Visible = true;
								}
								else
								{
									Parameter3.Visible = false;
									Parameter3_label.Visible = false;
								}
								SShapeCheck.Visible = true;
								CurveType_label.Visible = true;
								CursordataGridView.Location = new System.Drawing.Point(0, 119);

								// Channels 3 and 4 hold the maximum and minimum stop distance in
								// Einheit_S. Channel 5 is the expected S-curve in Einheit_V, and 6
								// and 7 are the reference maximum and minimum in Einheit_S.
								this.MitovScope.Title.Text = FastTranslate.Translate("SEL (Time Based)", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Act. Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Maximum (Stop Dist.)", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("Minimum (Stop Dist.)", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[5].Name = FastTranslate.Translate("Expected S-curve", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[6].Name = FastTranslate.Translate("Reference Max.", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[7].Name = FastTranslate.Translate("Reference Min.", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Act. Position", FastTranslate.Translate("Act. Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Acceleration", FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Maximum (Stop Dist.)", FastTranslate.Translate("Maximum (Stop Dist.)", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Minimum (Stop Dist.)", FastTranslate.Translate("Minimum (Stop Dist.)", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Expected S-curve", FastTranslate.Translate("Expected S-curve", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Reference Max.", FastTranslate.Translate("Reference Max.", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Reference Min.", FastTranslate.Translate("Reference Min.", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								break;
							// Four channels, with Integral and State unitless; only
							// ShowAccessIDCase is called here. The title text is SLS Filter.
							case ScopeControl.ScopeType.eMsc1Filter:
								this.MitovScope.Title.Text = FastTranslate.Translate("SLS Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Integral", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Limit", FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Integral", FastTranslate.Translate("Integral", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								break;
							// Same channels and columns as eMsc1Filter; only the title, SCA
							// Filter, differs.
							case ScopeControl.ScopeType.ePsc1Filter:
								this.MitovScope.Title.Text = FastTranslate.Translate("SCA Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Integral", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Limit", FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Integral", FastTranslate.Translate("Integral", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								break;
							// Four unitless channels, one per sensor, alternating between System A
							// and System B. ShowAxisCase is called after the columns, at the end
							// of the block.
							case ScopeControl.ScopeType.eSensorPass:
								this.MitovScope.Title.Text = FastTranslate.Translate("Sensor Pass", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("System A - Sensor1 Pass1", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("System B - Sensor2 Pass1", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("System A - Sensor3 Pass1", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("System B - Sensor4 Pass1", CLanguageID);

								CursordataGridView.Columns.Add("System A - Sensor1 Pass1", FastTranslate.Translate("System A - Sensor1 Pass1", CLanguageID));
								CursordataGridView.Columns.Add("System B - Sensor2 Pass1", FastTranslate.Translate("System B - Sensor2 Pass1", CLanguageID));
								CursordataGridView.Columns.Add("System A - Sensor3 Pass1", FastTranslate.Translate("System A - Sensor3 Pass1", CLanguageID));
								CursordataGridView.Columns.Add("System B - Sensor4 Pass1", FastTranslate.Translate("System B - Sensor4 Pass1", CLanguageID));
								ShowAxisCase();
								break;
							// Four unitless channels: two analog inputs for each of System A and
							// System B.
							case ScopeControl.ScopeType.eAnalogFilter:
								this.MitovScope.Title.Text = FastTranslate.Translate("Analog Filter", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("System A - Ain1 Filter", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("System B - Ain1 Filter", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("System A - Ain2 Filter", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("System B - Ain2 Filter", CLanguageID);

								CursordataGridView.Columns.Add("System A - Ain1 Filter", FastTranslate.Translate("System A - Ain1 Filter", CLanguageID));
								CursordataGridView.Columns.Add("System B - Ain1 Filter", FastTranslate.Translate("System B - Ain1 Filter", CLanguageID));
								CursordataGridView.Columns.Add("System A - Ain2 Filter", FastTranslate.Translate("System A - Ain2 Filter", CLanguageID));
								CursordataGridView.Columns.Add("System B - Ain2 Filter", FastTranslate.Translate("System B - Ain2 Filter", CLanguageID));
								ShowAxisCase();
								break;
							// Only two channels, one per system, so N of 2 is enough.
							case ScopeControl.ScopeType.eAnalogAdder:
								this.MitovScope.Title.Text = FastTranslate.Translate("Analog Adder", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("System A", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("System B", CLanguageID);

								CursordataGridView.Columns.Add("System A", FastTranslate.Translate("System A", CLanguageID));
								CursordataGridView.Columns.Add("System B", FastTranslate.Translate("System B", CLanguageID));
								ShowAxisCase();
								break;
							// Two raw positions with no unit, so Einheit does not affect the
							// labels of this view.
							case ScopeControl.ScopeType.eEncoderPosition:
								this.MitovScope.Title.Text = FastTranslate.Translate("Encoder Position", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Raw Position A", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Raw Position B", CLanguageID);
								CursordataGridView.Columns.Add("Raw Position A", FastTranslate.Translate("Raw Position A", CLanguageID));
								CursordataGridView.Columns.Add("Raw Position B", FastTranslate.Translate("Raw Position B", CLanguageID));
								ShowAxisCase();
								break;
							// The analog inputs use the fixed unit mV, translated like the labels,
							// so Einheit does not affect this view. The difference and the
							// filtered output have no unit.
							case ScopeControl.ScopeType.eAnalog:
								this.MitovScope.Title.Text = FastTranslate.Translate("Analog", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Analog input A", CLanguageID) + " (" + FastTranslate.Translate("mV", CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Analog input B", CLanguageID) + " (" + FastTranslate.Translate("mV", CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Difference A/B", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Output filtered", CLanguageID);

								CursordataGridView.Columns.Add("Analog input A", FastTranslate.Translate("Analog input A", CLanguageID) + "\n(" + FastTranslate.Translate("mV", CLanguageID) + ")");
								CursordataGridView.Columns.Add("Analog input B", FastTranslate.Translate("Analog input B", CLanguageID) + "\n(" + FastTranslate.Translate("mV", CLanguageID) + ")");
								CursordataGridView.Columns.Add("Difference A/B", FastTranslate.Translate("Difference A/B", CLanguageID));
								CursordataGridView.Columns.Add("Output filtered", FastTranslate.Translate("Output filtered", CLanguageID));
								ShowAxisCase();
								break;
							// Four channels: positions A and B in Einheit_S, then speeds A and B
							// in Einheit_V.
							case ScopeControl.ScopeType.eEncoderPass1_EncoderBox:
								this.MitovScope.Title.Text = FastTranslate.Translate("EncoderPass1", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position A", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Position B", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed A", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Speed B", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Position A", FastTranslate.Translate("Position A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Position B", FastTranslate.Translate("Position B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed A", FastTranslate.Translate("Speed A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed B", FastTranslate.Translate("Speed B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								ShowAxisCase();
								break;
							// Two channels, position and speed, so N of 2 is enough.
							case ScopeControl.ScopeType.eEncoderPass2_EncoderBox: // pass2
								this.MitovScope.Title.Text = FastTranslate.Translate("EncoderPass2", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Position", FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								ShowAxisCase();
								break;
							// Four channels, all in Einheit_V. Like eSLA, it calls
							// ShowAccessIDCase.
							case ScopeControl.ScopeType.eSLA_EncoderBox: // Pass3
								this.MitovScope.Title.Text = FastTranslate.Translate("EncoderPass2", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Forecast", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Forecast", FastTranslate.Translate("Speed Forecast", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Difference", FastTranslate.Translate("Speed Difference", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")");
								ShowAccessIDCase();
								break;
							// EVC values are labelled with the fixed unit (i) instead of an
							// Einheit unit. The cursor column keys Speed, Speed Forecast, Speed
							// Difference and Threshold differ from the shown headers, so code that
							// reads these cells by name must use the keys.
							case ScopeControl.ScopeType.eEVCPosition:
								this.MitovScope.Title.Text = FastTranslate.Translate("EVC Position", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Command", CLanguageID) + "(i)";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Actual Position", CLanguageID) + "(i)";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Minimum", CLanguageID) + "(i)";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Maximum", CLanguageID) + "(i)";

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Command", CLanguageID) + "\n(i)");
								CursordataGridView.Columns.Add("Speed Forecast", FastTranslate.Translate("Actual Position", CLanguageID) + "\n(i)");
								CursordataGridView.Columns.Add("Speed Difference", FastTranslate.Translate("Minimum", CLanguageID) + "\n(i)");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Maximum", CLanguageID) + "\n(i)");
								ShowAxisCase();
								break;
							// Same channel layout and column keys as eEVCPosition; only the title
							// and the second label differ.
							case ScopeControl.ScopeType.eEVCSpeed:
								this.MitovScope.Title.Text = FastTranslate.Translate("EVC Speed", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Command", CLanguageID) + "(i)";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Actual", CLanguageID) + "(i)";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Minimum", CLanguageID) + "(i)";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Maximum", CLanguageID) + "(i)";

								CursordataGridView.Columns.Add("Speed", FastTranslate.Translate("Command", CLanguageID) + "\n(i)");
								CursordataGridView.Columns.Add("Speed Forecast", FastTranslate.Translate("Actual Speed", CLanguageID) + "\n(i)");
								CursordataGridView.Columns.Add("Speed Difference", FastTranslate.Translate("Minimum", CLanguageID) + "\n(i)");
								CursordataGridView.Columns.Add("Threshold", FastTranslate.Translate("Maximum", CLanguageID) + "\n(i)");
								ShowAxisCase();

								break;
							// eSCU_MPM1 and eSCU_MPM2 share one block. The cursor column for
							// Tolerance is keyed Speed Tolerance. The three position-type values
							// use Einheit_S, and State has no unit.
							case ScopeControl.ScopeType.eSCU_MPM1: // Pass 1
							case ScopeControl.ScopeType.eSCU_MPM2: // Pass2
								this.MitovScope.Title.Text = FastTranslate.Translate("MPM", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Master Postion", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Slave Postion calc", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Tolerance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Master Postion", FastTranslate.Translate("Master Postion", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Slave Postion calc", FastTranslate.Translate("Slave Postion calc", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("Speed Tolerance", FastTranslate.Translate("Tolerance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAxisCase();
								break;
							// Four channels and four cursor columns. This block calls
							// ShowAccessIDCase and not ShowAxisCase.
							case ScopeControl.ScopeType.eSWM: // Soft Way Monitoring
								this.MitovScope.Title.Text = FastTranslate.Translate("SWM", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Command", CLanguageID);
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Actual", CLanguageID);
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Minimum", CLanguageID);
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Result", CLanguageID);

								CursordataGridView.Columns.Add("Position X", FastTranslate.Translate("Position X", CLanguageID));
								CursordataGridView.Columns.Add("Position Y", FastTranslate.Translate("Position Y", CLanguageID));
								CursordataGridView.Columns.Add("Position Z", FastTranslate.Translate("Position Z", CLanguageID));
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								break;
							// Torque values carry the fixed unit Nm outside FastTranslate, while
							// the position difference takes its unit from Einheit_S. Five
							// channels, 0 to 4, so N must be at least 5.
							case ScopeControl.ScopeType.eSBT:
								this.MitovScope.Title.Text = FastTranslate.Translate("SBT", CLanguageID);
								this.MitovScope.Channels[0].Name = FastTranslate.Translate("Current Torque", CLanguageID) + " (Nm)";
								this.MitovScope.Channels[1].Name = FastTranslate.Translate("Torque Limit Minimum", CLanguageID) + " (Nm)";
								this.MitovScope.Channels[2].Name = FastTranslate.Translate("Torque Threshold", CLanguageID) + " (Nm)";
								this.MitovScope.Channels[3].Name = FastTranslate.Translate("Position Difference", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
								this.MitovScope.Channels[4].Name = FastTranslate.Translate("State", CLanguageID);

								CursordataGridView.Columns.Add("Current Torque", FastTranslate.Translate("Current Torque", CLanguageID) + " (Nm)");
								CursordataGridView.Columns.Add("Torque Limit Minimum", FastTranslate.Translate("Torque Limit Minimum", CLanguageID) + " (Nm)");
								CursordataGridView.Columns.Add("Torque Threshold", FastTranslate.Translate("Torque Threshold", CLanguageID) + " (Nm)");
								CursordataGridView.Columns.Add("Position Difference", FastTranslate.Translate("Position Difference", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")");
								CursordataGridView.Columns.Add("State", FastTranslate.Translate("State", CLanguageID));
								ShowAccessIDCase();
								break;
						}; // switch (CurrentSchema)

						// Appended after any case, including a schema that matches no case, so
						// Time is the last cursor column on every pass that reaches here. Its
						// header text is not translated.
						CursordataGridView.Columns.Add("Time", "Time\n(ms)");
					} // lock (CursordataGridView)
				} // lock (LiveValues)

				// Runs after both locks are released and formats every cursor column, including
				// Name and Time. Headers are centred and each column sizes itself to fit all its
				// cells. On the N == 0 path this loop is not reached.
				foreach (DataGridViewColumn Col in CursordataGridView.Columns)
				{
					Col.HeaderCell.Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
					Col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
				}

				// Restarts the clock stopped at the top of the setter. This line is reached only
				// when N is not zero.
				DeviceClockGen.Start();
			}
		}
	}

}
