/*
 * Plain struct of three 16-bit short fields, laid out in declaration order.
 */
namespace SafePLC.Core.Utilities.Licensing
{
    public struct DNGINFO
    {
        public short LPT_Nr;
        public short LPT_Adr;
        public short DNG_Cnt;
    }
}
