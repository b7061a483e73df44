namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Checksums the configuration image shares with the device and its tools.
    /// </summary>
    static class LibraryFunctions
    {
        /// <summary>
        /// The TOC checksum over len bytes of data from start, the one the TOC readers check
        /// (TocExtractor's).
        /// </summary>
        public static int CreateCRC_TOC(byte[] data, int start, int len)
        {
            return global::TocExtractor.TocHead.CreateCRC_TOC(data, start, len);
        }
    }
}
