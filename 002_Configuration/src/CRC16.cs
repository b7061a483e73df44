/*
 * Computes a 16-bit CRC over a byte array with a 256-entry lookup table, processing bits most
 * significant first, starting from 0 and applying no final XOR or reflection. The polynomial comes
 * from hex text given to the public constructor, and Calculate rebuilds the table from it on every
 * call.
 */
using System;
using System.Security.Cryptography;

namespace Configuration
{
    // *************************************** C l a s s   CRC16 ******************************************

    class CRC16
    {
        //
        //  Table-driven CRC computing
        //
        private ushort poly = 0x4EAB; 

        public CRC16(string polynomial){
            // Parses the text as base 16, so "1021" gives 0x1021; text that isn't hex or exceeds
            // 0xFFFF throws from Convert.
            poly = Convert.ToUInt16(polynomial, 16);
        }
        private CRC16(ushort polynom)
        {
            poly = polynom;
        } // CRC16

        private ushort _mask = 0xffff; // Size of polynom

        public uint Calculate (byte[] buffer)
        {
            ushort[] tbl = CreateTable ();
            ushort rem = 0;
            int remByte = 8;
            remByte = (remByte < 0) ? 0 : remByte;
            for (int i = 0; i< buffer.Length; i++) {
                // The index is the remainder's high byte XORed with the next input byte; for an
                // empty buffer the loop is skipped and 0 is returned.
                rem = (ushort)(tbl [((rem >> remByte) ^ buffer [i]) & 0xff] ^ (rem << 8));
                rem = (ushort)(rem & _mask);
            }
            return (uint)rem;
        } // Calculate

        private ushort[] CreateTable ()
        {
            ushort[] table = new ushort[256];
            for (int i = 0; i< table.Length; i++) {
                table [i] = CreateTableEntry (i);
            }
            return table;
        } // CreateTable
      
        private ushort CreateTableEntry (int index)
        {
            ushort r = (ushort)index;
            r <<= 8;
            ushort mask = 0x8000;
            for (int i = 0; i<8; i++) {
                if ((r & mask) != 0) {
                    r = (ushort)((r << 1) ^ poly);
                } else {
                    r <<= 1;
                }
            }
            return (ushort)(r & _mask);
        } // CreateTableEntry
    } //class CRC16
} // Configuration
