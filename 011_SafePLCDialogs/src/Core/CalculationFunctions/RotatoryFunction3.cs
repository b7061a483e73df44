/*
 * Takes exactly six doubles and returns (args[2]·args[3]·args[4]) / (args[0]·args[1]), e.g. {2, 3,
 * 4, 5, 6, x} gives 20; a zero divisor yields infinity or NaN, not an exception.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class RotatoryFunction3 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            if (args.Count() != 6)
            {
                return 0;
            }

            var result = ( args[2] * args[3] * args[4] ) / ( args[0] * args[1] );
            return Result = result;
        }
    }
}
