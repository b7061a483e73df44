using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;
using Xunit;

namespace ConnectionClassLibrary.Tests
{
    public class SetupAndDataTests
    {
        static SetupAndDataTests()
        {
            Assert.Equal("", Definitions.Error);
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void SettingsDialogStoresTheMediumAndRefusesAWrongAddress()
        {
            var messages = new List<string>();
            EventHandler<DiMessageHelper.MessageData> onMessage = (s, e) => messages.Add(e.Text);
            DiMessageHelper.ShowMessageRequest += onMessage;
            var connect = new ConnectClass(null, false);
            var form = new SetupForm(connect);
            try
            {
                connect.Connection_Media = DynEnums.ValueOf("Connect_Media.Serial");
                form.Show();
                Assert.Equal(DynEnums.ValueOf("Connect_State.Configure"), connect.Connection_State);

                Field<RadioButton>(form, "TCPradio").Checked = true;
                Field<TextBox>(form, "IPtextBox").Text = "300.1.2.3";
                Field<Button>(form, "OKbutton").PerformClick();
                Assert.Equal(new[] { "IP address is not valid." }, messages);
                Assert.Equal(DynEnums.ValueOf("Connect_Media.Serial"), connect.Connection_Media);

                Field<TextBox>(form, "IPtextBox").Text = "127.0.0.1";
                Field<TextBox>(form, "PorttextBox").Text = "5020";
                Field<Button>(form, "OKbutton").PerformClick();
                Assert.Equal(DynEnums.ValueOf("Connect_Media.TCP"), connect.Connection_Media);
                Assert.Equal("127.0.0.1", connect.IP);
                Assert.Equal(5020, connect.EthernetPort);
                Assert.False(connect.IsEmulatorChecked);
                Assert.Equal(DynEnums.ValueOf("Connect_State.Disconnected"), connect.Connection_State);
            }
            finally
            {
                DiMessageHelper.ShowMessageRequest -= onMessage;
                form.Dispose();
                connect.Flush();
            }
        }

        [Fact]
        public void DcsAnswerKeepsTheBlockCounterApartFromTheAck()
        {
            var frame = new byte[32];
            frame[1] = 5;
            frame[2] = 0x41;
            var response = new ConnectionConfig.RecievePacket();
            var connect = new ConnectClass(null, false);
            connect.ConvertReceive_DCS_Packet(frame, ref response);
            connect.Flush();
            Assert.Equal(5, response.Packet_Counter);
            Assert.Equal(0x41, response.CommandAck);
        }

        /// <summary>
        /// Commands and acks travel as one byte: every command that an ack table answers must be
        /// a byte, and so must its ack, or the reply can never be matched.
        /// </summary>
        [Fact]
        public void EveryAckTableEntryAndUploadStepIsAByteCode()
        {
            string[] tables = { "Command_Ack_Compact", "Command_Ack_Modular", "Command_Ack_SCP", "Command_Ack_DCS" };
            foreach (string table in tables)
            {
                DynDict dict = DynDicts.FindDynDict(table, null);
                Assert.NotEmpty(dict);
                foreach (var entry in dict)
                {
                    Assert.InRange(entry.Key, 1, 255);
                    Assert.InRange(entry.Value[0], 1, 255);
                }
            }
            int compact = DynEnums.ValueOf("Connected_Device_Type.Compact");
            Assert.Equal(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE_ACK"), ConnectionConfig.Command_Ack(DynEnums.ValueOf("Command_Code.SYSTEM_IDLE"), compact, null));
            foreach (int upload in DynDicts.FindDynDict("Upload_Sequence", null).Keys)
            {
                for (int step = 0; step < 3; step++)
                {
                    Assert.InRange(DynDicts.ValueOf(null, "Upload_Sequence", upload, step), 1, 255);
                }
            }
        }
    }
}
