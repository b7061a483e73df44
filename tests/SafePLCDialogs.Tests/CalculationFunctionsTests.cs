using System;
using SafePLCDialogs.Core.CalculationFunctions;
using Xunit;

namespace SafePLCDialogs.Tests
{
    // The dialogs' "Function" providers call these methods with the entered values and, last, the
    // values their view models fill in; the windows themselves are WPF and do not run under Mono.
    public class CalculationFunctionsTests
    {
        [Fact]
        public void ResolutionIsComputedFromTheEnteredValuesAndTheSpeedUnitFactor()
        {
            Assert.Equal(1000 / (10 * Math.PI) * 2, (double)CalculationFunctions.CalcLinRes(10, 2, 1, 1, 1000), 9);
            Assert.Equal(12.0, CalculationFunctions.CalcRotRes3(2, 5, 3, 4, 10, 1));
            Assert.Equal(24.0, CalculationFunctions.CalcRotRes(2, 3, 4, 1000));
        }

        [Fact]
        public void ResolverResolutionIsComputed()
        {
            Assert.Equal(1 / Math.PI * 4 * 2, (double)CalculationFunctions.CalcLinResResult(1, 4, 2, 1), 9);
            Assert.Equal(6.0, CalculationFunctions.CalcRotResResult(2, 3, 1));
        }

        [Fact]
        public void OffsetWrapsAroundTheSectionLength()
        {
            // factor 1, normalization 1, shift 0: below the wrap the offset is position 2 - position 1
            Assert.Equal(-50.0, CalculationFunctions.CalcOffset(100, 50, 1, 1, 0, 1000));
            // with a short section the next power of two is passed and one is added
            Assert.Equal(-33.0, CalculationFunctions.CalcOffset(100, 50, 1, 1, 0, 10));
            // the shift divides by 2^shift before rounding
            Assert.Equal(-25.0, CalculationFunctions.CalcOffset(100, 50, 1, 1, 1, 1000));
        }
    }
}
