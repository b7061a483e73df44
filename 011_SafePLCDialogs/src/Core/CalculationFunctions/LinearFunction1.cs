/*
 * Computes args[4] / (args[0]·π) · args[1] · args[2] · args[3] from exactly five doubles, e.g. {1,
 * 2, 3, 4, π} gives 24.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class LinearFunction1 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            // Any other count returns a boxed int 0, not a double, and Result keeps its previous
            // value.
            if (args.Count() != 5)
            {
                return 0;
            }

            var result = ( args[4] / ( args[0] * System.Math.PI )) * args[1] * args[2] * args[3];
            return Result = result;
        }
    }
}
