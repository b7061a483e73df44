namespace SafePLC.Core.Utilities
{
    public static partial class Crypting
    {
        /// <summary>
        /// Key of FastXorCrypting2.Encrypt. No key ships with the program: the host that uses the
        /// encryption sets it.
        /// </summary>
        public static string CryptingKey { get; set; }
    }
}
