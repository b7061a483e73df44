using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Firmware editor: opens a firmware file (.cfg), shows the plain fields of its firmware
    /// record for editing (serial number, configuration ID, variant ...), and saves the file or
    /// sends it to the device.
    /// </summary>
    public class FwEditor : Form
    {
        /// <summary>
        /// Device connection used for the stop check and the upload in Send.
        /// </summary>
        private readonly ConnectClass connectClass;
        private readonly DataClass dataDoc;
        private readonly DataGridView grid = new DataGridView();
        /// <summary>
        /// The whole file as loaded. Its start holds the firmware record, and Apply copies the
        /// serialized record back over that start.
        /// </summary>
        private byte[] file;

        public FwEditor(ConnectClass cc, DataClass dc)
        {
            connectClass = cc;
            dataDoc = dc;
            Text = "Firmware Editor";
            ClientSize = new Size(480, 400);
            grid.SetBounds(8, 40, 464, 352);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Without the blank new-row, every row Apply walks carries a field name written by
            // Open.
            grid.AllowUserToAddRows = false;
            grid.Columns.Add("Field", "Field");
            grid.Columns.Add("Value", "Value");
            // Apply finds each field by the name in this column, so the names must stay exactly as
            // Open wrote them.
            grid.Columns[0].ReadOnly = true;
            grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            Controls.Add(grid);
            AddButton("Open", 8, (s, e) => Open());
            // Nothing is saved when any value fails to convert, so a half-edited record never
            // reaches the file.
            AddButton("Save", 96, (s, e) => { if (Apply()) dataDoc.SavefileRequest(file, "Firmware Files|*.cfg"); });
            AddButton("Send", 184, (s, e) => Send());
        }

        private void AddButton(string text, int x, EventHandler click)
        {
            Button b = new Button { Text = text, Location = new Point(x, 8), Size = new Size(80, 26) };
            b.Click += click;
            Controls.Add(b);
        }

        private void Open()
        {
            byte[] data = dataDoc.LoadfileRequest("Firmware Files|*.cfg");
            // A file shorter than the record is ignored. The previously opened file and grid stay
            // in place.
            if (data == null || data.Length < Marshal.SizeOf(typeof(ConnectClass.Firmware_TYP)))
                return;
            file = data;
            object fw = ReadRecord();
            grid.Rows.Clear();
            // Only primitive fields get a row. Arrays and nested structures are not edited, and
            // Apply keeps them because it starts from the record read out of the file. Values are
            // written with the invariant culture, matching the parse in Apply, so 1.5 stays 1.5 on
            // any locale.
            foreach (var f in typeof(ConnectClass.Firmware_TYP).GetFields())
                if (f.FieldType.IsPrimitive)
                    grid.Rows.Add(f.Name, Convert.ToString(f.GetValue(fw), CultureInfo.InvariantCulture));
        }

        private object ReadRecord()
        {
            // The array is pinned so its address stays fixed while the record is read from offset
            // 0.
            GCHandle h = GCHandle.Alloc(file, GCHandleType.Pinned);
            object fw = Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(ConnectClass.Firmware_TYP));
            h.Free();
            return fw;
        }

        /// <summary>Writes the edited fields back into the file's record; false on a value that does not fit.</summary>
        private bool Apply()
        {
            if (file == null) return false;
            object fw = ReadRecord();
            foreach (DataGridViewRow row in grid.Rows)
            {
                var f = typeof(ConnectClass.Firmware_TYP).GetField((string)row.Cells[0].Value);
                try
                {
                    // Convert.ChangeType throws on text that is not a number or does not fit the
                    // field, for example 300 for a byte field or -1 for an unsigned one.
                    f.SetValue(fw, Convert.ChangeType(row.Cells[1].Value, f.FieldType, CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    DiMessageHelper.ShowMessage("Invalid value: " + f.Name);
                    // This returns before the copy below, so the file keeps its previous record
                    // when any field is rejected.
                    return false;
                }
            }
            Device.StructureToByteArray(fw).CopyTo(file, 0);
            return true;
        }

        private void Send()
        {
            // The conditions run in order and stop at the first false. The record is applied
            // before the device is started, and nothing is sent unless the device reports stop
            // mode.
            if (!Apply() || !dataDoc.StartDevice(true, true) || !connectClass.GotoStop) return;
            int state = connectClass.Upload(file, DynEnums.ValueOf("UploadCommand.Firmware", connectClass.DeviceId), false);
            // Result codes are resolved per device ID, so the success value is not a fixed number.
            // Any other state is shown as its raw number.
            if (state != DynEnums.ValueOf("Upload_State.Success", connectClass.DeviceId))
                DiMessageHelper.ShowMessage("Firmware Data send state : " + state);
        }
    }

    /// <summary>
    /// Firmware update: picks a firmware file, shows its record (device, variant, CRC), puts the
    /// device into stop and sends the firmware, showing the progress of the transfer.
    /// </summary>
    public class FirmwareUpdateForm : Form
    {
        private readonly ConnectClass connectClass;
        private readonly DataClass dataDoc;
        private readonly Label info = new Label();
        private readonly ProgressBar progress = new ProgressBar();
        private readonly Timer timer = new Timer { Interval = 250 };
        private byte[] file;

        public FirmwareUpdateForm(ConnectClass cc, DataClass dc, DialogForm owner)
        {
            connectClass = cc;
            dataDoc = dc;
            Owner = owner;
            Text = "Firmware Update";
            ClientSize = new Size(400, 150);
            info.SetBounds(8, 44, 384, 60);
            progress.SetBounds(8, 112, 384, 24);
            Button open = new Button { Text = "Open", Location = new Point(8, 8), Size = new Size(80, 26) };
            Button update = new Button { Text = "Update", Location = new Point(96, 8), Size = new Size(80, 26) };
            open.Click += (s, e) => Open();
            update.Click += (s, e) => UpdateFirmware();
            // ProgressBar rejects values outside its default 0..100 range, so the percent is
            // clamped first. 120 shows as 100 and -5 as 0.
            timer.Tick += (s, e) => progress.Value = Math.Max(0, Math.Min(100, connectClass.CurrentProcessPercent));
            Controls.AddRange(new Control[] { open, update, info, progress });
        }

        private void Open()
        {
            byte[] data = dataDoc.LoadfileRequest("Firmware Files|*.cfg");
            if (data == null || data.Length < Marshal.SizeOf(typeof(ConnectClass.Firmware_TYP)))
                return;
            file = data;
            GCHandle h = GCHandle.Alloc(file, GCHandleType.Pinned);
            ConnectClass.Firmware_TYP fw = (ConnectClass.Firmware_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(ConnectClass.Firmware_TYP));
            h.Free();
            // Trailing NUL characters of the fixed device name are dropped, and a missing name
            // shows as empty.
            info.Text = string.Format("Device: {0}\nVariant: {1}  Hardware: {2}\nCRC: {3}  Size: {4} bytes",
                new string(fw.Device ?? new char[0]).TrimEnd('\0'), fw.DeviceVar, fw.HW_Version, fw.CRC, file.Length);
        }

        private void UpdateFirmware()
        {
            if (file == null || !dataDoc.StartDevice(true, true) || !connectClass.GotoStop) return;
            // The timer runs only for the duration of the Upload call.
            timer.Start();
            int state = connectClass.Upload(file, DynEnums.ValueOf("UploadCommand.Firmware", connectClass.DeviceId), false);
            timer.Stop();
            // The bar is filled whatever the result. The message below tells success from failure.
            progress.Value = 100;
            DiMessageHelper.ShowMessage(state == DynEnums.ValueOf("Upload_State.Success", connectClass.DeviceId)
                ? "Firmware sent." : "Firmware Data send state : " + state);
        }
    }

    /// <summary>
    /// CIP Safety settings: reads the network configuration of the device, and sends the
    /// project's network configuration with its safety configuration identifier (SCI).
    /// </summary>
    public class CIPSafetyDialog : Form
    {
        private readonly ConnectClass connectClass;
        private readonly DataClass dataDoc;
        private readonly TextBox view = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 9) };

        public CIPSafetyDialog(ConnectClass cc, DataClass dc)
        {
            connectClass = cc;
            dataDoc = dc;
            Text = "CIP Safety";
            ClientSize = new Size(520, 320);
            view.SetBounds(8, 40, 504, 272);
            view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button read = new Button { Text = "Read", Location = new Point(8, 8), Size = new Size(80, 26) };
            Button send = new Button { Text = "Send with SCI", Location = new Point(96, 8), Size = new Size(110, 26) };
            read.Click += (s, e) =>
            {
                byte[] data = connectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_FRAM", connectClass.DeviceId), 0);
                // Bytes are shown as hex pairs separated by spaces, for example "0A 1F". No data
                // leaves the view empty.
                view.Text = data == null ? "" : BitConverter.ToString(data).Replace("-", " ");
            };
            send.Click += (s, e) =>
            {
                if (dataDoc.SendNetworkConfig(true) != DataClass.UploadState.Success)
                    DiMessageHelper.ShowMessage("cannot Send Network Config !");
            };
            Controls.AddRange(new Control[] { read, send, view });
        }
    }

    /// <summary>
    /// Key record of a merged firmware file: the IDs, serial number and configuration status are
    /// entered, the image sizes and the CRC-32 come from the images loaded in the merge form.
    /// The record is saved as a key file.
    /// </summary>
    public class KeyEditorForm : Form
    {
        private readonly KeyClass.KeyStruct key = new KeyClass.KeyStruct();
        /// <summary>
        /// Each Maximum matches the type Save casts to, and Minimum stays at its default 0, so the
        /// casts there cannot overflow.
        /// </summary>
        private readonly NumericUpDown id = new NumericUpDown { Maximum = ushort.MaxValue };
        private readonly NumericUpDown bgr = new NumericUpDown { Maximum = ushort.MaxValue };
        private readonly NumericUpDown serial = new NumericUpDown { Maximum = int.MaxValue };
        private readonly NumericUpDown status = new NumericUpDown { Maximum = byte.MaxValue };

        public KeyEditorForm(MergeFileForm merge)
        {
            Text = "Key Editor";
            ClientSize = new Size(300, 190);
            // An image not loaded in the merge form counts as size 0.
            key.Size_F1 = merge.CPUA_buf == null ? 0 : merge.CPUA_buf.Length;
            key.Size_F2 = merge.CPUB_buf == null ? 0 : merge.CPUB_buf.Length;
            key.Size_F3 = merge.FPGA_buf == null ? 0 : merge.FPGA_buf.Length;
            // The CRC runs over FPGA first, then CPUB, then CPUA, each call seeded with the result
            // of the one before. The first seed is 0xFFFFFFFF, and the XOR inverts the final
            // value.
            key.CRC32 = MergeFileForm.CreateCRC32(merge.CPUA_buf ?? new byte[0], MergeFileForm.CreateCRC32(merge.CPUB_buf ?? new byte[0], MergeFileForm.CreateCRC32(merge.FPGA_buf ?? new byte[0], 0xFFFFFFFF))) ^ 0xFFFFFFFF;
            id.Value = key.ID;
            int y = 10;
            foreach (var pair in new[] { Tuple.Create("ID", (Control)id), Tuple.Create("Module ID", (Control)bgr), Tuple.Create("Serial number", (Control)serial), Tuple.Create("Configuration status", (Control)status) })
            {
                Controls.Add(new Label { Text = pair.Item1, Location = new Point(8, y + 3), Size = new Size(140, 20) });
                pair.Item2.SetBounds(150, y, 140, 22);
                Controls.Add(pair.Item2);
                y += 30;
            }
            // Sizes and CRC are fixed when the form opens. Images changed in the merge form
            // afterwards do not show up here.
            Controls.Add(new Label { Text = string.Format("Sizes {0} / {1} / {2}, CRC-32 0x{3:X8}", key.Size_F1, key.Size_F2, key.Size_F3, key.CRC32), Location = new Point(8, y + 3), Size = new Size(284, 20) });
            Button save = new Button { Text = "Save", Location = new Point(210, y + 28), Size = new Size(80, 26) };
            save.Click += (s, e) => Save();
            Controls.Add(save);
        }

        private void Save()
        {
            // Only these four fields are taken from the controls, and the sizes and CRC keep their
            // constructor values. Each Save writes the current state of the same key object.
            key.ID = (ushort)id.Value;
            key.bgr_id = (ushort)bgr.Value;
            key.S_Nr = (int)serial.Value;
            key.Konfig_Status = (byte)status.Value;
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "Key Files|*.key" })
                if (dlg.ShowDialog() == DialogResult.OK)
                    File.WriteAllBytes(dlg.FileName, Device.StructureToByteArray(key));
        }
    }
}
