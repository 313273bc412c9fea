using System;

namespace Skilful
{
    public static class GlobalMembersTAmodel
    {
        /// <summary>
        /// The text that TAmodel.getStatus fills.
        /// </summary>
        public static string tmp;
        /// <summary>
        /// Status labels: 0 the trend touch, 1-3 bits 7-9, 4 bits 1-5, 6 and 7 X13 and X24.
        /// </summary>
        public static string[] msg = { "TCH", "B7", "B8", "B9", "B15", "B10", "X13", "X24" };
        public static int b_7 = 7;      // the shortest first span, in bars
        public static int b_3 = 3;      // the shortest second and third spans, in bars

        public static int round(decimal x)
        {
            return (int)Math.Round(x, MidpointRounding.AwayFromZero);
        }

        public static decimal round(decimal x, int digits)
        {
            return Math.Round(x, digits, MidpointRounding.AwayFromZero);
        }
    }
}
