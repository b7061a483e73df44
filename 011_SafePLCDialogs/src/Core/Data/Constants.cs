/*
 * Exclusive upper bound for position cells, int.MaxValue minus one, so 2147483645 is the largest
 * accepted value.
 */
namespace SafePLCDialogs.Core.Data
{
    public static class Constants
    {
        public const int PositionsMaxValue = 2147483646;
    }
}
