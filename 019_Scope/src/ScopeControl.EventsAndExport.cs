/*
 * Handles the scope control's user events and writes the older XML package format. Each cursor
 * lives in three places: MitovScope.Cursors, Outputsscope.Cursors at the same index, and a
 * CursordataGridView row whose first cell holds the cursor's name. The grid handlers find cursors
 * by matching that name. A cursor's Tag sets its mode: -1 keeps it at a fixed scale position, and
 * any other value is a pixel column that the zoom handlers re-apply so it holds its place on
 * screen. Scroll bars set the main scope's Y range, and the outputs grid toggles trigger bits and
 * line widths.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Scope
{
	public partial class ScopeControl : UserControl, System.IDisposable
	{
		/// <summary>
		/// Records which full-scope cursor is being pressed; events raised by anything other than a
		/// ScopeCursor leave the selection unchanged.
		/// </summary>
		private void FullScope_Cursor_MouseDown(object sender, MouseEventArgs e)
		{
			if(sender.GetType()!=typeof(Mitov.PlotLab.ScopeCursor))
			{
				return;
			}
			OnFullScope_CurrentSelectedCursor=(Mitov.PlotLab.ScopeCursor)sender;
		}

		private void FullScope_Cursor_MouseUp(object sender, MouseEventArgs e)
		{
			OnFullScope_CurrentSelectedCursor = null;
		}

		/// <summary>
		/// Row 0 is excluded by the strict &gt; 0 test. Only cursors fixed in time (Tag -1) are
		/// brought into view; a view-fixed cursor is already on screen.
		/// </summary>
		private void CursordataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex > 0 && CursordataGridView.Columns.Count>0)
			{
				foreach(Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
				{
					if(b.Name.Equals(CursordataGridView.Rows[e.RowIndex].Cells[0].Value.ToString()))
					{
						if (b.Tag==-1)
						{
							MoveToScalePoint(b.Position.X);
						}
					}
				}				
			}		
		}

		/// <summary>
		/// Shows only the menu entries that make sense for the selected row. The rows named "Live",
		/// "Min" and "Max" cannot be pinned or removed. A time-fixed cursor hides "stay in time",
		/// and it also hides "stay in view" when its pixel column lies outside 0..XAxis.Width,
		/// because there is no on-screen column to pin it to. A view-fixed cursor hides "stay in
		/// view".
		/// </summary>
		private void CursorscontextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			if (CursordataGridView.SelectedCells.Count == 0)
			{
				e.Cancel = true;
				return;
			}
			int rowindex= CursordataGridView.SelectedCells[0].RowIndex;

			if(CursordataGridView.Rows[rowindex].Cells[0].Value.ToString()=="Live" || CursordataGridView.Rows[rowindex].Cells[0].Value.ToString() == "Min" || CursordataGridView.Rows[rowindex].Cells[0].Value.ToString() == "Max")
			{
				stayInViewToolStripMenuItem.Visible = false;
				stayInTimeToolStripMenuItem.Visible = false;
				removeToolStripMenuItem.Visible = false;
			}
			else
			{
				stayInViewToolStripMenuItem.Visible = true;
				stayInTimeToolStripMenuItem.Visible = true;
				removeToolStripMenuItem.Visible = true;
			}

			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Name.Equals(CursordataGridView.Rows[rowindex].Cells[0].Value.ToString()))
				{
					if (b.Tag == -1)
					{
						stayInTimeToolStripMenuItem.Visible = false;
						if(MitovScope.XAxis.ScaleToPixel(b.Position.X)<0 || MitovScope.XAxis.ScaleToPixel(b.Position.X)>MitovScope.XAxis.Width)
						{
							stayInViewToolStripMenuItem.Visible = false;
						}
					}
					else
					{
						stayInViewToolStripMenuItem.Visible = false;
					}
				}
			}			
		}

		private void CursordataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
		}

		/// <summary>
		/// For each cursor, removes the last grid row whose name matches it, then empties both
		/// cursor collections together. Rows whose names match no cursor, such as Live/Min/Max
		/// unless a cursor shares those names, are kept.
		/// </summary>
		private void RemoveAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				int index = -1;
				foreach (DataGridViewRow row in CursordataGridView.Rows)
				{
					if (b.Name.Equals(row.Cells[0].Value.ToString()))
					{
						index = row.Index;
					}
				}
				if (index != -1)
				{
					CursordataGridView.Rows.RemoveAt(index);
				}
			}
			MitovScope.Cursors.Clear();
			Outputsscope.Cursors.Clear();
		}

		/// <summary>
		/// Takes the index from the main-scope cursor and removes the same index from Outputsscope.
		/// This relies on both collections staying in step, as MitovScope_DoubleClick keeps them.
		/// The grid row is removed even when no cursor matched.
		/// </summary>
		private void RemoveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CursordataGridView.SelectedCells.Count==0)
			{
				return;
			}
			int rowindex = CursordataGridView.SelectedCells[0].RowIndex;
			int index = -1;
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Name.Equals(CursordataGridView.Rows[rowindex].Cells[0].Value.ToString()))
				{
					index = b.Index;
				}
			}
			if (index != -1)
			{
				MitovScope.Cursors.RemoveAt(index);
				Outputsscope.Cursors.RemoveAt(index);
			}
			CursordataGridView.Rows.RemoveAt(CursordataGridView.Rows[rowindex].Index);
		}

		/// <summary>
		/// Moves the view to every cursor whose name matches the selected row, whatever its fixed
		/// mode.
		/// </summary>
		private void GotoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CursordataGridView.SelectedCells.Count == 0)
			{
				return;
			}
			int rowindex = CursordataGridView.SelectedCells[0].RowIndex;
			
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Name.Equals(CursordataGridView.Rows[rowindex].Cells[0].Value.ToString()))
				{
					MoveToScalePoint(b.Position.X);
				}
			}			
		}
		/// <summary>
		/// The value comes from CurrentCell, not SelectedCells[0]; text that does not parse as a
		/// double leaves the axis unchanged.
		/// </summary>
		private void goToValueToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CursordataGridView.SelectedCells.Count == 0)
			{
				return;
			}

			double GoToValue = 0;

			if (Double.TryParse(CursordataGridView.CurrentCell.Value.ToString(), out GoToValue))
			{
				// Centres the view on the typed value: the pan bar holds the negated centre in
				// MaxRes steps, so the Max/Min lines below put the midpoint at
				// -pan*(MaxYAxis/MaxRes), which equals GoToValue while the pan stays inside the
				// bar's range. Example: MaxYAxis 100, MaxRes 1000, value 20 gives pan -200 and
				// centre 20.
				this.YAxisPanvScrollBar.Value = (int)Math.Max(this.YAxisPanvScrollBar.Minimum, Math.Min(this.YAxisPanvScrollBar.Maximum, -GoToValue / MaxYAxis * MaxRes));
				MitovScope.YAxis.Max.Value = ((this.YAxisZoomvScrollBar.Value / MaxRes) * MaxYAxis * 1.2) - (this.YAxisPanvScrollBar.Value*(MaxYAxis / MaxRes));
				MitovScope.YAxis.Min.Value = (-((this.YAxisZoomvScrollBar.Value / MaxRes) * MaxYAxis * 1.2)) - (this.YAxisPanvScrollBar.Value*(MaxYAxis / MaxRes));
			}
		}

		/// <summary>
		/// Pins the cursor to its current screen column. Storing the pixel in Tag makes
		/// MitovScope_ZoomChanged recompute its scale position on every zoom or pan.
		/// </summary>
		private void FixViewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CursordataGridView.SelectedCells.Count == 0)
			{
				return;
			}
			int rowindex = CursordataGridView.SelectedCells[0].RowIndex;
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Name.Equals(CursordataGridView.Rows[rowindex].Cells[0].Value.ToString()))
				{
					b.Tag=MitovScope.XAxis.ScaleToPixel(b.Position.X);
				}
			}
		}

		/// <summary>
		/// Pins the cursor to its current scale position. Tag -1 makes both zoom handlers skip it,
		/// so it scrolls with the data.
		/// </summary>
		private void FixTimeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CursordataGridView.SelectedCells.Count == 0)
			{
				return;
			}
			int rowindex = CursordataGridView.SelectedCells[0].RowIndex;
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Name.Equals(CursordataGridView.Rows[rowindex].Cells[0].Value.ToString()))
				{
					b.Tag = -1;
				}
			}
		}

		#region MitovScope
		/// <summary>
		/// Mirrors each view-fixed main cursor's X position onto the output-scope cursor at the
		/// same index. It is also called with null args from MitovScope_MouseMove, so it must not
		/// read Args.
		/// </summary>
		private void Outputsscope_ZoomChanged(object Sender, Mitov.PlotLab.ZoomChangedEventArgs Args)
		{
			if (Capturing)
			{
				Outputsscope.RefreshView();
			}
			if(MitovScope==null || MitovScope.Cursors==null)
			{
				return;
			}
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Tag != -1)
				{
					((Mitov.PlotLab.ScopeCursor)Outputsscope.Cursors[b.Index]).Position.X = b.Position.X;
				}
			}
		}

		/// <summary>
		/// Keeps view-fixed cursors at their pixel column by converting Tag back to scale after the
		/// axis changed. Example: Tag 200 with an axis now showing a later range gives a larger
		/// Position.X at the same screen spot. Called with null Args from MitovScope_MouseMove.
		/// </summary>
		private void MitovScope_ZoomChanged(object Sender, Mitov.PlotLab.ZoomChangedEventArgs Args)
		{
			if (Capturing)
			{
				MitovScope.RefreshView();
			}
			if(MitovScope.Cursors==null)
			{
				return;
			}
			foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
			{
				if (b.Tag!=-1)
				{
					b.Position.X = MitovScope.XAxis.PixelToScale(b.Tag);
				}
			}
		}

		/// <summary>
		/// Drags the cursor held since MainScope_Cursor_MouseDown. The mouse X is clamped to the
		/// axis Zooming Min..Max in scale units and then stored as a pixel in Tag, which turns the
		/// dragged cursor into a view-fixed one. The two zoom handlers are then run to move it on
		/// the main scope and mirror it to the output scope.
		/// </summary>
		private void MitovScope_MouseMove(object sender, MouseEventArgs e)
		{
			if (OnMainScope_CurrentSelectedCursor != null)
			{
				double scale = MitovScope.XAxis.PixelToScale(MitovScope.PointToClient(System.Windows.Forms.Cursor.Position).X);
				if(scale<MitovScope.XAxis.Zooming.Min)
				{
					scale = MitovScope.XAxis.Zooming.Min;
				}
				if (scale >MitovScope.XAxis.Zooming.Max)
				{
					scale=MitovScope.XAxis.Zooming.Max;
				}

				OnMainScope_CurrentSelectedCursor.Tag = MitovScope.XAxis.ScaleToPixel(scale);
				MitovScope_ZoomChanged(sender,null);
				Outputsscope_ZoomChanged(sender, null);
			}
		}

		private void MitovScope_MouseUp(object sender, MouseEventArgs e)
		{
		}

		private void MitovScope_MouseDown(object sender, MouseEventArgs e)
		{
			
		}

		private void MainScope_Cursor_MouseDown(object sender, MouseEventArgs e)
		{
			if (sender.GetType() != typeof(Mitov.PlotLab.ScopeCursor))
			{
				return;
			}
			OnMainScope_CurrentSelectedCursor = (Mitov.PlotLab.ScopeCursor)sender;
		}

		/// <summary>
		/// Clears the drag started in MainScope_Cursor_MouseDown, so later mouse moves no longer
		/// move a cursor.
		/// </summary>
		private void MainScope_Cursor_MouseUp(object sender, MouseEventArgs e)
		{
			if (sender.GetType() != typeof(Mitov.PlotLab.ScopeCursor))
			{
				return;
			}
			OnMainScope_CurrentSelectedCursor = null;
		}

		/// <summary>
		/// Inserts a new cursor at the double-clicked column unless insertion is disabled. The
		/// first cursor is view-fixed, with Tag set to the click's pixel X, and draggable. It gets
		/// a non-draggable twin in Outputsscope and a grid row with the same name.
		/// </summary>
		private void MitovScope_DoubleClick(object sender, EventArgs e)
		{
			if (OnDisableCursorInsert)
			{
				return;
			}
			Point currentMousePos = MitovScope.PointToClient(System.Windows.Forms.Cursor.Position);
			// Finds the smallest free number by rescanning until no cursor has the name. Example:
			// with Cursor1 and Cursor3 present, index goes 1→2 and stops at "Cursor2".
			int index = 1;
			bool hasIndex = true;
			while (hasIndex)
			{
				hasIndex = false;
				foreach (Mitov.PlotLab.ScopeCursor b in MitovScope.Cursors)
				{
					if (b.Name.Equals("Cursor" + index.ToString()))
					{
						hasIndex = true;
					}
				}
				if (hasIndex == true)
				{
					++index;
				}
			}
			MitovScope.Cursors.Add(new Mitov.PlotLab.ScopeCursor());
			MitovScope.Cursors[MitovScope.Cursors.Count-1].Tag = currentMousePos.X;
			MitovScope.Cursors[MitovScope.Cursors.Count-1].CanDrag = true;
			MitovScope.Cursors[MitovScope.Cursors.Count - 1].Position.X = MitovScope.XAxis.PixelToScale(currentMousePos.X);
			MitovScope.Cursors[MitovScope.Cursors.Count - 1].MouseEnter += Cursor_MouseEnter;			
			MitovScope.Cursors[MitovScope.Cursors.Count - 1].MouseLeave += Cursor_MouseLeave;
			MitovScope.Cursors[MitovScope.Cursors.Count - 1].MouseDown += MainScope_Cursor_MouseDown;
			MitovScope.Cursors[MitovScope.Cursors.Count - 1].MouseUp += MainScope_Cursor_MouseUp;
			MitovScope.Cursors[MitovScope.Cursors.Count - 1].Name = "Cursor" + index.ToString();

			// The output-scope cursor is indexed with MitovScope.Cursors.Count - 1. This keeps the
			// two collections paired only while they already had equal counts before this insert.
			Outputsscope.Cursors.Add(new Mitov.PlotLab.ScopeCursor());
			Outputsscope.Cursors[MitovScope.Cursors.Count - 1].CanDrag = false;
			Outputsscope.Cursors[MitovScope.Cursors.Count - 1].Position.X = MitovScope.Cursors[MitovScope.Cursors.Count - 1].Position.X;
			Outputsscope.Cursors[MitovScope.Cursors.Count - 1].Name = "Cursor" + index.ToString();
			CursordataGridView.Rows.Add();
			CursordataGridView.Rows[CursordataGridView.Rows.Count - 1].Cells[0].Value = MitovScope.Cursors[MitovScope.Cursors.Count - 1].Name;
		}
		#endregion
		#region Scopessplit
		private void ScopessplitContainer_SplitterMoving(object sender, SplitterCancelEventArgs e)
		{
		}

		/// <summary>
		/// Toggles the output pane in both split containers together and swaps the icon to show the
		/// action the next click will take.
		/// </summary>
		private void MinimizepictureBox_Click(object sender, EventArgs e)
		{
			if(ScopessplitContainer.Panel2Collapsed==false)
			{
				MinimizepictureBox.Image = Scope.Properties.Resources.window_maximize;
				RightPanelsplitContainer.Panel2Collapsed=ScopessplitContainer.Panel2Collapsed = true;		// collapse output pane
			}
			else
			{
				MinimizepictureBox.Image = Scope.Properties.Resources.window_minimize;
				RightPanelsplitContainer.Panel2Collapsed = ScopessplitContainer.Panel2Collapsed = false;	// expand output pane
			}
		}

		/// <summary>
		/// Re-runs the splitter layout with null args whenever the control resizes.
		/// </summary>
		private void ScopeControl_SizeChanged(object sender, EventArgs e)
		{
			ScopessplitContainer_SplitterMoved(sender, null);
		}
		#endregion

		#region Outputgridview
		/// <summary>
		/// Clearing on every change keeps the outputs grid from ever showing a selected row.
		/// </summary>
		private void OutputsdataGridView_SelectionChanged(object sender, EventArgs e)
		{
			OutputsdataGridView.ClearSelection();
		}
		
		/// <summary>
		/// Keeps Statustrigger as a bitmask with bit n for row n's Trigger checkbox. Example:
		/// checking row 2 adds 4, and unchecking it subtracts 4. Because it adds and subtracts
		/// instead of setting and clearing, it relies on each row's checked and unchecked changes
		/// alternating.
		/// </summary>
		private void OutputsdataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex == -1) { return; }
			if (e.ColumnIndex != this.OutputsdataGridView.Columns["Trigger"].Index) { return; }
			if ((bool)OutputsdataGridView.Rows[e.RowIndex].Cells["Trigger"].Value)
			{
				Statustrigger += 1 << e.RowIndex;
			}
			else
			{
				Statustrigger -= 1 << e.RowIndex;
			}
		}

		/// <summary>
		/// Commits a checkbox edit at once, so CellValueChanged fires on the click itself and not
		/// only when the cell loses focus.
		/// </summary>
		private void OutputsdataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if (OutputsdataGridView.IsCurrentCellDirty)
			{
				OutputsdataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}
		/// <summary>
		/// Grid rows map to Outputsscope channels by index. Hovering a row draws its channel at
		/// width 6, and leaving restores width 3.
		/// </summary>
		private void OutputsdataGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex>=0 && e.RowIndex<Outputsscope.Channels.Count)
			{
				Outputsscope.Channels[e.RowIndex].Width = 6;
			}
		}

		private void OutputsdataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.RowIndex < Outputsscope.Channels.Count)
			{
				Outputsscope.Channels[e.RowIndex].Width = 3;
			}
		}
		#endregion

		#region ScrollBar
		/// <summary>
		/// The Y range is ±(zoom/MaxRes)*MaxYAxis*1.2, shifted by -pan*(MaxYAxis/MaxRes). Example:
		/// MaxRes 100, MaxYAxis 1000, zoom 100, pan -5 gives a half span of 1200 and a centre of
		/// 50, so the range is -1150..1250.
		/// </summary>
		private void YAxisZoomvScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			MitovScope.YAxis.Max.Value = ((e.NewValue / MaxRes) * MaxYAxis * 1.2) - (this.YAxisPanvScrollBar.Value*(MaxYAxis / MaxRes));
			MitovScope.YAxis.Min.Value = (-((e.NewValue / MaxRes) * MaxYAxis * 1.2)) - (this.YAxisPanvScrollBar.Value*(MaxYAxis / MaxRes));
		}

		/// <summary>
		/// Same formula as the zoom handler, but with the new pan value and the zoom bar's current
		/// value.
		/// </summary>
		private void YAxisPanvScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			MitovScope.YAxis.Max.Value = ((this.YAxisZoomvScrollBar.Value / MaxRes) * MaxYAxis * 1.2) - (e.NewValue * (MaxYAxis / MaxRes));
			MitovScope.YAxis.Min.Value = (-((this.YAxisZoomvScrollBar.Value/MaxRes)* MaxYAxis*1.2)) - (e.NewValue* (MaxYAxis / MaxRes));
		}
		#endregion


		#region change cmb for testing temporaryly
		/// <summary>
		/// The combo box index is used directly as the device number.
		/// </summary>
		private void DevicecomboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			CurrentDevice = (byte)((ComboBox)sender).SelectedIndex;
		}
		/// <summary>
		/// Target: only be used for importing file into structure since we will not officially support downgrade to current version
		/// target file will be old format <- import, new file format <- current program work in background
		/// </summary>
		private void ExportOldFile_Click(object sender, EventArgs e)
		{
			// Exports channels 0–3 of the main scope and one chosen output channel. It reads
			// Channels[1] to [3], so it needs at least four channels even though it only returns
			// early on zero. A cancelled save dialog returns before the thread culture is changed.
			if(MitovScope.Channels.Count==0)
			{
				return;
			}
			SelectOutputForm SelectOutput = new SelectOutputForm();
			SelectOutput.ShowDialog();
			// An output selection of 0 means no output column: zeros are written and GraphDescr_5
			// is left empty. Selections 1..8 pick Outputsscope channel n-1.
			int ch7bit = SelectOutput.SelectedOutput;

			int StatusBit;
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.DefaultExt = "scpxml";
			saveFileDialog.Filter = "Scope Package Files|*.ScpXml";
			if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
				return;

			// Forces '.' as the decimal separator in the numbers written below, until the export ends.
			CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			// The file is written in the platform's default encoding, with no XML declaration and
			// with indentation.
			settings.Encoding = Encoding.Default;
			settings.Indent = true;
			XmlWriter writer = XmlWriter.Create(saveFileDialog.FileName, settings);
			try
			{
				int graphScale = 1;
				// Maps the chosen output to a single bit, 1 << (n-1). Example: output 3 gives 4
				// and output 8 gives 128; 0 and any other value give 0.
				switch (ch7bit)
				{
					case 0:
						StatusBit = 0;
						break;
					case 1:
						StatusBit = 1;
						break;
					case 2:
						StatusBit = 2;
						break;
					case 3:
						StatusBit = 4;
						break;
					case 4:
						StatusBit = 8;
						break;
					case 5:
						StatusBit = 16;
						break;
					case 6:
						StatusBit = 32;
						break;
					case 7:
						StatusBit = 64;
						break;
					case 8:
						StatusBit = 128;
						break;
					default:
						StatusBit = 0;
						break;
				}
				double[] Ch1Data = MitovScope.Channels[0].Data.GetYData();
				double[] Ch2Data = MitovScope.Channels[1].Data.GetYData();
				double[] Ch3Data = MitovScope.Channels[2].Data.GetYData();
				double[] Ch4Data;
				// A fourth channel with a null name is written as zeros matching Ch1's length.
				if (MitovScope.Channels[3].Name == null)
				{
					Ch4Data = new double[Ch1Data.Length];
				}
				else
				{
					Ch4Data = MitovScope.Channels[3].Data.GetYData();
				}


				double[] OutputData;
				if (ch7bit == 0)
				{
					OutputData = new double[Ch1Data.Length];
				}
				else
				{
					OutputData = Outputsscope.Channels[ch7bit - 1].Data.GetYData();
				}
				// The data loop runs to Ch1Data.Length and indexes all five arrays, so after
				// expansion each must be at least that long. TicksEnd is also taken from that
				// length.
				ExpandScopeData(ref Ch1Data);
				ExpandScopeData(ref Ch2Data);
				ExpandScopeData(ref Ch3Data);
				ExpandScopeData(ref Ch4Data);
				ExpandScopeData(ref OutputData);
				// save scope
				writer.WriteStartDocument();
				writer.WriteComment("XML");
				writer.WriteStartElement("Root");

				// <Header>
				writer.WriteStartElement("Header");
				writer.WriteStartElement("File");
				writer.WriteStartElement("Time");
				writer.WriteString(DateTime.Now.ToString("ddd MMM dd hh:mm:ss yyyy"));
				writer.WriteEndElement();
				writer.WriteStartElement("FileName");
				writer.WriteString(saveFileDialog.FileName);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteStartElement("Version");
				writer.WriteString("26");
				writer.WriteEndElement();
				writer.WriteStartElement(ScopeXMLHeader);
				writer.WriteStartElement("AxisID");
				// The file stores the axis number one lower than CurrentAxisIDValue.
				writer.WriteString((CurrentAxisIDValue-1).ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("ScpType");
				int number;
				// Converts the current schema to the file's numeric scope type; any schema not
				// listed is written as -1.
				switch (CurrentSchemaValue)
				{
					case ScopeType.eEncoder:
						number = 0;
						break;
					case ScopeType.eSpeedEncoder:
						number = 2;
						break;
					case ScopeType.eESS1:
						number = 1;
						break;
					case ScopeType.eESS2:
						number = 9;
						break;
					case ScopeType.eESS3:
						number = 10;
						break;
					case ScopeType.eESS4:
						number = 11;
						break;
					case ScopeType.eELC2:
						number = 4;
						break;
					case ScopeType.eMsc1Filter:
						number = 12;
						break;
					case ScopeType.ePsc1Filter:
						number = 13;
						break;
					default:
						number = -1;
						break;
				}
				writer.WriteString(number.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("GraphScale_1");
				// The scale is written with six decimals, so graphScale 1 becomes "1.000000".
				writer.WriteString(graphScale.ToString() + ".000000");
				writer.WriteEndElement();
				writer.WriteStartElement("GraphScale_2");
				writer.WriteString(graphScale.ToString() + ".000000");
				writer.WriteEndElement();
				writer.WriteStartElement("GraphScale_3");
				writer.WriteString(graphScale.ToString() + ".000000");
				writer.WriteEndElement();
				writer.WriteStartElement("GraphScale_4");
				writer.WriteString(graphScale.ToString() + ".000000");
				writer.WriteEndElement();
				writer.WriteStartElement("GraphDescr_1");
				writer.WriteString(MitovScope.Channels[0].Name);
				writer.WriteEndElement();
				writer.WriteStartElement("GraphDescr_2");
				writer.WriteString(MitovScope.Channels[1].Name);
				writer.WriteEndElement();
				writer.WriteStartElement("GraphDescr_3");
				writer.WriteString(MitovScope.Channels[2].Name);
				writer.WriteEndElement();
				writer.WriteStartElement("GraphDescr_4");
				if (MitovScope.Channels[3].Name == null)
				{
					writer.WriteString("-");
				}
				else
				{
					writer.WriteString(MitovScope.Channels[3].Name);
				}
				writer.WriteEndElement();
				writer.WriteStartElement("GraphDescr_5");
				if (ch7bit != 0)
					writer.WriteString("Output Value [" + Outputsscope.Channels[ch7bit - 1].Name + "]");
				writer.WriteEndElement();
				writer.WriteStartElement("TicksBegin");
				writer.WriteString("0");
				writer.WriteEndElement();
				writer.WriteStartElement("TicksEnd");
				writer.WriteString(Ch1Data.Length.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("OutPortBit");
				writer.WriteString(StatusBit.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("EssFilterMax");
				writer.WriteString("0.000000");
				writer.WriteEndElement();
				writer.WriteStartElement("StatusChangeCutOff");
				writer.WriteString("0");
				writer.WriteEndElement();
				// This closes the element named by ScopeXMLHeader, not Header. Header stays open,
				// so Configuration ends up nested inside it and Header is closed just after
				// Configuration.
				writer.WriteEndElement();
				// </Header>
				// <Configuration>
				writer.WriteStartElement("Configuration");
				writer.WriteStartElement("ConfigID");
				writer.WriteString("4113");
				writer.WriteEndElement();
				writer.WriteStartElement("DeviceConfig");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("Encoder0");
				writer.WriteStartElement("ShiftValPos");
				writer.WriteString("10");
				writer.WriteEndElement();
				writer.WriteStartElement("ShiftValSpeed");
				writer.WriteString("19");
				writer.WriteEndElement();
				writer.WriteStartElement("ExtModes");
				writer.WriteString("4");
				writer.WriteEndElement();
				writer.WriteStartElement("Offset");
				writer.WriteString("0");
				writer.WriteEndElement();
				writer.WriteStartElement("GageLength");
				writer.WriteString("500");
				writer.WriteEndElement();
				writer.WriteStartElement("Resolution");
				writer.WriteString("1024");
				writer.WriteEndElement();
				writer.WriteStartElement("ScalingPos");
				writer.WriteString("4194");
				writer.WriteEndElement();
				writer.WriteStartElement("ScalingSpeed");
				writer.WriteString("286331");
				writer.WriteEndElement();
				writer.WriteStartElement("MaxSpeed");
				writer.WriteString("2000");
				writer.WriteEndElement();
				writer.WriteStartElement("ShutDownTshld");
				writer.WriteString("10000");
				writer.WriteEndElement();
				writer.WriteStartElement("SpeedFilterAvg");
				writer.WriteString("0");
				writer.WriteEndElement();
				writer.WriteStartElement("SpeedShutDownTshld");
				writer.WriteString("100");
				writer.WriteEndElement();
				writer.WriteStartElement("PosFctr");
				writer.WriteString("1000");
				writer.WriteEndElement();
				writer.WriteStartElement("SpeedFctr");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("Unit");
				writer.WriteString("5");
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteStartElement("Encoder1");
				writer.WriteStartElement("ShiftValPos");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("ShiftValSpeed");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("ExtModes");
				writer.WriteString("4");
				writer.WriteEndElement();
				writer.WriteStartElement("Offset");
				writer.WriteString("0");
				writer.WriteEndElement();
				writer.WriteStartElement("GageLength");
				writer.WriteString("500");
				writer.WriteEndElement();
				writer.WriteStartElement("Resolution");
				writer.WriteString("1024");
				writer.WriteEndElement();
				writer.WriteStartElement("ScalingPos");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("ScalingSpeed");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("MaxSpeed");
				writer.WriteString("2000");
				writer.WriteEndElement();
				writer.WriteStartElement("ShutDownTshld");
				writer.WriteString("10000");
				writer.WriteEndElement();
				writer.WriteStartElement("SpeedFilterAvg");
				writer.WriteString("0");
				writer.WriteEndElement();
				writer.WriteStartElement("SpeedShutDownTshld");
				writer.WriteString("100");
				writer.WriteEndElement();
				writer.WriteStartElement("PosFctr");
				writer.WriteString("1000");
				writer.WriteEndElement();
				writer.WriteStartElement("SpeedFctr");
				writer.WriteString("1");
				writer.WriteEndElement();
				writer.WriteStartElement("Unit");
				writer.WriteString("5");
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				// </Configuration>
				// <Data> Element to store values
				writer.WriteStartElement("Data");
				for (int i = 0; i < Ch1Data.Length; i++)
				{
					// Row element names use at least four digits: index 5 becomes "T0005", and
					// 12345 stays "T12345".
					writer.WriteStartElement("T" + i.ToString("000#"));
					// "f2" rounds to two decimals without group separators under the en-US
					// culture, so 1234.567 is written as "1234.57". Every row ends with a
					// trailing ", ".
					writer.WriteString(Ch1Data[i].ToString("f2") + ", " + Ch2Data[i].ToString("f2") + ", " +
										Ch3Data[i].ToString("f2") + ", " + Ch4Data[i].ToString("f2") + ", " +
										OutputData[i].ToString("f2") + ", ");
					writer.WriteEndElement();
				}
				// </Data>
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
			finally
			{
				// Disposes the writer and restores the caller's culture even when writing throws
				// partway.
				if (writer != null)
					((IDisposable)writer).Dispose();
				Thread.CurrentThread.CurrentCulture = previousCulture;
			}
		}
		#endregion
	}
}
