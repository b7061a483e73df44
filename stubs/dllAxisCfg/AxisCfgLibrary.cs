// Stand-in for the native axis configuration library dllAxisCfg.dll, which is not part of the
// sources. It hands on to the managed axis configuration table of the Configuration part: which
// encoders each axis configuration ID combines, and per encoder type its name and the parameters
// that the part's range check gives for it.
using System;
using System.Collections.Generic;
using System.Text;
using Configuration;

namespace dllAxisCfg
{
    public static class AxisCfgLibrary
    {
        public const string Version = "AxisCfg stand-in 1.0";

        public struct Combination
        {
            public int AxisCfgId;
            public int EncoderA;
            public int EncoderB;
        }

        public struct ParameterRecord
        {
            public string Name;
            public bool Visible;
            public double Min;
            public double Max;
        }

        /// <summary>The encoder combinations of all axis configuration IDs; 1 = read.</summary>
        public static int GetEncCombinationTable(out Combination[] combinations)
        {
            List<Combination> list = new List<Combination>();
            foreach (AxisID_Table.AXISCFGRECORD_TYP r in AxisID_Table.safePLC_AxisCfgIdTable)
                list.Add(new Combination { AxisCfgId = r.id, EncoderA = (int)r.typEncoderA, EncoderB = (int)r.typEncoderB });
            combinations = list.ToArray();
            return 1;
        }

        // The parameters of an encoder that the range check of the Configuration part knows: its
        // resolution and offset checks (function codes 4 and 5).
        static readonly KeyValuePair<string, int>[] EncoderChecks = { new KeyValuePair<string, int>("Resolution", 4), new KeyValuePair<string, int>("Offset", 5) };

        // The largest resolution the range check allows when an encoder states none.
        const double MaxResolution = 2000000;

        /// <summary>
        /// Name and parameters of an encoder type: the encoder parameters of the range check, with
        /// the limits it gives on the first axis configuration that has this encoder; a type
        /// without encoder (eNC), or that no configuration has, has none.
        /// </summary>
        public static string GetParameterTable(int encoder, out ParameterRecord[] records)
        {
            EncCfg.ENCTYP type = (EncCfg.ENCTYP)encoder;
            List<ParameterRecord> list = new List<ParameterRecord>();
            foreach (AxisID_Table.AXISCFGRECORD_TYP r in AxisID_Table.safePLC_AxisCfgIdTable)
            {
                if (type == EncCfg.ENCTYP.eNC || (r.typEncoderA != type && r.typEncoderB != type))
                    continue;
                smx_cfg.SMXConfigPeripherie_TYP axes = new smx_cfg.SMXConfigPeripherie_TYP();
                axes.Initialize();
                axes.Axis[0].AxisCfgId = (short)r.id;
                foreach (KeyValuePair<string, int> check in EncoderChecks)
                {
                    SMXDeviceInterface_Conf.Config.Range_typ range = new SMXDeviceInterface_Conf.Config.Range_typ();
                    int norm = 0;
                    RangeCheckerWrapper.dllsp100NormCheck(new Dictionary<string, object>(), check.Value, ref axes, 0, ref range, ref norm, 0.008, 0, 0, MaxResolution, false);
                    list.Add(new ParameterRecord { Name = check.Key, Visible = true, Min = range.min, Max = range.max });
                }
                break;
            }
            records = list.ToArray();
            return Enum.IsDefined(typeof(EncCfg.ENCTYP), type) ? type.ToString().TrimStart('e') : "Unknown";
        }

        /// <summary>Writes the zero-terminated version text into the buffer; returns its length.</summary>
        public static int dllAxisCfgGetVersionKey(byte[] charBuff, int sizeOfBuffer)
        {
            byte[] text = Encoding.ASCII.GetBytes(Version);
            int n = Math.Min(text.Length, sizeOfBuffer - 1);
            Array.Copy(text, charBuff, n);
            charBuff[n] = 0;
            return n;
        }
    }
}
