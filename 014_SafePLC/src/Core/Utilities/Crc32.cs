using System.Text;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// MSB-first CRC-32 with polynomial 0x04C11DB7, initial value 0 and no final XOR. The table is
    /// rebuilt on every call.
    /// </summary>
    class Crc32
    {

        static uint poly = 0x04c11db7;
        static uint _mask = 0xFFFFFFFF;

        /// <summary>
        /// Calculates the CRC-32 for a given string, using the same 
        /// algorithm of Common Algorithm dialog box at LORRITOR.
        /// </summary>
        public static string calculateCRC32(string moduleContent)
        {
            // Non-ASCII characters become '?' before hashing.
            byte[] bytes = Encoding.ASCII.GetBytes(moduleContent);
            uint calculatedCRC = Calculate(bytes);

            // Uppercase hex without leading zeros, e.g. 0x0000ABCD gives "#xABCD". Empty input
            // gives "#x0".
            return "#x" + calculatedCRC.ToString("X");
        }

        public static uint Calculate(byte[] buffer)
        {
            /* this is here to prevent stupid endian-ness 
             * problems, change the index shift appropriately */
            var table = CreateTable();
            uint crcvalue = 0x00000000;
            // A shift of 24 takes the top byte of the running value, which is XORed with the next
            // input byte.
            int idx = 24;
            idx = idx < 0 ? 0 : idx;
            for (int i = 0; i < buffer.Length; i++)
            {
                crcvalue = table[((crcvalue >> idx) ^ buffer[i]) & 0xFF] ^ (crcvalue << 8);

                crcvalue &= _mask;
            }

            return crcvalue;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (int idx = 0; idx < table.Length; idx++)
                table[idx] = CreateTableEntry(idx);
            return table;
        }

        private static uint CreateTableEntry(int index)
        {
            /* we'll start with an offset at the top of the ulong */
            uint ret = (uint)index;
            // The index goes into the top byte so that the 8 shifts process it high bit first.
            ret = ret << 24;

            uint msb = 0x80000000;

            for (int i = 0; i < 8; i++)
            {
                if ((ret & msb) != 0)
                {
                    ret = ((ret << 1) ^ poly);
                }
                else
                    ret = (ret << 1);
            }
            return ret & _mask;
        }

    }
}
