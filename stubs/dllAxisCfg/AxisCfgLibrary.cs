// Stand-in for the native axis configuration library dllAxisCfg.dll, which is not part of the
// sources. It hands on to the managed axis configuration table of the Configuration part: which
// encoders each axis configuration ID combines, and per encoder type its name and parameters.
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

        /// <summary>
        /// Name and parameters of an encoder type: the resolution, between 1 and the default
        /// resolution of the type; a type without encoder (eNC) has none.
        /// </summary>
        public static string GetParameterTable(int encoder, out ParameterRecord[] records)
        {
            EncCfg.ENCTYP type = (EncCfg.ENCTYP)encoder;
            if (type == EncCfg.ENCTYP.eNC)
            {
                records = new ParameterRecord[0];
            }
            else
            {
                EncCfg cfg = new EncCfg();
                cfg.SetEncoder(type);
                records = new[] { new ParameterRecord { Name = "Resolution", Visible = true, Min = 1, Max = cfg.GetDefaultResolution() } };
            }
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
