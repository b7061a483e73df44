/*
 * With exactly four doubles it multiplies the first three, so {1, 5, 6, x} gives 30; any other
 * count returns int 0 and leaves Result alone.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class RotatoryFunction2 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            if (args.Count() != 4)
            {
                return 0;
            }

            var result = args[0] * args[1] * args[2];
            return Result = result;
        }
    }
}
