namespace IxbeNor.SafePmt.Compiler.Utilities
{
    /// <summary>
    /// Checksums of the PMT compiler.
    /// </summary>
    public static class Crc
    {
        /// <summary>
        /// The TOC checksum over length bytes from start; the same one the TOC writer and readers use.
        /// </summary>
        public static int CalculateTocCrc(byte[] data, int start, int length)
        {
            return TocExtractor.TocHead.CreateCRC_TOC(data, start, length);
        }
    }
}
