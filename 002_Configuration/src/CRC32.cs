/*
 * Computes a 32-bit CRC the same way as the 16-bit version: table-driven, most significant bit
 * first, initial value 0, with no final XOR or reflection. The public constructor parses the
 * polynomial from hex text, and Calculate rebuilds the 256-entry table on every call.
 */
using System;
using System.Security.Cryptography;

namespace Configuration
{
    // *************************************** C l a s s   CRC32 ******************************************

    class CRC32
    {
        private bool error = false;
        //
        //  Table-driven CRC computing
        //
        private uint poly = 0x04C11DB7; 

        public CRC32(string polynomial){
            try{
                poly = Convert.ToUInt32(polynomial, 16);
            }catch(Exception){
                // A parse failure is recorded instead of thrown, and Calculate then returns 0 for
                // any input. An empty buffer also yields 0, so a result of 0 alone can't tell the
                // two cases apart.
                error = true;
            }
        }
        private CRC32(uint polynom)
        {
            poly = polynom;
        } // CRC32

        private uint _mask = 0xFFFFFFFF; // Size of polynom

        public uint Calculate (byte[] buffer)
        {
            if (error)
                return 0;
            uint[] tbl = CreateTable ();
            uint rem = 0;
            int remByte = 24;
            remByte = (remByte < 0) ? 0 : remByte;
            for (int i = 0; i< buffer.Length; i++) {
                rem = tbl [((rem >> remByte) ^ buffer [i]) & 0xff] ^ (rem << 8);
                rem = rem & _mask;
            }
            return rem;
        } // Calculate

        private uint[] CreateTable ()
        {
            uint[] table = new uint[256];
            for (int i = 0; i< table.Length; i++) {
                table [i] = CreateTableEntry (i);
            }
            return table;
        } // CreateTable
      
        private uint CreateTableEntry (int index)
        {
            uint r = (uint)index;
            // Moves the index byte into the top 8 bits so the eight shifts below divide it by the
            // polynomial; bits shifted past bit 31 drop off because uint shifts discard them.
            r <<= 24;
            uint mask = 0x80000000;
            for (int i = 0; i<8; i++) {
                if ((r & mask) != 0) {
                    r = (r << 1) ^ poly;
                } else {
                    r <<= 1;
                }
            }
            return r & _mask;
        } // CreateTableEntry
    } //class CRC32
} // Configuration
