using System.Collections.Generic;

namespace Configuration
{
    // *************************************** C l a s s   CRCCalculator *********************************
    // Description    : -- checksums that the host's CRCFunction nodes call by name: the universal
    //                     CRCs over the struct named in "structName" with the polynomial in
    //                     "polynomial", and the TOC checksum over "Configuration.Data".
    // *************************************************************************************************
    public static class CRCCalculator
    {
        public static object UniversalCRC32(IDictionary<string, object> variables)
        {
            string polynomial = null;
            byte[] data = null;
            if (!RangeCalculator.GetValue("polynomial", variables, ref polynomial) || !RangeCalculator.GetValue("structName", variables, ref data))
                return null;
            return new CRC32(polynomial).Calculate(data);
        }

        public static object UniversalCRC16(IDictionary<string, object> variables)
        {
            string polynomial = null;
            byte[] data = null;
            if (!RangeCalculator.GetValue("polynomial", variables, ref polynomial) || !RangeCalculator.GetValue("structName", variables, ref data))
                return null;
            return new CRC16(polynomial).Calculate(data);
        }

        public static object CreateCRC_TOCSTRUCT(IDictionary<string, object> variables)
        {
            byte[] data = null;
            if (!RangeCalculator.GetValue("Configuration.Data", variables, ref data))
                return null;
            return (uint)TocExtractor.TocHead.CreateCRC_TOC(data, 0, data.Length);
        }
    } // class CRCCalculator
} // namespace Configuration
