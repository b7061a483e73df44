/*
 * Turns six doubles into a rounded offset: a, b and e are each scaled by c·d1/2^d2, giving h3, h1
 * and h2. A power of two derived from h2 then decides whether h1−h3 is returned as is or raised by
 * 2^k+1; wrong counts return int 0.
 */
using System;
using System.Linq;

namespace SafePLCDialogs.Core.CalculationFunctions
{
    public class OffsetFunction : IFunction
    {
        public object Result { get; private set; }

        public object Calculate(params double[] args)
        {
            if (args.Count() != 6)
            {
                return 0;
            }

            double a = args[0];
            double b = args[1];
            double c = args[2];
            double d1 = args[3];
            double d2 = args[4];
            double e = args[5];

            double result;

            double h1 = b * c * d1;
            double p2 = Math.Pow(2, d2);
            h1 = h1 / p2;

            double h2 = e * c * d1;
            p2 = Math.Pow(2, d2);
            h2 = h2 / p2;

            double h3 = a * c * d1;
            p2 = Math.Pow(2, d2);
            h3 = h3 / p2;

            // k is log2(h2)+1 rounded through decimal, where midpoints go to even; h2 must be
            // positive, because otherwise the logarithm is infinite or NaN and Convert.ToDecimal
            // throws OverflowException.
            int k = Convert.ToInt32(Math.Round(Convert.ToDecimal(Math.Log10(h2) / Math.Log10(2)) + Convert.ToDecimal(1)));

            double d3 = Math.Pow(2, k);
            // Example a=30, b=4, c=1, d1=1, d2=0, e=8: h1=4, h2=8, h3=30, k=4, and 16−30+4=−10 <
            // 8, so the result is −9.
            if (d3 - h3 + h1 < h2)
            {
                result = d3 - h3 + h1 + 1;
            }
            else
            {
                result = h1 - h3;
            }

            return Math.Round(result, MidpointRounding.AwayFromZero);
        }
    }
}
