/*
 * Computes a 32-bit CRC over the ASCII bytes of a module's text and returns it as "#x" plus
 * uppercase hex without leading zeros, the form a Module's Crc32 attribute takes. The table is
 * rebuilt on every call, bits are taken most significant first, the register starts at 0 and the
 * result gets no final inversion.
 */
using System.Text;

namespace LORRITORMergeTool
{
    class Crc32
    {
        const uint poly = 0x04C11DB7;

        public static string calculateCRC32(string moduleContent)
        {
            return "#x" + Crc32.Calculate(Encoding.ASCII.GetBytes(moduleContent)).ToString("X"); ;
        }


        static readonly uint _mask = 0xFFFFFFFF;

        public static uint Calculate(byte[] buffer)
        {
            uint[] table = CreateTable();
            uint crc = 0;
            int current = 24;
            current = (current < 0 ? 0 : current);
            foreach (var octet in buffer)
            {
                crc = table[(((crc >> current) ^ octet)) & 0xFF] ^ (crc << 8);
                crc &= _mask;
            }

            return crc;
        }

        private static uint[] CreateTable()
        {
            var result = new uint[256];

            for (var i = 0; i < result.Length; i++)
            {
                result[i] = CreateTableEntry(i);
            }

            return result;
        }

        /// <summary>
        /// Entry 1 starts as 0x01000000 and reaches 0x80000000 after seven shifts; the eighth shift
        /// carries out the top bit, so table[1] equals poly.
        /// </summary>
        private static uint CreateTableEntry(int index)
        {
            uint entry = (uint)index;
            entry = entry << 24;

            uint firstBitMask = 0x80000000;

            for (var i = 0u; i < 8; i++)
            {
                if ((entry & firstBitMask) != 0)
                {
                    entry = (entry << 1) ^ poly;
                }
                else
                {
                    entry = entry << 1;
                }
            }

            return entry & _mask;
        }
    }
}
