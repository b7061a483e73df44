namespace SafePLCDialogs.Core.CalculationFunctions
{
    /// <summary>
    /// The methods that the calculation dialogs' ObjectDataProvider "Function" calls with its
    /// method parameters: first the values entered in the dialog, then the values the view model
    /// fills in at the end (the speed unit factor, the offset settings, the DCS settings). Each
    /// method hands its arguments on to its function, in order.
    /// </summary>
    public class CalculationFunctions
    {
        public static object CalcLinRes(double value1, double value2, double value3, double value4, double factor)
        {
            return new LinearFunction1().Calculate(value1, value2, value3, value4, factor);
        }

        public static object CalcLinRes2(double value1, double value2, double value3, double value4, double factor)
        {
            return new LinearFunction2().Calculate(value1, value2, value3, value4, factor);
        }

        public static object CalcLinRes3(double value1, double value2, double value3, double value4, double value5, double value6, double value7, double factor)
        {
            return new LinearFunction3().Calculate(value1, value2, value3, value4, value5, value6, value7, factor);
        }

        public static object CalcRotRes(double value1, double value2, double value3, double factor)
        {
            return new RotatoryFunction1().Calculate(value1, value2, value3, factor);
        }

        public static object CalcRotRes2(double value1, double value2, double value3, double factor)
        {
            return new RotatoryFunction2().Calculate(value1, value2, value3, factor);
        }

        public static object CalcRotRes3(double value1, double value2, double value3, double value4, double value5, double factor)
        {
            return new RotatoryFunction3().Calculate(value1, value2, value3, value4, value5, factor);
        }

        public static object CalcLinResResult(double value1, double value2, double value3, double factor)
        {
            return new ResolverLinearFunction1().Calculate(value1, value2, value3, factor);
        }

        public static object CalcRotResResult(double value1, double value2, double factor)
        {
            return new ResolverRotatoryFunction1().Calculate(value1, value2, factor);
        }

        /// <summary>
        /// The two entered positions, then factor, normalization, shift and section length.
        /// </summary>
        public static object CalcOffset(double value1, double value2, double factorPos, double normPos, double shiftPos, double sectionLength)
        {
            return new OffsetFunction().Calculate(value1, value2, factorPos, normPos, shiftPos, sectionLength);
        }

        public static object CalcDcs(params object[] settings)
        {
            return new DcsFunction().Calculate(settings);
        }
    }
}
