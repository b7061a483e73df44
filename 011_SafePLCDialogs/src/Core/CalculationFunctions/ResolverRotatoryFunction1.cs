/*
 * Needs exactly three doubles and returns the product of the first two, e.g. {2, 5, x} gives 10;
 * other counts return a boxed int 0.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class ResolverRotatoryFunction1 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            if (args.Count() != 3)
            {
                return 0;
            }

            var result = args[0] * args[1];
            return Result = result;
        }
    }
}
