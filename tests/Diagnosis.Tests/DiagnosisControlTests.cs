using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using AlneZo;
using ConnectionClassLibrary;
using Diagnosis;
using Xunit;
using static ConnectionClassLibrary.ConnectionConfig;

namespace Diagnosis.Tests
{
    /// <summary>
    /// xUnit builds a fresh instance per test, so each test gets its own form, control and
    /// connection, released in Dispose.
    /// </summary>
    public class DiagnosisControlTests : IDisposable
    {
        readonly Form form = new Form();
        readonly DiagnosisControl control;
        readonly ConnectClass connection;

        public DiagnosisControlTests()
        {
            Assert.Equal("", ConnectClass.LoadDynDefinitions());
            connection = new ConnectClass(null, false);
            // The state is set directly, without a real link, so the control behaves as if a
            // Compact device were connected.
            connection.Connection_State = DynEnums.ValueOf("Connect_State.Connected");
            connection.ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Compact");
            control = new DiagnosisControl();
            control.SetConnection = connection;
            form.Controls.Add(control);
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            connection.Dispose();
        }

        /// <summary>
        /// T must be a formatted class, because PtrToStructure fills the given instance in place.
        /// Copying from a zeroed native block gives every marshaled field its zero value, with
        /// fixed arrays at their declared length.
        /// </summary>
        static T Zeroed<T>() where T : new()
        {
            T value = new T();
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            try
            {
                // AllocHGlobal memory is not cleared, so zeros are copied in explicitly.
                Marshal.Copy(new byte[Marshal.SizeOf(typeof(T))], 0, p, Marshal.SizeOf(typeof(T)));
                Marshal.PtrToStructure(p, value);
            }
            finally { Marshal.FreeHGlobal(p); }
            return value;
        }

        void Set(string field, object value)
        {
            typeof(DiagnosisControl).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(control, value);
        }

        T Get<T>(string field)
        {
            return (T)typeof(DiagnosisControl).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        [Fact]
        public void ShowsTheProcessImageTheEmulatorSends()
        {
            Process emulator = EmulatorProcess.Start();
            try
            {
                ConnectClass link = new ConnectClass(null, false);
                link.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL");
                link.IsEmulatorChecked = true;
                Assert.True(link.Connect());
                control.SetConnection = link;
                control.Hold = false;
                Label ticker = Get<Label>("PITickerlabel");
                // "Ticker: " with no number or 0 means no image has arrived yet.
                EmulatorProcess.WaitFor(() => ticker.Text != "Ticker: " && ticker.Text != "Ticker: 0");
                // The link is closed before asserting, so the labels stop changing.
                control.CloseConnection();
                link.Dispose();
                Assert.Matches("^Ticker: [1-9][0-9]*$", ticker.Text);
                Assert.Equal("0", Get<DataGridView>("PAEdataGridView").Rows[0].Cells[2].Value);
            }
            finally
            {
                emulator.Kill();
                emulator.WaitForExit();
            }
        }

        /// <summary>
        /// Expected display: ID 0x2A on the ID label, Config_ID 0x1B in input row 0, DriveEMU 0x02
        /// as "02" in row 4.
        /// </summary>
        ProzessabbildA_Compact_Typ CompactImage()
        {
            ProzessabbildA_Compact_Typ pi = Zeroed<ProzessabbildA_Compact_Typ>();
            pi.ID = 0x2A;
            pi.Ticker = 7;
            pi.PAE.Config_ID = 0x1B;
            pi.PAE.DriveEMU = 0x02;
            return pi;
        }

        [Fact]
        public void ViewFollowsTheTabAndShowsDashesWithoutConnectionOrData()
        {
            Set("PI_Compact", CompactImage());
            DataGridView inputs = Get<DataGridView>("PAEdataGridView");
            // The grid updates later, not on assignment, so the test waits for the value.
            EmulatorProcess.WaitFor(() => "1B".Equals(inputs.Rows[0].Cells[2].Value));
            Assert.EndsWith("2A", Get<Label>("PIIDlabel").Text);
            Assert.Equal("02", inputs.Rows[4].Cells[2].Value);
            // Without a connection every value cell shows "-".
            connection.Connection_State = DynEnums.ValueOf("Connect_State.Disconnected");
            EmulatorProcess.WaitFor(() => "-".Equals(inputs.Rows[0].Cells[2].Value));
            Assert.Equal("-", inputs.Rows[0].Cells[2].Value);

            connection.Connection_State = DynEnums.ValueOf("Connect_State.Connected");
            // With no system info loaded the info grid must show "-". "old" is written first so
            // the wait sees the control overwrite it.
            Set("SI_Compact", null);
            TabControl tabs = Get<TabControl>("DiagtabControl");
            tabs.Focus();
            tabs.SelectedTab = Get<TabPage>("SystemInfotabPage");
            Application.DoEvents();
            Assert.Equal("SystemInfo", Get<object>("DisplayMode").ToString());
            DataGridView info = Get<DataGridView>("SystemInfodataGridView");
            info.Rows[0].Cells[1].Value = "old";
            EmulatorProcess.WaitFor(() => "-".Equals(info.Rows[0].Cells[1].Value));
            Assert.Equal("-", info.Rows[0].Cells[1].Value);
        }

        [Fact]
        public void AnotherDeviceTypeRebuildsTheTables()
        {
            DataGridView inputs = Get<DataGridView>("PAEdataGridView");
            int compactRows = inputs.Rows.Count;
            connection.ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Modular");
            // InitCase follows the device type once the tables have been rebuilt. Modular has a
            // different row count, and its rows are numbered from 1.
            EmulatorProcess.WaitFor(() => control.InitCase == connection.ConnectedDeviceType);
            Assert.Equal(connection.ConnectedDeviceType, control.InitCase);
            Assert.NotEqual(compactRows, inputs.Rows.Count);
            Assert.Equal(1, inputs.Rows[0].Cells[0].Value);
        }

        class Listener : FunctionBlockEvent
        {
            public readonly Dictionary<string, short> Values = new Dictionary<string, short>();
            public void OnValueReceive(FunctionBlockStruct Block) { Values[Block.SymbolAddress] = Block.Value; }
            public void OnSelectBlock(FunctionBlockStruct Block) { }
        }

        [Fact]
        public void FunctionBlocksGetTheirBitsFromThePlainCompactImage()
        {
            Listener listener = new Listener();
            control.BlockValueAddListener(listener);
            control.ActivateFunctionBlock();
            // DriveEMU is 0x02 (binary 10), so EMU.2 reads 1 and EMU.1 reads 0.
            control.AddFunctionBlock(new FunctionBlockStruct { BlockID = 1, SymbolAddress = "EMU.2", pCnctr = 1, Value = -1 });
            control.AddFunctionBlock(new FunctionBlockStruct { BlockID = 2, SymbolAddress = "EMU.1", pCnctr = 2, Value = -1 });
            // The plain Compact image gives no value for this address. It is reported as -1,
            // replacing the initial 5.
            control.AddFunctionBlock(new FunctionBlockStruct { BlockID = 3, SymbolAddress = "SMMC0.1", pCnctr = 3, Value = 5 });
            Set("PI_Compact", CompactImage());
            Get<TabControl>("DiagtabControl").Focus();
            Get<TabControl>("DiagtabControl").SelectedTab = Get<TabPage>("FunctionBlocktabPage");
            EmulatorProcess.WaitFor(() => listener.Values.Count == 3);
            Assert.Equal(1, listener.Values["EMU.2"]);
            Assert.Equal(0, listener.Values["EMU.1"]);
            Assert.Equal(-1, listener.Values["SMMC0.1"]);
        }

        [Fact]
        public void FunctionBlocksOfAModular200FindTheirPlcTimerInTheProgramList()
        {
            connection.ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Modular200");
            // The device's program list holds PLC timer 5 (kind 0x13); its translated entry points
            // at bit 2 of the first byte after the image header.
            connection.AWL_SCP = new SMX100_PLC_TYP { Plc_len = 1, Awl = new[] { new SMXConfigPlcAwl_TYP { BitAdr = 0x13, PseudoAdr = 5 } } };
            connection.AWL_Trans_SCP = new SMX100_PLC_TYP { Plc_len = 1, Awl = new[] { new SMXConfigPlcAwl_TYP { BitAdr = 2, ByteAdr = 0 } } };
            ProzessabbildA_SCP_Typ pi = Zeroed<ProzessabbildA_SCP_Typ>();
            // 0x04 sets only bit 2, the bit the translated entry points at, so PLCT.5 must read 1.
            pi.PAE.ID = 0x04;
            Listener listener = new Listener();
            control.BlockValueAddListener(listener);
            control.ActivateFunctionBlock();
            control.AddFunctionBlock(new FunctionBlockStruct { BlockID = 1, SymbolAddress = "PLCT.5", pCnctr = 1, Value = -1 });
            Set("PI_SCP", pi);
            Get<TabControl>("DiagtabControl").Focus();
            Get<TabControl>("DiagtabControl").SelectedTab = Get<TabPage>("FunctionBlocktabPage");
            short value = 0;
            EmulatorProcess.WaitFor(() => listener.Values.TryGetValue("PLCT.5", out value) && value == 1);
            Assert.Equal(1, value);
        }
    }
}
