/*
 * Passes its argument array straight back as the calculation result and leaves Result unset.
 */
namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class DcsFunction : IFunctionDCS
    {
        public object Result { get; private set; }

        public object Calculate(params object[] args)
        {
            return args;
        }
    }
}
