/*
 * Two calculator contracts, one taking doubles and one taking arbitrary objects; each returns a
 * boxed result and exposes Result.
 */
namespace SafePLCDialogs.Core.CalculationFunctions
{
    public interface IFunction
    {
        object Result { get; }
        object Calculate(params double[] args);
    }
    public interface IFunctionDCS
    {
        object Result { get; }
        object Calculate(params object[] args);
    }
}
