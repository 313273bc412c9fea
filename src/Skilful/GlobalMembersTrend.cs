namespace Skilful
{
    public static class GlobalMembersTrend
    {
        /// <summary>
        /// The largest and smallest fr - frep that TAmodel.checkRepersFrame accepts.
        /// </summary>
        public static int max_fr_diff = 1;
        public static int min_fr_diff = -1;
        /// <summary>
        /// Bit 1 and bit 0 switch the two length tests of TAmodel.checkBars on.
        /// </summary>
        public static int chkbars = 3;
    }
}
