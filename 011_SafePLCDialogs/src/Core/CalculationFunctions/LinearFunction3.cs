/*
 * Needs exactly eight doubles and returns the product of the first two, e.g. {3, 4, …} gives 12;
 * other counts return a boxed int 0.
 */
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class LinearFunction3 : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            if (args.Count() != 8)
            {
                return 0;
            }

            var result = args[0] * args[1];
            return Result = result;
        }
    }
}
