/*
 * Computes args[3] / (args[0]·π) · args[1] · args[2] from exactly four doubles, e.g. {1, 2, 3, π}
 * gives 6; other counts return int 0 without touching Result.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class ResolverLinearFunction1 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            if (args.Count() != 4)
            {
                return 0;
            }

            var result = ( args[3] / ( args[0] * System.Math.PI )) * args[1] * args[2];
            return Result = result;
        }
    }
}
