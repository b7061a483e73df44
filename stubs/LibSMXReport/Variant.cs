// Stand-in for the report library LibSMXReport.dll (its value type): one value of a TOC field,
// read as a number or a flag.
using System;
using System.Globalization;

namespace LibSMXReport.Handler.Tools
{
    public class Variant
    {
        private readonly object _value;

        public Variant(byte value) { _value = value; }
        public Variant(short value) { _value = value; }
        public Variant(ushort value) { _value = value; }
        public Variant(float value) { _value = value; }
        public Variant(int value) { _value = value; }
        public Variant(uint value) { _value = value; }
        public Variant(long value) { _value = value; }
        public Variant(ulong value) { _value = value; }
        public Variant(string value) { _value = value; }

        /// <summary>The value as a number; text that is no number gives 0.</summary>
        public double ToDouble()
        {
            string s = _value as string;
            if (s == null) return Convert.ToDouble(_value, CultureInfo.InvariantCulture);
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public bool ToBool()
        {
            return ToDouble() != 0;
        }
    }
}
