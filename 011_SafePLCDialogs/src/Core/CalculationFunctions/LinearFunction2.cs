/*
 * Takes exactly five doubles and returns args[4] / (args[0]·π) times args[1], args[2] and args[3],
 * e.g. {2, 1, 1, 5, 2π} gives 5.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class LinearFunction2 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            // A wrong count yields a boxed int 0 and does not update Result.
            if (args.Count() != 5)
            {
                return 0;
            }

            var result = ( args[4] / ( args[0] * System.Math.PI )) * args[1] * args[2] * args[3];
            return Result = result;
        }
    }
}
