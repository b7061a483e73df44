using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using ConnectionClassLibrary;
using Mitov.PlotLab;

namespace Scope
{
  /// <summary>
  /// Scope-Control
  /// </summary>
  public partial class ScopeControl : UserControl
  {
    /// <summary>
    /// Dispose-Methode
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {

      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);

    }


    #region Imports
    #region Import Old Scope File
    /// <summary>
    /// Old Scope File (Scope Standalone Implementation) Import
    /// </summary>
    private void ImportOldFile_Click(object sender, System.EventArgs e)
    {
      // create and open the file dialog
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.DefaultExt = "scpxml";
      ofd.Filter = "Scope Package Files|*.ScpXml";

      // if import was canceled nothing happens
      if (ofd.ShowDialog() == DialogResult.Cancel)
        return;

      // set the language to english, until the import ends
      CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

      // make all the file operations secure
      try
      {
        // open a xml reader object
        using (XmlReader xml_reader = XmlReader.Create(ofd.FileName))
        {
          // start reading from the beginning of the file
          xml_reader.MoveToContent();

          // pass through the file till the scope type
          xml_reader.ReadToFollowing("ScpType");
          // read scope type
          int scope_type = Int32.Parse(xml_reader.ReadElementString("ScpType"));

          // set combobox in the schema control
          switch (scope_type)
          {
            // The legacy type codes are not in ScopeType order. Codes not listed fall back to the
            // encoder schema.
            case 0: CurrentSchemaValue = ScopeType.eEncoder; break;
            case 2: CurrentSchemaValue = ScopeType.eSpeedEncoder; break;
            case 1: CurrentSchemaValue = ScopeType.eESS1; break;
            case 9: CurrentSchemaValue = ScopeType.eESS2; break;
            case 10: CurrentSchemaValue = ScopeType.eESS3; break;
            case 11: CurrentSchemaValue = ScopeType.eESS4; break;
            case 4: CurrentSchemaValue = ScopeType.eELC2; break;
            case 12: CurrentSchemaValue = ScopeType.eMsc1Filter; break;
            case 13: CurrentSchemaValue = ScopeType.ePsc1Filter; break;

            // Default
            default: CurrentSchemaValue = ScopeType.eEncoder; break;
          }

          // Für alle Komboboxoptionen -> Falls Scopetyp identisch, dann setze die entsprechende Option
          foreach (SchemaComboboxItem item in SchemacomboBox.Items)
          {
            // If no item matches, the combobox keeps its previous selection.
            if (CurrentSchemaValue == item.Schema)
              SchemacomboBox.SelectedItem = item;
          }

          // clear mitovscope channels
          MitovScope.Channels.Clear();

          // read the data of each channel
          xml_reader.ReadToFollowing("GraphDescr_1");
          string channel_1_name = xml_reader.ReadElementString("GraphDescr_1");
          int channel_1_index = MitovScope.Channels.Count;
          MitovScope.Channels.Add();
          // Every " 0" in the description is removed, not just a trailing one.
          MitovScope.Channels[channel_1_index].Name = channel_1_name.Replace(" 0", "");

          // read the data of each channel
          xml_reader.ReadToFollowing("GraphDescr_2");
          string channel_2_name = xml_reader.ReadElementString("GraphDescr_2");
          int channel_2_index = MitovScope.Channels.Count;
          MitovScope.Channels.Add();
          MitovScope.Channels[channel_2_index].Name = channel_2_name.Replace(" 0", "");

          // read the data of each channel
          xml_reader.ReadToFollowing("GraphDescr_3");
          string channel_3_name = xml_reader.ReadElementString("GraphDescr_3");
          int channel_3_index = MitovScope.Channels.Count;
          MitovScope.Channels.Add();
          MitovScope.Channels[channel_3_index].Name = channel_3_name.Replace(" 0", "");

          // read the data of each channel
          xml_reader.ReadToFollowing("GraphDescr_4");
          string channel_4_name = xml_reader.ReadElementString("GraphDescr_4");
          if (channel_4_name != "-")
          {
            int channel_4_index = MitovScope.Channels.Count;
            MitovScope.Channels.Add();
            MitovScope.Channels[channel_4_index].Name = channel_4_name.Replace(" 0", "");
          }

          // read the ticksbegin
          xml_reader.ReadToFollowing("TicksBegin");
          int ticks_begin = Int32.Parse(xml_reader.ReadElementString("TicksBegin"));

          xml_reader.ReadToFollowing("TicksEnd");
          int ticks_end = Int32.Parse(xml_reader.ReadElementString("TicksEnd"));

          // read the digital out port bit
          xml_reader.ReadToFollowing("OutPortBit");
          int port_bit = Int32.Parse(xml_reader.ReadElementString("OutPortBit"));

          // create the x scale
          double[] x_vector = new double[(ticks_end - ticks_begin - 1) / 4 + 1];
          x_vector[0] = 0;
          for (int i = 1; i < x_vector.Length; i++)
            x_vector[i] = x_vector[i - 1] + 80;

          // create all channels
          double[] Channel_1Data = new double[x_vector.Length];
          double[] Channel_2Data = new double[x_vector.Length];
          double[] Channel_3Data = new double[x_vector.Length];
          double[] Channel_4Data = new double[x_vector.Length];
          double[] channel_Outputs = new double[x_vector.Length];
          xml_reader.ReadToFollowing("Data");
          int channel_index = 0;

          // read the data (for each 4th and the last time datapoint)
          for (int i = 0; i < (x_vector.Length - 1) * 4 + 1; i++)
          {
            // With 3 points, i runs from 0 to 8 and rows are parsed at ticks 0, 4 and 8. The reads
            // after this block run for every tick, so the reader advances past skipped ticks too.
            if (i % 4 == 0 || i == (x_vector.Length - 1) * 4)
            {
              // Moves onto the next element so ReadElementString starts on a data row.
              xml_reader.Read();
              string tick_data = xml_reader.ReadElementString();

              // separate the timetick by comma
              string str_ch_1 = tick_data.Remove(tick_data.IndexOf(","));
              // The +2 skips the comma and the single space after it, so each row must use ", " as
              // its separator. A row with a missing comma makes Remove throw, and the catch below
              // reports the file as unreadable.
              tick_data = tick_data.Remove(0, tick_data.IndexOf(",") + 2);

              string str_ch_2 = tick_data.Remove(tick_data.IndexOf(","));
              tick_data = tick_data.Remove(0, tick_data.IndexOf(",") + 2);

              string str_ch_3 = tick_data.Remove(tick_data.IndexOf(","));
              tick_data = tick_data.Remove(0, tick_data.IndexOf(",") + 2);

              string str_ch_4 = tick_data.Remove(tick_data.IndexOf(","));
              tick_data = tick_data.Remove(0, tick_data.IndexOf(",") + 2);

              string str_outputs = tick_data;

              // convert the string in the double values
              Channel_1Data[channel_index] = Convert.ToDouble(str_ch_1);
              Channel_2Data[channel_index] = Convert.ToDouble(str_ch_2);
              Channel_3Data[channel_index] = Convert.ToDouble(str_ch_3);
              Channel_4Data[channel_index] = Convert.ToDouble(str_ch_4);
              channel_Outputs[channel_index] = Convert.ToDouble(str_outputs);

              channel_index += 1;
            }
            // passt durch zwischendurch liegende Lesenachrichten
            xml_reader.Read();
            xml_reader.Read();
            xml_reader.Read();

          }

          // fill the mitovscope channels with data
          MitovScope.Channels[0].Data.SetXYData(x_vector, Channel_1Data);
          MitovScope.Channels[1].Data.SetXYData(x_vector, Channel_2Data);
          MitovScope.Channels[2].Data.SetXYData(x_vector, Channel_3Data);
          if (channel_4_name != "-")
            MitovScope.Channels[3].Data.SetXYData(x_vector, Channel_4Data);

          // find out which port bit is set
          string output_name;
          // Only single-bit values map to an output name. Any other value gives "", so the
          // recorded outputs go to a channel only if GetOutputName returns "" for it.
          switch (port_bit)
          {
            case 1: output_name = "AD0.0_P"; break;
            case 2: output_name = "AD0.0_M"; break;
            case 4: output_name = "AD0.1_P"; break;
            case 8: output_name = "AD0.1_M"; break;
            case 16: output_name = "AK0.1"; break;
            case 32: output_name = "AK0.2"; break;
            case 64: output_name = "A0.1"; break;
            case 128: output_name = "A0.2"; break;

            default: output_name = ""; break;
          }

          // delete all old data in outputscope
          foreach (ScopeChannel channel in Outputsscope.Channels)
            channel.Data.Clear();

          // find the right channel(opened port output) in  'Outputscope'
          foreach (ScopeChannel channel in Outputsscope.Channels)
          {
            // get the name of the saved channel
            if (output_name == GetOutputName(channel.Index, Device_Type, Devicesubid))
            {
              // add the data
              channel.Data.SetXYData(x_vector, channel_Outputs);
            }
            else
            {
              // add empty data (all zeros)
              double[] empty = new double[x_vector.Length];
              // The new array is already all zeros, so this loop only sets them again.
              for (int i = 0; i < x_vector.Length; i++)
                empty[i] = 0;
              channel.Data.SetXYData(x_vector, empty);
            }
          }
          // schließe den XML-Reader
          xml_reader.Close();


          // setting x- und y-Values
          // XDistance ist in imports unverändert, falls Fehler im lesen aufgetreten sind
          XDistance = (int)(this.Fullscope.Zooming.XMax - this.Fullscope.Zooming.XMin);
          // only default values in minxdistance-axis
          if (XDistance > MinXDistance)
          {
            // Caps the visible x span at MinXDistance. A smaller span is kept as it is.
            XDistance = MinXDistance;
          }
          // set max value to default values
          MaxYAxis = 100;
          // The dynamic range starts at ±100 and the original range at ±1. The samples below can
          // only widen them.
          MaxYAxis_Ori = 1;
          // set the position value in the pan value scroll bar to 0
          YAxisPanvScrollBar.Value = 0;
          // set the y axis parameter in the y value zooming scroll bar
          YAxisZoomvScrollBar.Maximum = 1000000;
          YAxisZoomvScrollBar.Minimum = 1;
          YAxisPanvScrollBar.Maximum = 1000000;
          YAxisPanvScrollBar.Minimum = -1000000;
          // The y axis is always symmetric around zero.
          MitovScope.YAxis.Max.Value = MaxYAxis;
          MitovScope.YAxis.Min.Value = -MaxYAxis;

          // setting values in fullscope
          Fullscope.Channels.Clear();
          // Fullscope gets the same channel count, so channel.Index addresses matching channels in
          // both scopes.
          Fullscope.Channels.Add(MitovScope.Channels.Count);
          MinValues = new double[MitovScope.Channels.Count];
          MaxValues = new double[MitovScope.Channels.Count];
          foreach (ScopeChannel channel in MitovScope.Channels)
          {
            Fullscope.Channels[channel.Index].Data.SetXYData(channel.Data.GetXData(), channel.Data.GetYData());
            double[] Yaxis = channel.Data.GetYData();
            // The bound stops before the last sample, so that sample takes no part in the extrema.
            // The i == 0 checks seed min and max from the first sample. With a single sample, both
            // values stay 0.
            for (int i = 0; i < Yaxis.Length - 1; i++)
            {
              // maxima und minima auf Yachse bestimmen für dynamische y-Achse
              if (Yaxis[i] > MaxYAxis)
                MaxYAxis = Yaxis[i];
              // Negative samples widen the range by their magnitude. Example: -150 sets MaxYAxis
              // to 150.
              if (Yaxis[i] < -MaxYAxis)
                MaxYAxis = -Yaxis[i];
              // old value
              if (Yaxis[i] > MaxYAxis_Ori)
                MaxYAxis_Ori = Yaxis[i];
              if (Yaxis[i] < -MaxYAxis_Ori)
                MaxYAxis_Ori = -Yaxis[i];
              // maxima und minima für Liste
              if (MinValues[channel.Index] > Yaxis[i] || i == 0)
                MinValues[channel.Index] = Yaxis[i];
              if (MaxValues[channel.Index] < Yaxis[i] || i == 0)
                MaxValues[channel.Index] = Yaxis[i];
            }

          }
        }
      }
      // error occured => scope file could not be loaded
      catch
      { MessageBox.Show("Cannot load scope file!"); }
      finally
      { Thread.CurrentThread.CurrentCulture = previousCulture; }
    }
    #endregion
    #endregion

    #region ExpandScopeData - $ 04.11.2016
    /// <summary>
    /// approximate lost values
    /// </summary>
    /// <param name="Data"></param>
    private void ExpandScopeData(ref double[] Data)
    {
      // new vector
      double[] betterData = new double[(Data.Length - 1) * 4 + 1];
      double val_diff;
      for (int i = 0; i < Data.Length - 1; i++)
      {
        // taste fällt
        if (Data[i] > Data[i + 1])
        {
          val_diff = Data[i] - Data[i + 1];
          betterData[i * 4] = Data[i];
          betterData[i * 4 + 1] = Data[i] - val_diff * 0.25;
          betterData[i * 4 + 2] = Data[i] - val_diff * 0.5;
          betterData[i * 4 + 3] = Data[i] - val_diff * 0.75;
        }
        // taste steigt
        else
        {
          val_diff = Data[i + 1] - Data[i];
          betterData[i * 4] = Data[i];
          betterData[i * 4 + 1] = Data[i] + val_diff * 0.25;
          betterData[i * 4 + 2] = Data[i] + val_diff * 0.5;
          betterData[i * 4 + 3] = Data[i] + val_diff * 0.75;
        }
      }
      // find last data value
      betterData[(Data.Length - 1) * 4] = Data[Data.Length - 1];

      // Replaces the caller's array reference, not its contents.
      Data = betterData;
    }
    #endregion



    #region SCP-Parameters / Einheitensetzen <$ NEU 2014V2.2$># ### ### ###
    /// <summary>
    /// Sets the unit-specific values
    /// </summary>
    /// <param name="axisParameters">Input data sets for scaling and values as units</param>
    public void SetSCPAxisParameters(ConnectionConfig.SCPAxisParameters axisParameters)
    {
      // A null argument leaves all factors and units unchanged.
      if (axisParameters != null)
      {
        // Axis-PositionValues setzen
        if (axisParameters.FactorPos != null)
        {
          // Copies exactly 12 entries. A shorter source array throws, and a null array keeps the
          // current values.
          for (int i = 0; i < 12; i++)
          {
            SCP_PosFactor[i] = axisParameters.FactorPos[i];
          }
        }
        // Axis-SpeedValues setzen
        if (axisParameters.FactorSpeed != null)
        {
          for (int i = 0; i < 12; i++)
          {
            SCP_SpeedFactor[i] = axisParameters.FactorSpeed[i];
          }
        }
        // Einheiten-Parameter setzen (nicht gebraucht h'alt aber schon)
        if (axisParameters.Einheit != null)
        {
          for (int i = 0; i < 12; i++)
          {
            SCP_Einheit[i] = axisParameters.Einheit[i];
          }
        }
      }
    }
    #endregion

    #region CursordataGridView_CellContentClick
    private void CursordataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
    }
    #endregion

    #region CurveTypeCombo_SelectedIndexChanged
    private void CurveTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    #endregion
  }
}
