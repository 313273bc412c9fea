namespace Skilful
{
    /// <summary>
    /// One price bar of the series that TAmodel walks.
    /// </summary>
    public class Bar
    {
        public decimal[] d = new decimal[6]; // date YYYYMMDD, time hhmmss, open, high, low, close
        public int i;       // the bar's index in the series
        /// <summary>
        /// Packed values that getIndex hands back: bit 0 the extreme side, bits 1-4 the extreme
        /// codes (the high's code in their upper two bits, the low's in the lower two), bits 5-12
        /// the frame on which the bar is a reper and bit 13 the trend direction on that frame.
        /// </summary>
        public int index;

        public Bar(int i, decimal date, decimal time, decimal open, decimal high, decimal low, decimal close, int side, int codes, int frame, int trend)
        {
            this.i = i;
            d[0] = date;
            d[1] = time;
            d[2] = open;
            d[3] = high;
            d[4] = low;
            d[5] = close;
            index = (side & 1) | ((codes & 15) << 1) | ((frame & 255) << 5) | ((trend & 1) << 13);
        }

        public void getIndex(out int side, out int codes, out int frame, out int trend)
        {
            side = index & 1;
            codes = (index >> 1) & 15;
            frame = (index >> 5) & 255;
            trend = (index >> 13) & 1;
        }
    }
}
