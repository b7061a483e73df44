using System;
using System.Reflection;
using System.Windows.Forms;
using ConnectionClassLibrary;

namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl
    {
        /// <summary>
        /// One bit of a value, 0 or 1. The bit number counts within the value's width, so bit 9 of
        /// a byte is bit 1 of that byte.
        /// </summary>
        private short GetBitValue(byte value, int bit)
        {
            return (short)((value >> (bit % 8)) & 1);
        }

        private short GetBitValue(ushort value, int bit)
        {
            return (short)((value >> (bit % 16)) & 1);
        }

        /// <summary>
        /// One bit of a buffer, counted from bit 0 of the first byte. Returns -1 past the end.
        /// </summary>
        private short GetBitValue(byte[] buffer, int bit)
        {
            if (buffer == null || bit < 0 || bit / 8 >= buffer.Length)
                return -1;
            return GetBitValue(buffer[bit / 8], bit % 8);
        }

        /// <summary>
        /// One bit of a structure, counted over its marshalled bytes.
        /// </summary>
        private short GetBitValue(object structure, int bit)
        {
            return GetBitValue(StructureToByteArray(structure), bit);
        }

        /// <summary>
        /// The plain compact image holds the same operands as the extended one, without the SMMC
        /// bytes: the shared fields are copied into an extended image and read there.
        /// </summary>
        private short GetValue_Compact(string VarName, short VarValue, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ PI)
        {
            if (VarName.StartsWith("SMMC"))
                return -1;
            ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ_EX EX = new ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ_EX();
            EX.PAE = CopyFields(PI.PAE, new ConnectionClassLibrary.ConnectionConfig.PAE_A_Compact_Typ_ex());
            EX.PAA = CopyFields(PI.PAA, new ConnectionClassLibrary.ConnectionConfig.PAA_A_Compact_Typ_ex());
            return GetValue_Compact(VarName, VarValue, EX);
        }

        private static T CopyFields<T>(object source, T target)
        {
            foreach (FieldInfo field in source.GetType().GetFields())
            {
                FieldInfo targetField = typeof(T).GetField(field.Name);
                if (targetField != null && targetField.FieldType == field.FieldType)
                    targetField.SetValue(target, field.GetValue(source));
            }
            return target;
        }
    }
}
