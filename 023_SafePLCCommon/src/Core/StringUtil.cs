namespace SafePLC.Core
{
    public static class StringUtil
    {
        /// <summary>
        /// Ordinal search for value in source: the index of the first match, or -1.
        /// </summary>
        public static int IndexOfEx(string source, string value)
        {
            return source.IndexOf(value, System.StringComparison.Ordinal);
        }
    }
}
