/*
 * Tracks one wave-pattern model over a list of bars. It keeps up to six price levels R with their
 * bar indices N, a trend line aT/bT, a second line aG/bG and a packed status word. A model is
 * built from a starting bar or copied from an earlier model. After that, update is called bar by
 * bar: it reads the wave number from status bits 19-21, moves or clears levels and steps that
 * number up or down, while check runs a lighter form of the same breakout and touch tests. From
 * the fourth level on, findTangent and getTargets derive the crossing bar CT and the levels in
 * Targ. Once MASK_CLOSED is set, update and check change nothing; MASK_EMPTY only marks the model
 * and does not stop updates.
 */
using System.Collections.Generic;
using System.IO;

namespace Skilful
{
    /// <summary>
    /// All state lives in public fields, and each array has six slots, indexed 0 to 5 throughout.
    /// </summary>
    public class TAmodel
    {
        /// <summary>
        /// The status word packs flags and a counter: bit 0 touch, bit 1 suppresses the touch-based
        /// Targ[0], bit 10 closed, bits 11 and 12 the X13 and X24 overlaps, bit 13 reflected
        /// targets, bits 19-21 the wave number, bit 22 direction, bit 23 origin, bits 29 and 30 MDR
        /// and ATR (MASK_PREDICT is both), bit 31 empty. Adding or subtracting WAVE_STEP moves the
        /// wave number by one without touching other bits.
        /// </summary>
        private const uint MASK_TOUCH = 1u;              // касание тренда
        private const uint MASK_41_ONLYATR = 2u;
        private const uint MASK_CLOSED = 1024u;          // модель завершена
        private const uint MASK_X13 = 2048u;
        private const uint MASK_X24 = 4096u;
        private const uint MASK_10R_MODIFY = 8192u;
        private const uint WAVE_STEP = 524288u;          // шаг номера полуволны (бит 19)
        private const uint MASK_WAVE = 7u;               // номер полуволны после сдвига на 19
        private const uint MASK_DIR_DOWN = 4194304u;
        private const uint MASK_ORIGIN = 8388608u;
        private const uint MASK_MDR = 536870912u;
        private const uint MASK_ATR = 1073741824u;
        private const uint MASK_PREDICT = 1610612736u;
        private const uint MASK_EMPTY = 2147483648u;     // пустая модель
        /// <summary>
        /// These masks apply to the second value returned by Bar.getIndex. Bits 2-3, shifted down
        /// by 2, give R_bar and bits 0-1 give R_trd, each in 0..3. The code branches on whether
        /// each is zero or above 1.
        /// </summary>
        private const int MASK_R = 12;
        private const int MASK_TREND = 3;

        /// <summary>
        /// Wave numbers 1 to 5 that update and check switch on, taken as (status &gt;&gt; 19) &amp;
        /// MASK_WAVE. A value of 0, 6 or 7 matches no case, so the bar leaves the model unchanged.
        /// </summary>
        private const uint STATUS_MDR_1_DOWN = 1;
        private const uint STATUS_MDR_2_DOWN = 2;
        private const uint STATUS_MDR_3_DOWN = 3;
        private const uint STATUS_MDR_4_DOWN = 4;
        private const uint STATUS_1ST_OVERHEIGHT = 5;

        /// <summary>
        /// Values of newModelFlag. 0 means no follow-up model. 1 is set in wave 4 when a bar beyond
        /// R[3] also passes the aG line at N[3], 3 when wave 4 closes on a touch, and 4 when wave 5
        /// closes on a touch. The copy constructor picks its branch by these values.
        /// </summary>
        private const short MODEL_old_format = 0;
        private const short MODEL_NEW_3RD_HEIGHT_1st_mdl = 1;
        private const short MODEL_NEW_3RD_HEIGHT_3rd_mdl = 3;
        private const short MODEL_NEW_3RD_HEIGHT_4th_mdl = 4;

        /// <summary>
        /// Bound of bar N1_tan, stored by update right after findTangent returns N1_tan: d[3] when
        /// the direction bit is set, d[4] when it is clear.
        /// </summary>
        public decimal R1_tan;
        /// <summary>
        /// Most extreme wave-1 level seen so far, with its bar in N1: the highest with the
        /// direction bit set, the lowest otherwise. update writes it back into R[1] and N[1] after
        /// an R[2] candidate, and moves a rejected R[3] into it when that R[3] lies further out.
        /// </summary>
        public decimal R1;
        /// <summary>
        /// Reference level for accepting R[2]. It is reset to R1 each time R1 moves and replaced by
        /// each accepted R[2]. A candidate that does not go past it makes update step back one
        /// wave.
        /// </summary>
        public decimal min24;
        public int N1;
        public int N4;
        public int N1_tan;
        /// <summary>
        /// Bar index where the trend line aT/bT meets a second line, rounded by
        /// GlobalMembersTAmodel.round. findTangent sets it against its first candidate line;
        /// getTargets sets it against aG/bG, or to 0 when the slopes are equal. update marks the
        /// model empty when CT falls after N[1] and at or before N[3].
        /// </summary>
        public int CT;
        /// <summary>
        /// Bar index of the latest trend touch. FT keeps the bar of the first touch and is set
        /// together with first_touch, only while that value is 0.
        /// </summary>
        public int TT;
        public int FT;
        /// <summary>
        /// Bar index where price first went beyond R[3] in wave 4. update sets it only while it is
        /// 0, check sets it whenever that happens, and print shows it relative to N[0].
        /// </summary>
        public int T5;
        /// <summary>
        /// First R[3] value stored by update, with its bar in N4. It is filled only while R4 is 0
        /// and is zeroed when the tangent scan rejects R[3], so the next accepted R[3] fills it
        /// again. It is a separate field from R[4].
        /// </summary>
        public decimal R4;
        /// <summary>
        /// Trend value at the latest touch, set by check in waves 4 and 5 and by update in wave 5.
        /// When it is nonzero, getTargets combines it with first_touch and R[4] to place Targ[0].
        /// </summary>
        public decimal last_touch;
        public decimal first_touch;
        public short newModelFlag;
        /// <summary>
        /// newN3 and newR3 hold the bar index and the d[3] or d[4] value of the bar that set
        /// newModelFlag to MODEL_NEW_3RD_HEIGHT_1st_mdl.
        /// </summary>
        public int newN3;
        public decimal newR3;
        public decimal aT;		// a trend
        public decimal bT;		// b trend
        public decimal aG;		// поворот горизонталь
        public decimal bG;
        public decimal aGT;		// горизонталь от тренда
        public decimal bGT;
        public uint status;		// статус модели
        public int beautiful;		// цветовая раскраска
        public int fr;		// номер фрейма начала построения
        public int col;		// рисовать модель или нет
        public decimal[] R = new decimal[6]; // ценовые уровни: 0 - начало отрезка, 1-2 - первая волна, 3 - поворот, 4 - у старого формата - реакция на 14 полуволне, у нового формата - обновление максимума третьей полуволны на пятой полуволне,  5 - точка максимума для реакции на разворот
        public int[] N = new int[6]; // массив индексов баров волн (для R)
        public int[] rep = new int[6]; // номера реперов ценовых уровней
        /// <summary>
        /// Returns 1 when fr - frep lies within GlobalMembersTrend.min_fr_diff..max_fr_diff
        /// inclusive, else 0. For example, fr 6 and frep 4 give 2, which is accepted only if
        /// min_fr_diff &lt;= 2 &lt;= max_fr_diff.
        /// </summary>
        public int checkRepersFrame(int frep, int cas)
        {
            int a = 1;

            if (fr - frep > GlobalMembersTrend.max_fr_diff)
                a = 0;
            if (fr - frep < GlobalMembersTrend.min_fr_diff)
                a = 0;


            return a;
        }
        public decimal[] Targ = new decimal[6]; // целевые уровни

        public void makeFrames(ref List<Mesh> mesh, ref List<Bar> map, int i, int f)
        {
        }

        /// <summary>
        /// Maps a row slot to a label from GlobalMembersTAmodel.msg. Slots 1-5 test status bit i
        /// and all use msg[4]; slots 7-9 test bit i and use msg[1..3]; slots 11-12 test bit i and
        /// use msg[6..7]. Any other slot, or a clear bit, gives three spaces. The text is written
        /// into the static GlobalMembersTAmodel.tmp, and that string is returned.
        /// </summary>
        public string getStatus(int i)
        {
            GlobalMembersTAmodel.tmp = "   ";

            if (i > 0 && i < 6 && (status & (1 << i)) > 0)
                GlobalMembersTAmodel.tmp = string.Format("{0}", GlobalMembersTAmodel.msg[4]);

            if (i > 6 && i < 10 && (status & (1 << i)) > 0)
                GlobalMembersTAmodel.tmp = string.Format("{0}", GlobalMembersTAmodel.msg[i - 6]);

            // Slot 10 tests bit 0 (MASK_TOUCH) rather than bit 10. So print's fourth row, which
            // asks for slot 10, shows msg[0] once the model has touched the trend.
            if (i == 10 && (status & 1) > 0)
                GlobalMembersTAmodel.tmp = string.Format("{0}", GlobalMembersTAmodel.msg[0]);

            if (i > 10 && i < 13 && (status & (1 << i)) > 0)
                GlobalMembersTAmodel.tmp = string.Format("{0}", GlobalMembersTAmodel.msg[i - 5]);

            return (GlobalMembersTAmodel.tmp);
        }

        /// <summary>
        /// Solves y = a*t + b through (t0, y0) and (t1, y1). Example: y0=10 at t0=2 and y1=4 at
        /// t1=5 give a = 6 / -3 = -2 and b = 10 + 4 = 14; at t=5 the line gives -10 + 14 = 4. t0
        /// must differ from t1, since decimal division by zero throws DivideByZeroException.
        /// </summary>
        public void buildLine(decimal y0, decimal y1, int t0, int t1, out decimal a, out decimal b)
        {
            a = (y0 - y1) / (decimal)(t0 - t1);
            b = y0 - (a * (decimal)(t0));
        }

        /// <summary>
        /// Fits a line from an anchor bar to bar t1 along one bound and returns the anchor's index.
        /// Mode 0 (used by update for R[3]) may move the start past N[0], may accept the line from
        /// N[1] at once, and stores the result in aG/bG. Any other mode scans up to the midpoint of
        /// N[2] and N[3] on the opposite bound and stores it in aGT/bGT. Both modes move the anchor
        /// forward to each bar that reaches the current line.
        /// </summary>
        public int findTangent(ref List<Bar> map, int t0, int t1, int mode)
        {
            decimal a;
            decimal b;
            // A nonzero dir means the direction bit is set, so mode 0 follows d[3] and compares
            // against the upper side.
            uint dir = (status & MASK_DIR_DOWN);
            int grp;
            int elm;
            int frm = t0;

            int c;
            int m;
            int k;
            int R_bar;
            int R_trd;

            map[t0].getIndex(out c, out k, out m, out R_bar);
            // Only the second value from getIndex is used; the fourth out argument is overwritten
            // with the flag decoded from it.
            R_bar = (k & MASK_R) >> 2;
            R_trd = (k & MASK_TREND);

            if (mode == 0)
            {
                grp = N[1];
                if (dir > 0)
                {
                    elm = 3;
                    if (R_bar == 0)    // если точка R была обновлена и не была закреплена на баре
                    {
                        t0 = N[0] + 1;
                        frm = t0;
                    }
                }
                else
                {
                    elm = 4;
                    if (R_trd == 0)    // если точка R была обновлена и не была закреплена на баре
                    {
                        t0 = N[0] + 1;
                        frm = t0;
                    }
                }

                // First try: the line from bar N[1] to t1. If it meets the trend only after t1, it
                // is kept as aG/bG and N[1] is returned with no scan.
                buildLine(map[N[1]].d[elm], map[t1].d[elm], N[1], t1, out a, out b);

                if (aT != a)
                {
                    // CT solves a*x + b = aT*x + bT, giving x = (bT - b) / (a - aT). Example:
                    // aT=1, bT=0, a=-1, b=10 give (0 - 10) / (-1 - 1) = 5. The a != aT test above
                    // avoids dividing by zero.
                    CT = GlobalMembersTAmodel.round((bT - b) / (a - aT));
                    if (CT > t1)	// если нарезка не ближе 5-ой полуволны
                    {
                        aG = a;
                        bG = b;
                        return N[1];
                    }
                }

                // If bar N[0] itself reaches past R[1] on the tested side (d[4] below it with the
                // direction bit clear, d[3] above it when set), the line starts one bar later.
                if (N[0] != N[1])
                {
                    if ((dir == 0 && map[N[0]].d[4] < R[1]) || (dir > 0 && map[N[0]].d[3] > R[1]))
                        t0 = N[0] + 1;
                }
                buildLine(map[t0].d[elm], map[t1].d[elm], t0, t1, out a, out b);
            }
            else
            {
                // Integer midpoint: with N[2]=20 and N[3]=35 the scan ends at bar 27.
                grp = (N[3] + N[2]) / 2;
                if (dir > 0)
                    elm = 4;
                else
                    elm = 3;
                buildLine(map[t0].d[elm], map[t1].d[elm], t0, t1, out a, out b);
            }

            // Walks forward from the anchor. Each bar whose bound reaches or crosses the current
            // line becomes the new anchor, and the line is rebuilt from that bar to t1, so later
            // bars are tested against the rebuilt line.
            for (int i = t0 + 1; i <= grp; i++) // варианты реакции на растиражировании тренда
            {
                decimal g = a * (decimal)i + b;
                if (((dir > 0) && (map[i].d[3] >= g)) || ((dir == 0) && (map[i].d[4] <= g)))
                {
                    frm = i;
                    buildLine(map[frm].d[elm], map[t1].d[elm], frm, t1, out a, out b);
                }
            }
            // The line from the last anchor is stored even if no bar moved it, overwriting any
            // earlier aG/bG or aGT/bGT.
            if (mode == 0)
            {
                aG = a;
                bG = b;
            }
            else
            {
                aGT = a;
                bGT = b;
            }
            return (frm);
        }

        /// <summary>
        /// Writes the model as text: MDR/ATR/EXP flag lines, the frame and the first five reper
        /// numbers, one row per level 0-4, then a line of T5, CT and both line coefficients. Always
        /// returns 1.
        /// </summary>
        public int print(ref StreamWriter f, ref List<Bar> map)
        {
            if ((status & MASK_MDR) > 0)
                f.WriteLine("MDR");
            if ((status & MASK_ATR) > 0)
                f.WriteLine("ATR");
            // EXP is written when neither MDR nor ATR is set; MDR and ATR can both appear.
            if ((status & MASK_PREDICT) == 0)
                f.WriteLine("EXP");

            f.Write("frame: {0:d} repers:", fr);

            int i;
            for (i = 0; i < 4; i++)
                f.Write("{0:d},", (rep[i]));
            f.WriteLine(rep[4]);

            // Five rows only, so R[5] and Targ[5] are never printed.
            for (i = 0; i < 5; i++)
            {
                decimal d = map[N[i]].d[1];
                decimal min = map[N[i]].d[0];
                // An N[i] of 0 marks an unset level, so the values read from bar 0 are replaced
                // with zeros.
                if (N[i] == 0)
                {
                    decimal R0 = 0;
                    d = R0;
                    min = R0;
                }
                decimal T = Targ[i];
                decimal R = this.R[i];
                string str = new string(new char[356]);
                string m = new string(new char[10]);
                string r = new string(new char[10]);
                m = getStatus(i);
                r = getStatus(7 + i);

                // Columns: bar d[0] in 8 places and d[1] in 6 places, both with no decimals; the
                // level and target with 4 decimals; then labels for slots i and 7+i.
                str = string.Format("{0,8:f0} {1,6:f0} {2,5:f4} {3,5:f4} {4} {5}", min, d, R, T, m, r);

                if ((this.status & MASK_X13) > 0 && i == 0)
                {
                    str += " X13";
                }
                if ((this.status & MASK_X24) > 0 && i == 1)
                {
                    str += " X24";
                }

                f.WriteLine(str);
            }
            // T5 is printed as a bar count from N[0], so an unset T5 of 0 shows as -N[0].
            int t = this.T5 - this.N[0];
            f.WriteLine("T5=" + t.ToString() +
                       " CT=" + this.CT.ToString() +
                       " aT=" + this.aT.ToString() +
                       " bT=" + this.bT.ToString() +
                       " aG=" + this.aG.ToString() +
                       " bG=" + this.bG.ToString());
            return (1);
        }

        /// <summary>
        /// Rejects models whose waves span too few bars and flags overlaps between bars. Returns 0
        /// right after a rejection and 1 otherwise; the X13/X24 flags do not change the result.
        /// GlobalMembersTrend.chkbars works as a switch: 2 or more enables the first-wave length
        /// test and an odd value enables the third- and second-wave tests, so 3 enables both.
        /// </summary>
        public int checkBars(ref List<Bar> map)
        {
            // Example with b_7 set to 8: N[0]=10 and N[1]=15 give 5, under 8, so the model is
            // marked empty and no overlap flags are set.
            if (GlobalMembersTrend.chkbars >= 2 && N[1] - N[0] < GlobalMembersTAmodel.b_7)
            {
                status |= MASK_EMPTY;
                return 0;
            }
            if ((GlobalMembersTrend.chkbars & 1) == 1)
            {
                if (N[3] - N[2] < GlobalMembersTAmodel.b_3 && N[3] > N[2])
                {
                    // A short third wave does not empty the model; the wave number drops by one so
                    // that R[3] is looked for again. The N[3] > N[2] test skips this when N[3] is
                    // unset or lies behind N[2].
                    status -= WAVE_STEP;
                    return 0;
                }
                else
                {
                    // Reached when the third wave is long enough or not yet placed after N[2].
                    if (N[2] - N[1] < GlobalMembersTAmodel.b_3)
                    {
                        status |= MASK_EMPTY;
                        return 0;
                    }
                }
            }
            // MASK_X13 is set when a d[2] or d[5] value of bar N[2] falls strictly inside the
            // d[2]..d[5] range of bar N[0]. X24 does the same for bars N[1] and N[3].
            if (map[N[0]].d[2] > map[N[0]].d[5])
            {
                // The test bounds order by which of bar N[0]'s d[2] and d[5] is larger, so the
                // overlap is found in either orientation; a value equal to either end does not
                // count.
                if (map[N[0]].d[2] > map[N[2]].d[2] && map[N[0]].d[5] < map[N[2]].d[2])
                    status |= MASK_X13;
                if (map[N[0]].d[2] > map[N[2]].d[5] && map[N[0]].d[5] < map[N[2]].d[5])
                    status |= MASK_X13;
            }
            else
            {
                if (map[N[0]].d[2] < map[N[2]].d[2] && map[N[0]].d[5] > map[N[2]].d[2])
                    status |= MASK_X13;
                if (map[N[0]].d[2] < map[N[2]].d[5] && map[N[0]].d[5] > map[N[2]].d[5])
                    status |= MASK_X13;
            }

            // Same overlap test for bars N[1] and N[3], setting MASK_X24.
            if (map[N[1]].d[2] > map[N[1]].d[5])
            {
                if (map[N[1]].d[2] > map[N[3]].d[2] && map[N[1]].d[5] < map[N[3]].d[2])
                    status |= MASK_X24;
                if (map[N[1]].d[2] > map[N[3]].d[5] && map[N[1]].d[5] < map[N[3]].d[5])
                    status |= MASK_X24;
            }
            else
            {
                if (map[N[1]].d[2] < map[N[3]].d[2] && map[N[1]].d[5] > map[N[3]].d[2])
                    status |= MASK_X24;
                if (map[N[1]].d[2] < map[N[3]].d[5] && map[N[1]].d[5] > map[N[3]].d[5])
                    status |= MASK_X24;
            }
            return 1;
        }

        /// <summary>
        /// Mode 0 fits the trend line aT/bT through (N[0], R[0]) and (N[2], R[2]). Any other mode
        /// fits aG/bG through (N[1], R[1]) and (N[3], R[3]). It uses the same slope and intercept
        /// formula as buildLine.
        /// </summary>
        public void calcTrend(int mode)
        {
            if (mode == 0)    // движение на максимуме или минимуме, тренд по 1-2 полуволне
            {
                // Equal indices would divide by zero, so the old coefficients are kept.
                if (N[0] != N[2])
                {
                    // Example: R[0]=100 at bar 10 and R[2]=110 at bar 30 give aT = -10 / -20 = 0.5
                    // and bT = 100 - 5 = 95, so the trend reads 105 at bar 20.
                    aT = (R[0] - R[2]) / ((decimal)(N[0] - N[2]));
                    bT = R[0] - (aT) * ((decimal)(N[0]));
                }
            }
            else
            {
                if (N[1] != N[3])  // движение на середине, тренд по минимуму и поворотам
                {
                    aG = (R[1] - R[3]) / ((decimal)(N[1] - N[3]));
                    bG = R[1] - (aG) * ((decimal)(N[1]));
                }
            }
        }

        /// <summary>
        /// Advances the model with bar i and returns the new status; f is not read. Each case works
        /// on the current wave. It tests whether R[0] was broken, moves or records the level for
        /// that wave, checks the fitted line against the bars in between, and then steps the wave
        /// number. A failed line check usually steps back and then forward again, leaving the wave
        /// unchanged with that level cleared.
        /// </summary>
        public uint update(ref List<Bar> map, int i, int f)
        {
            // A closed model is left as it is and its status returned.
            if ((status & MASK_CLOSED) == 0)
            {
                Bar b = map[i];
                int barind;
                int wvind;
                int wv;
                int r_bar;
                uint lastwave = status;
                uint dir = (status & MASK_DIR_DOWN);

                b.getIndex(out barind, out wvind, out wv, out r_bar);

                int R_bar;
                int R_trd;
                // R_bar and R_trd tell which bound of the bar is fixed as a reper. The branches
                // below require R_bar for levels taken from d[3] and R_trd for levels taken from
                // d[4].
                R_bar = (wvind & MASK_R) >> 2;
                R_trd = (wvind & MASK_TREND);

                if (R_bar > 0 && R_trd == 0) // если репер был закреплен на баре, а реакция нет
                    barind = 1; // наступает реакция
                if (R_trd > 0 && R_bar == 0)
                    barind = 0;

                decimal g;
                decimal r4;
                switch ((lastwave >> 19) & MASK_WAVE)
                {
                    // Wave 1: waits for the first level R[1] after R[0].
                    case STATUS_MDR_1_DOWN:
                        // R[0] is broken when a bar goes past it on the far side: d[3] above it
                        // with the direction bit clear, d[4] below it when set.
                        if ((dir == 0 && R[0] < b.d[3]) || (dir > 0 && R[0] > b.d[4]))
                        {
                            status |= MASK_EMPTY;
                        }
                        else
                        {
                            // The first bar with the right reper flag sets R[1] and moves to wave
                            // 2 at once. Later bars push R[1] further out in wave 2.
                            if (dir > 0 && b.d[4] >= R[0] && R_bar > 0)
                            {
                                R[1] = b.d[3];
                                N[1] = b.i;
                                rep[1] = wv;
                                if (R[1] > R1)
                                {
                                    R1 = R[1];
                                    N1 = N[1];
                                    min24 = R1;
                                }
                                status += WAVE_STEP;
                            }
                            if (dir == 0 && b.d[3] <= R[0] && R_trd > 0)
                            {
                                R[1] = b.d[4];
                                N[1] = b.i;
                                rep[1] = wv;
                                // R1 is 0 until a first extreme is stored; prices below 0 do not
                                // occur, so without the zero test a low could never replace it.
                                if (R1 == 0 || R[1] < R1)
                                {
                                    R1 = R[1];
                                    N1 = N[1];
                                    min24 = R1;
                                }
                                status += WAVE_STEP;
                            }
                        }
                        break;

                    // Wave 2: looks for R[2] back toward R[0], or extends R[1].
                    case STATUS_MDR_2_DOWN:
                        // Subtracting R[1] from both sides leaves the same R[0] breakout test as
                        // in wave 1.
                        if ((dir == 0 && (R[0] - R[1]) < (b.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) > (b.d[4] - R[1])))
                        {
                            status |= MASK_EMPTY;
                        }
                        else
                        {
                            // A d[4] below R[1] with R_trd set is an R[2] candidate when the
                            // direction bit is set.
                            if (dir > 0 && b.d[4] < R[1] && R_trd > 0)
                            {
                                R[2] = b.d[4];
                                N[2] = b.i;
                                rep[2] = wv;
                                // After a rejected scan, min24 keeps the earlier R[2]. For
                                // example, with min24 at 120 a candidate at 125 steps back to wave
                                // 1, while one at 118 is accepted and becomes the new min24.
                                if (min24 > R[2])
                                    min24 = R[2];
                                else
                                {
                                    // This break leaves the whole switch, so the model stays in
                                    // wave 1 and the R[1] extension below is skipped.
                                    status -= WAVE_STEP;
                                    break;			    // если минимум 24-полуволны ниже региона, то переходим к третьей полуволне
                                }

                                // The trend is refit through R[0] and the candidate before the
                                // bars in between are checked against it.
                                calcTrend(0);
                                // Every bar from N[0]+1 up to the bar before the current one must
                                // have d[4] strictly above the trend. The first that does not
                                // clears R[2], N[2], aT and bT and steps back. The break ends only
                                // this loop, so the += below cancels the step: the model stays in
                                // wave 2 with R[2] cleared. If every bar passes, it moves to wave
                                // 3.
                                for (int tmp = N[0] + 1; tmp < b.i; tmp++)
                                {
                                    decimal g2 = (aT) * ((decimal)(tmp)) + bT;
                                    if (!(g2 < map[tmp].d[4]))
                                    {
                                        R[2] = N[2] = 0;
                                        aT = bT = 0;
                                        status -= WAVE_STEP;	    // если начиная со второй полуволны есть тень ниже тренда, то нет точки R2 и переходим к третьей полуволне
                                        break;
                                    }
                                }
                                status += WAVE_STEP;
                                // R[1] returns to the stored extreme R1 in case a later bar in
                                // wave 2 had left it elsewhere.
                                N[1] = N1;
                                R[1] = R1;
                            }

                            // Mirror of the block above for a clear direction bit: a d[3] above
                            // R[1] becomes R[2], it must exceed min24, and the trend must stay
                            // strictly above every d[3] in between.
                            if (dir == 0 && b.d[3] > R[1] && R_bar > 0)
                            {
                                R[2] = b.d[3];
                                N[2] = b.i;
                                rep[2] = wv;
                                if (min24 < R[2])
                                    min24 = R[2];
                                else
                                {
                                    status -= WAVE_STEP;
                                    break;			    // аналогично базовой модели
                                }

                                calcTrend(0);
                                for (int tmp = N[0] + 1; tmp < b.i; tmp++)
                                {
                                    decimal g2 = (aT) * ((decimal)(tmp)) + bT;
                                    if (!(g2 > map[tmp].d[3]))
                                    {
                                        R[2] = N[2] = 0;
                                        aT = bT = 0;
                                        status -= WAVE_STEP;
                                        break;
                                    }
                                }
                                status += WAVE_STEP;		// также
                                N[1] = N1;
                                R[1] = R1;
                            }

                            // Runs after any R[2] handling on the same bar, so one bar can both
                            // record R[2] and extend R[1]. Extending R1 also resets min24 to it.
                            if (dir > 0 && b.d[3] > R[1] && R_bar > 0)
                            {
                                R[1] = b.d[3];
                                N[1] = b.i;
                                rep[1] = wv;
                                if (R[1] > R1)
                                {
                                    R1 = R[1];
                                    N1 = N[1];
                                    min24 = R1;
                                }
                            }
                            if (dir == 0 && b.d[4] < R[1] && R_trd > 0)    // обновилось дно R1
                            {
                                R[1] = b.d[4];
                                N[1] = b.i;
                                rep[1] = wv;
                                if (R[1] < R1)
                                {
                                    R1 = R[1];
                                    N1 = N[1];
                                    min24 = R1;
                                }
                            }
                        }
                        break;

                    // Wave 3: looks for R[3] and the turn line aG/bG, with branches split by
                    // whether the bar reaches the trend.
                    case STATUS_MDR_3_DOWN:
                        // Trend value at this bar, rounded to 4 decimals.
                        g = GlobalMembersTAmodel.round((aT) * ((decimal)b.i) + bT, 4);

                        // With the direction bit clear, the bar reaches the trend when its d[3] is
                        // at or above the trend value; when set, when its d[4] is at or below it.
                        if ((g <= b.d[3] && dir == 0) || (g >= b.d[4] && dir > 0))
                        {
                            if ((dir == 0 && (R[0] - R[1]) < (b.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) > (b.d[4] - R[1])))
                            {
                                // если не прорвалась 23-я полуволна
                                status |= MASK_EMPTY;
                            }
                            else
                            {
                                // A d[4] below R[2] replaces R[2] as in wave 2, but no += follows
                                // the scan. A failed min24 test or a failed scan leaves the model
                                // in wave 2; a passing scan keeps wave 3 and then falls through to
                                // the direction-clear test below, which does not match.
                                if (dir > 0 && b.d[4] < R[2] && R_trd > 0)
                                {
                                    R[2] = b.d[4];
                                    N[2] = b.i;
                                    rep[2] = wv;
                                    if (min24 > R[2])
                                        min24 = R[2];

                                    else
                                    {
                                        status -= WAVE_STEP;
                                        break;			    // если минимум 24-полуволны ниже региона, то переходим к третьей полуволне
                                    }

                                    calcTrend(0);
                                    for (int tmp = N[0] + 1; tmp < b.i; tmp++)
                                    {
                                        decimal g2 = (aT) * ((decimal)(tmp)) + bT;
                                        if (!(g2 < map[tmp].d[4]))
                                        {
                                            R[2] = N[2] = 0;
                                            aT = bT = 0;
                                            status -= WAVE_STEP;	    // если начиная со второй полуволны есть тень ниже тренда, то нет точки R2 и переходим к третьей полуволне
                                            break;
                                        }
                                    }

                                    N[1] = N1;
                                    R[1] = R1;
                                }
                                else
                                {
                                    // A d[3] above R[1] with R_bar set becomes R[3] when the
                                    // direction bit is set.
                                    if (dir > 0 && R_bar > 0 && b.d[3] > R[1])
                                    {
                                        R[3] = b.d[3];
                                        N[3] = b.i;
                                        rep[3] = wv;
                                        if (R4 == 0)		    // в модели не ниже пересечения с трендом первое локальное хай с поворотом 4 тоже будет локальным
                                        {
                                            R4 = R[3];
                                            N4 = N[3];
                                        }

                                        // findTangent in mode 0 fits aG/bG from N[0] to N[3] and
                                        // may also set CT.
                                        N1_tan = findTangent(ref map, N[0], N[3], 0);

                                        // Walks back from N[3]-1 to N[2]+1 and requires aG/bG to
                                        // lie strictly above each bar's d[3]. On the first
                                        // failure, a further-out R[3] is moved into R1, and R[3],
                                        // N[3], R4, aG and bG are cleared with one step back. The
                                        // break ends only the loop, so the += below leaves the
                                        // model in wave 3; a passing scan moves it to wave 4.
                                        for (int k = N[3] - 1; k > N[2]; k--)
                                        {
                                            decimal g2 = (aG) * ((decimal)(k)) + bG;
                                            if (!(g2 > map[k].d[3]))
                                            {
                                                if (R[3] > R1)	// точка R с поворотом выше 1-й полуволны--на случай, если R = 0 до пересечения с трендом
                                                {
                                                    N1 = N[3];
                                                    R1 = R[3];
                                                }
                                                R[3] = N[3] = 0;
                                                R4 = 0;
                                                aG = bG = 0;
                                                status -= WAVE_STEP;
                                                break;
                                            }
                                        }
                                        R1_tan = map[N1_tan].d[3];

                                        status += WAVE_STEP;
                                        getTargets();
                                        if (CT > N[1] && CT <= N[3])		// если нарезка между 1-й и 4-й полуволнами, то пустая модель
                                            status |= MASK_EMPTY;
                                        break;
                                    }
                                    else
                                    {
                                        // With the direction bit clear, a d[3] above R[2] replaces
                                        // R[2]. A failed min24 test (via the break) or a failed
                                        // scan (no += follows) leaves the model in wave 2; a
                                        // passing scan stays in wave 3. The break at the end skips
                                        // the R[3] test below.
                                        if (dir == 0 && b.d[3] > R[2] && R_bar > 0)
                                        {
                                            R[2] = b.d[3];
                                            N[2] = b.i;
                                            rep[2] = wv;
                                            if (min24 < R[2])
                                                min24 = R[2];
                                            else
                                            {
                                                status -= WAVE_STEP;
                                                break;			    // аналогично базовой модели
                                            }
                                            calcTrend(0);
                                            for (int tmp = N[0] + 1; tmp < b.i; tmp++)
                                            {
                                                decimal g2 = (aT) * ((decimal)(tmp)) + bT;
                                                if (!(g2 > map[tmp].d[3]))
                                                {
                                                    R[2] = N[2] = 0;
                                                    aT = bT = 0;
                                                    status -= WAVE_STEP;
                                                    break;
                                                }
                                            }

                                            N[1] = N1;
                                            R[1] = R1;
                                            break;
                                        }
                                    }
                                }
                                // Direction clear: a d[4] below R[1] becomes R[3]. The tangent
                                // test is the same as above but on d[4], and here getTargets runs
                                // before the wave step.
                                if (dir == 0 && R_trd > 0 && b.d[4] < R[1])
                                {
                                    R[3] = b.d[4];
                                    N[3] = b.i;
                                    rep[3] = wv;
                                    if (R4 == 0)		    // в модели не ниже пересечения с трендом первое локальное хай с поворотом 4 тоже будет локальным
                                    {
                                        R4 = R[3];
                                        N4 = N[3];
                                    }

                                    N1_tan = findTangent(ref map, N[0], N[3], 0);

                                    for (int k = N[3] - 1; k > N[2]; k--)
                                    {
                                        decimal g2 = (aG) * ((decimal)(k)) + bG;
                                        if (!(g2 < map[k].d[4]))
                                        {
                                            if (R[3] < R1)	// точка R с поворотом выше 1-й полуволны--на случай, если R = 0 до пересечения с трендом
                                            {
                                                N1 = N[3];
                                                R1 = R[3];
                                            }
                                            R[3] = N[3] = 0;
                                            R4 = 0;
                                            aG = bG = 0;
                                            status -= WAVE_STEP;
                                            break;
                                        }
                                    }
                                    R1_tan = map[N1_tan].d[4];
                                    getTargets();
                                    if (CT > N[1] && CT <= N[3])		// если нарезка между 1-й и 4-й полуволнами, то пустая модель
                                        status |= MASK_EMPTY;
                                    status += WAVE_STEP;
                                }
                            }
                        }
                        else
                        {
                            // The bar does not reach the trend. R[3] is handled as above, except
                            // that when min24 differs from R[2] the bar extends R[1] instead and
                            // the model drops to wave 2.
                            if (dir > 0 && b.d[3] > R[1] && R_bar > 0)
                            {
                                if (min24 != R[2])    // без точки R2 обновляется первая полуволна
                                {
                                    R[1] = b.d[3];
                                    N[1] = b.i;
                                    rep[1] = wv;
                                    status -= WAVE_STEP;
                                    if (R[1] > R1)
                                    {
                                        R1 = R[1];
                                        N1 = N[1];
                                        min24 = R1;
                                    }
                                    break;
                                }
                                R[3] = b.d[3];
                                N[3] = b.i;
                                rep[3] = wv;
                                if (R4 == 0)
                                {
                                    R4 = R[3];
                                    N4 = N[3];
                                }

                                N1_tan = findTangent(ref map, N[0], N[3], 0);

                                for (int k = N[3] - 1; k > N[2]; k--)
                                {
                                    decimal g2 = (aG) * ((decimal)(k)) + bG;
                                    if (!(g2 > map[k].d[3]))
                                    {
                                        if (R[3] > R1)
                                        {
                                            N1 = N[3];
                                            R1 = R[3];
                                        }
                                        R[3] = N[3] = 0;
                                        R4 = 0;
                                        aG = bG = 0;
                                        status -= WAVE_STEP;
                                        break;
                                    }
                                }
                                R1_tan = map[N1_tan].d[3];
                                getTargets();
                                if (CT > N[1] && CT <= N[3])		// если нарезка между 1-й и 4-й полуволнами, то пустая модель
                                    status |= MASK_EMPTY;
                                status += WAVE_STEP;
                                break;
                            }
                            // Mirror for a clear direction bit, using d[4] and R_trd.
                            if (dir == 0 && b.d[4] < R[1] && R_trd > 0)
                            {
                                if (min24 != R[2])    // без точки R2 обновляется первая полуволна
                                {
                                    R[1] = b.d[4];
                                    N[1] = b.i;
                                    rep[1] = wv;
                                    status -= WAVE_STEP;
                                    if (R[1] < R1)
                                    {
                                        R1 = R[1];
                                        N1 = N[1];
                                        min24 = R1;
                                    }
                                    break;
                                }
                                R[3] = b.d[4];
                                N[3] = b.i;
                                rep[3] = wv;
                                if (R4 == 0)
                                {
                                    R4 = R[3];
                                    N4 = N[3];
                                }

                                N1_tan = findTangent(ref map, N[0], N[3], 0);

                                for (int k = N[3] - 1; k > N[2]; k--)
                                {
                                    decimal g2 = (aG) * ((decimal)(k)) + bG;
                                    if (!(g2 < map[k].d[4]))
                                    {
                                        if (R[3] < R1)
                                        {
                                            N1 = N[3];
                                            R1 = R[3];
                                        }
                                        R[3] = N[3] = 0;
                                        R4 = 0;
                                        aG = bG = 0;
                                        status -= WAVE_STEP;
                                        break;
                                    }
                                }
                                R1_tan = map[N1_tan].d[4];
                                getTargets();
                                if (CT > N[1] && CT <= N[3])		// если нарезка между 1-й и 4-й полуволнами, то пустая модель
                                    status |= MASK_EMPTY;
                                status += WAVE_STEP;
                            }
                        }
                        break;

                    // Wave 4 ends one of two ways: a bar reaching the trend closes the model, or a
                    // bar beyond R[3] starts wave 5.
                    case STATUS_MDR_4_DOWN:
                        g = GlobalMembersTAmodel.round((aT) * ((decimal)b.i) + bT, 4);
                        if ((g <= b.d[3] && dir == 0) || (g >= b.d[4] && dir > 0))
                        {
                            status |= MASK_TOUCH;
                            TT = b.i;
                            // A first_touch of 0 means no touch yet, so only the first touch sets
                            // it and FT.
                            if (first_touch == 0)
                            {
                                first_touch = g;
                                FT = TT;
                            }
                            if ((dir == 0 && (R[0] - R[1]) <= (b.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) >= (b.d[4] - R[1])))	// если за 20-ми барами не была развернута первая полуволна
                            {
                                // Both branches close the model and compute targets. When R[0] was
                                // reached they also apply the CT emptiness test; otherwise the
                                // bar's reper flag may request a follow-up model.
                                status |= MASK_CLOSED;
                                getTargets();
                                if (CT > N[1] && CT <= N[3])	// если нарезка между 1-й и 4-й полуволнами, то пустая модель
                                    status |= MASK_EMPTY;
                            }
                            else
                            {
                                status |= MASK_CLOSED;
                                getTargets();
                                // && binds tighter than ||, so this reads (dir > 0 && R_trd > 0)
                                // || (dir == 0 && R_bar > 0).
                                if (dir > 0 && R_trd > 0 || dir == 0 && R_bar > 0)	// если репер на 50% или на полном окончании 4-й полуволны
                                    newModelFlag = MODEL_NEW_3RD_HEIGHT_3rd_mdl;
                            }
                        }
                        else
                        {
                            // r4 is the aG/bG line value at bar N[3], rounded to 4 decimals, used
                            // below to test for a third-height follow-up.
                            r4 = GlobalMembersTAmodel.round((aG) * ((decimal)N[3]) + bG, 4);
                            if ((dir > 0 && b.d[3] > R[3]) || (dir == 0 && b.d[4] < R[3]))
                            {
                                // A T5 of 0 means wave 5 has not been started by update yet.
                                if (T5 == 0)
                                {
                                    T5 = b.i;
                                    R[4] = R[3];
                                    // R[4] starts at R[3] and takes the most extreme opposite
                                    // bound from N[3] to the current bar inclusive: the lowest
                                    // d[4] with the direction bit set, the highest d[3] without.
                                    // rep[4] takes the current bar's wv, not that of the bar
                                    // found.
                                    for (int j = N[3]; j <= b.i; j++)
                                    {
                                        if (dir > 0 && map[j].d[4] < R[4])
                                        {
                                            R[4] = map[j].d[4];
                                            N[4] = map[j].i;
                                            rep[4] = wv;
                                        }
                                        if (dir == 0 && map[j].d[3] > R[4])
                                        {
                                            R[4] = map[j].d[3];
                                            N[4] = map[j].i;
                                            rep[4] = wv;
                                        }
                                    }
                                    status += WAVE_STEP;
                                    // Closes when the pullback R[3] to R[4] exceeds a third of the
                                    // wave-1 move, or its bar span exceeds a third of N[0] to
                                    // N[2]. Example: R[0]=100, R[1]=130, R[3]=135, R[4]=120 give 3
                                    // * -15 / -30 = 1.5 > 1, so the model closes. The index ratio
                                    // is computed as double.
                                    if (3.0m * (R[4] - R[3]) / (R[0] - R[1]) > 1.0m ||
                                        3.0 * (N[4] - N[3]) / (N[2] - N[0]) > 1.0)
                                    {
                                        // если после отмены пустой модели обнаружилось, что R[4] выше R[0] в 3 раза, то пустую модель нужно отменить
                                        // нужно также отменить её, если дистанция от низа 24 полуволны до хая R[4] больше, чем дистанция от 24 полуволны до 1-й в три раза
                                        status |= MASK_CLOSED;
                                        getTargets();
                                        if (CT > N[1] && CT <= N[3])	// если нарезка между 1-й и 4-й полуволнами, то пустая модель
                                            status |= MASK_EMPTY;
                                        break;
                                    }
                                }
                                // Runs on the same bar as the T5 setup unless the ratio test broke
                                // out. R_bar or R_trd must be above 1, and the old-format check
                                // lets only the first qualifying bar set the flag and record
                                // newN3/newR3.
                                if (dir > 0 && R_bar > 1 && b.d[3] > r4 && newModelFlag == MODEL_old_format)
                                {
                                    newModelFlag = MODEL_NEW_3RD_HEIGHT_1st_mdl;
                                    newN3 = b.i;
                                    newR3 = b.d[3];
                                }
                                if (dir == 0 && R_trd > 1 && b.d[4] < r4 && newModelFlag == MODEL_old_format)
                                {
                                    newModelFlag = MODEL_NEW_3RD_HEIGHT_1st_mdl; // а если глубже и бар на 50% или конце полуволны
                                    newN3 = b.i;
                                    newR3 = b.d[4];
                                }
                            }
                        }
                        break;

                    // Wave 5: waits for a touch, and meanwhile tracks R[5] as the furthest bound
                    // beyond R[3].
                    case STATUS_1ST_OVERHEIGHT:
                        g = GlobalMembersTAmodel.round((aT) * ((decimal)b.i) + bT, 4);
                        // Unlike wave 4, a touch here needs the trend value inside the bar's
                        // d[4]..d[3] range, whatever the direction.
                        if (g <= b.d[3] && g >= b.d[4])
                        {
                            status |= MASK_TOUCH;
                            TT = b.i;
                            last_touch = g;
                            // Reaching R[0] (non-strict) closes the model with targets only.
                            // Otherwise the bar's reper flag may also request a
                            // MODEL_NEW_3RD_HEIGHT_4th_mdl follow-up.
                            if ((dir == 0 && (R[0] - R[1]) <= (b.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) >= (b.d[4] - R[1])))
                            {
                                status |= MASK_CLOSED;
                                getTargets();
                            }
                            else
                            {
                                status |= MASK_CLOSED;
                                getTargets();
                                if (dir > 0 && R_trd > 0 || dir == 0 && R_bar > 0)
                                    newModelFlag = MODEL_NEW_3RD_HEIGHT_4th_mdl;
                            }
                        }
                        else
                        {
                            // R[5] must move past both R[3] and its own value. Its start value
                            // comes from the constructors: 0 or R[0].
                            if (dir > 0 && R_bar > 0 && b.d[3] > R[3] && b.d[3] > R[5])
                            {
                                R[5] = b.d[3];
                                N[5] = b.i;
                                rep[5] = wv;
                            }
                            if (dir == 0 && R_trd > 0 && b.d[4] < R[3] && b.d[4] < R[5])
                            {
                                R[5] = b.d[4];
                                N[5] = b.i;
                                rep[5] = wv;
                            }
                        }
                        break;

                }
            }
            return (status);
        }

        /// <summary>
        /// Sets CT from the trend and aG/bG lines and fills Targ. A crossing after N[3] on the
        /// first call sets MDR or ATR and uses its own target rules. Later calls, a crossing before
        /// N[3], parallel lines, and the touch rule for Targ[0] each adjust part of the array;
        /// slots not assigned on a path keep their earlier values.
        /// </summary>
        public void getTargets()    // построение целевых уровней
        {
            // Equal slopes never cross, so the else branch below handles that case with CT 0.
            if (aG != aT)
            {
                CT = GlobalMembersTAmodel.round((bT - bG) / (aG - aT));    // точка нарезки для не пустой модели
                if (CT > N[3] && (status & MASK_PREDICT) == 0)	    // если нарезка не внутри окончания модели, рассчитываем таргеты:
                {
                    // MDR is chosen when CT lies more than six model lengths past N[3]. With
                    // N[0]=10 and N[3]=40 the limit is 7*40 - 6*10 = 220, so a CT of 250 sets MDR
                    // and a CT of 100 sets ATR.
                    if (CT > 7 * N[3] - 6 * N[0])
                    {
                        status |= MASK_MDR; // если нарезка слишком далеко, то это не окончание 5-й полуволны, а запоздавший поворот 4-й
                        Targ[1] = R[3];
                        Targ[2] = R[1];
                        Targ[4] = 2.0m * R[0] - R[3];
                        Targ[3] = R[0];
                    }
                    else
                    {
                        status |= MASK_ATR; // если нарезка обычная
                        Targ[0] = ((aT) * ((decimal)(CT)) + bT);
                        Targ[1] = R[3];
                        Targ[2] = R[2];
                        Targ[4] = 2.0m * R[0] - R[2];
                        Targ[3] = R[0];
                        // Targ[5] mirrors Targ[0] about R[0], just as Targ[4] mirrors R[2]; for
                        // example, R[0]=100 and Targ[0]=130 give Targ[5]=70. The return skips
                        // every adjustment below on the call that first sets ATR.
                        Targ[5] = 2 * R[0] - Targ[0];
                        return;
                    }
                }
                // Applies only when MASK_PREDICT holds ATR alone together with MASK_10R_MODIFY. It
                // reflects each level about Targ[0]; for example, Targ[0]=100 and R[3]=120 give
                // Targ[1]=80.
                if ((status & MASK_10R_MODIFY) > 0 && (status & MASK_PREDICT) == MASK_ATR) // если первое прекрытие второго хая, то целевые уровни строим заново
                {
                    Targ[1] = 2.0m * Targ[0] - R[3];
                    Targ[2] = 2.0m * Targ[0] - R[1];
                    Targ[3] = 2.0m * Targ[0] - R[2];
                    Targ[4] = 2.0m * Targ[0] - R[0];
                }
                // A CT before N[3] with no prediction bit makes Targ[5] the trend value at CT. A
                // CT exactly at N[3] matches neither this branch nor the one above.
                if (CT < N[3] && (status & MASK_PREDICT) == 0 && (status & MASK_10R_MODIFY) == 0) // там, не снимать вторые цели
                {
                    Targ[5] = ((aT) * ((decimal)(CT)) + bT);    // если нарезка внутри окончания модели, первая цель=точке нарезки
                    Targ[1] = R[3];
                    Targ[2] = R[1];
                    Targ[4] = 2.0m * R[0] - R[3];
                    Targ[3] = R[0];
                }
                // (status & MASK_PREDICT) < MASK_ATR holds when only MDR or neither bit is set.
                // Example: last_touch 105, R[4] 110 and first_touch 100 give Targ[0] = 95.
                if ((status & MASK_PREDICT) < MASK_ATR && last_touch != 0.0m && ((status & MASK_41_ONLYATR) == 0))    // если внутри окончания 4-й полуволны есть кассания, первая цель будет = кассанию
                {
                    Targ[0] = last_touch - R[4] + first_touch;
                }
            }
            else	// установка только последней и предпоследней целевых уровней для пустой модели
            {
                CT = 0;                // да и точка нарезки у пустой модели нулевая
                // Targ[0] is not reset here; it changes only through the touch rule below.
                if ((status & MASK_10R_MODIFY) == 0) // там, не снимать вторые цели
                {
                    Targ[1] = R[3];    // первый и второй целевые уровни не меняются
                    Targ[2] = R[1];
                    Targ[4] = 2.0m * R[0] - R[3];
                    Targ[3] = R[0];
                }
                if (last_touch != 0.0m && ((status & MASK_41_ONLYATR) == 0))    // если внутри окончания 4-й полуволны есть кассания, первая цель будет = кассанию
                {
                    Targ[0] = last_touch - R[4] + first_touch;
                }
            }
        }

        /// <summary>
        /// Builds a follow-up model from toCopy. It keeps the frame and status, cuts the wave
        /// number back to repToCopy and reopens a closed model, then copies levels according to
        /// toCopy.newModelFlag.
        /// </summary>
        public TAmodel(TAmodel toCopy, int repToCopy)	// конструктор на основе существующей модели
        {
            fr = toCopy.fr;
            status = toCopy.status; // должен присваиваться дальше
            uint before = status; // запоминаем, какой был репер
            // Example: toCopy in wave 4 with repToCopy 2 gives diff 2, so 2 << 19 is subtracted
            // and the copy starts in wave 2. A diff of 0 or less leaves the wave number as it is.
            int diff = ((int)((before >> 19) & MASK_WAVE) - repToCopy);  //diff > 0 when nreps>1
            if (diff > 0)
                status -= (uint)((diff) << 19);		    // если был уже второй репер, то вычитаем разницу между двумя репрами
            if ((status & MASK_CLOSED) > 0)
                status -= MASK_CLOSED;    // потом реакция опять вернется, если конкретно этот бар для неё подойдет

            // With a flag of 0, no case matches: only fr and status are copied, and levels, lines
            // and targets keep their zero defaults.
            switch (toCopy.newModelFlag)
            {
                // Copies the trend line, R1/N1 and the first repToCopy levels with their targets
                // zeroed. Levels from repToCopy on stay 0, and R4/N4 restart so the next R[3]
                // fills them.
                case MODEL_NEW_3RD_HEIGHT_1st_mdl:
                    aT = toCopy.aT;
                    bT = toCopy.bT;
                    N1 = toCopy.N1;
                    R1 = toCopy.R1;
                    N4 = 0;
                    R4 = 0.0m;
                    for (int i = 0; i < repToCopy; i++)
                    {
                        N[i] = toCopy.N[i];
                        Targ[i] = 0;
                        R[i] = toCopy.R[i];
                        rep[i] = toCopy.rep[i];
                    }
                    break;

                // The new model keeps toCopy's start R[0], and toCopy's R[3] becomes its wave-1
                // level in both R[1] and R1.
                case MODEL_NEW_3RD_HEIGHT_3rd_mdl:
                    N[0] = toCopy.N[0];
                    R[0] = toCopy.R[0];
                    rep[0] = toCopy.rep[0];
                    N[1] = toCopy.N[3];
                    N1 = N[1];
                    R[1] = toCopy.R[3];
                    R1 = R[1];
                    rep[1] = toCopy.rep[3];
                    break;

                // As above, but toCopy's R[5], the furthest wave-5 bound, becomes the wave-1
                // level.
                case MODEL_NEW_3RD_HEIGHT_4th_mdl:
                    N[0] = toCopy.N[0];
                    R[0] = toCopy.R[0];
                    rep[0] = toCopy.rep[0];
                    N[1] = toCopy.N[5];
                    N1 = N[1];
                    R[1] = toCopy.R[5];
                    R1 = R[1];
                    rep[1] = toCopy.rep[5];
                    break;
            }
            // R[5] restarts at 0 when the direction bit is set, where update searches for highs,
            // and at R[0] when it is clear, where update searches for lows. These are the
            // starting values the wave-5 extreme search in update compares against.
            if (repToCopy < 5)
            {
                N[5] = 0;
                if ((status & MASK_DIR_DOWN) != 0)
                    R[5] = 0.0m;
                else
                    R[5] = R[0];
            }
        }

        /// <summary>
        /// Starts a model in wave 1 at bar b for frame frm, with every other level, target and
        /// extreme at 0. R[0] is the bar's d[4] when hl is 0 and d[3] otherwise. The direction bit
        /// is set when hl is 0 or below, and MASK_ORIGIN is always set here.
        /// </summary>
        public TAmodel(Bar b, int hl, int frm)	// конструктор поставки репера на 0-й полуволне
        {
            int barind;
            int wvind;
            int wv;
            int r_bar;

            b.getIndex(out barind, out wvind, out wv, out r_bar);

            fr = frm;
            rep[0] = wv;
            // Example: hl 1 gives 524288 + 0 + 8388608 = 8912896, which is wave 1 with the
            // direction bit clear.
            status = (uint)(WAVE_STEP + ((hl > 0 ? 0 : 1) << 22) + MASK_ORIGIN); // помещаем на такт 24-й репер
            N[0] = b.i;
            int m;
            N1 = (N4 = 0);
            R4 = (R1 = 0);
            last_touch = 0;
            Targ[0] = 0;
            for (m = 1; m < 5; m++)
            {
                N[m] = 0;
                Targ[m] = 0;
                R[m] = 0;
                rep[m] = 0;
            }
            N[5] = 0;
            if (hl == 0)
                R[0] = b.d[4];
            else
                R[0] = b.d[3];
            // hl bit 1 picks R[5]'s start value, which the wave-5 search in update compares
            // against.
            if ((hl & 2) > 0)			//это инверсный репер на такте 24 или 13
                R[5] = 0;
            else
                R[5] = R[0];
        }

        /// <summary>
        /// Lighter per-bar test run in place of or alongside update; i and map select the bar, and
        /// f is not read. It can mark the model empty or closed, drop wave 2 back to 1, and start
        /// wave 5. It never records R[2] or R[3], never fits lines and never computes targets.
        /// </summary>
        public uint check(ref List<Bar> map, int i, int f)    // проверка аспектов движения
        {
            if ((status & MASK_CLOSED) == 0)
            {
                Bar a = map[i];
                int bar;
                int wave;
                int r;

                uint lastwave = status;
                int dir = (int)(status & MASK_DIR_DOWN);

                a.getIndex(out bar, out wave, out r, out r);
                switch ((lastwave >> 19) & MASK_WAVE)    // последняя волна
                {
                    case STATUS_MDR_1_DOWN:
                        if ((dir == 0 && (R[0] < (a.d[3]))) || (dir > 0 && R[0] > a.d[4]))
                            status |= MASK_EMPTY;	// прорыв точки
                        break;

                    // When the bar reaches R[1] on the side where update would extend it (d[4] at
                    // or below it with the direction bit clear, d[3] at or above it when set),
                    // check clears R[1] and N[1] and drops the wave to 1.
                    case STATUS_MDR_2_DOWN:
                        if ((dir == 0 && (R[0] - R[1]) < (a.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) > (a.d[4] - R[1])))
                            status |= MASK_EMPTY;	// прорыв точки
                        else
                        {
                            if ((dir == 0 && R[1] >= a.d[4]) || (dir > 0 && R[1] <= a.d[3]))
                            {
                                R[1] = 0; N[1] = 0;
                                status -= WAVE_STEP; // первый шаг назад
                            }
                        }
                        break;

                    // In wave 3 only the R[0] breakout is checked, and only on bars whose range
                    // contains the trend value.
                    case STATUS_MDR_3_DOWN:
                        decimal g = GlobalMembersTAmodel.round((aT) * ((decimal)(a.i)) + bT, 4);
                        if (g <= a.d[3] && g >= a.d[4])
                        {
                            if ((dir == 0 && (R[0] - R[1]) < (a.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) > (a.d[4] - R[1])))	// МДР-блок
                                status |= MASK_EMPTY;	// прорыв точки
                        }
                        break;

                    // Differs from update's wave 4: it records last_touch, closes only on a strict
                    // R[0] breakout without computing targets, sets T5 with no zero guard, and
                    // leaves rep[4] unchanged.
                    case STATUS_MDR_4_DOWN:
                        g = GlobalMembersTAmodel.round((aT) * ((decimal)(a.i)) + bT, 4);
                        if (g <= a.d[3] && g >= a.d[4])	// проверка касания границ тренда
                        {
                            status |= MASK_TOUCH;	// ТА-блок
                            TT = a.i;
                            if (first_touch == 0)
                            {
                                first_touch = g;
                                FT = TT;
                            }
                            last_touch = g;
                            if ((dir == 0 && (R[0] - R[1]) < (a.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) > (a.d[4] - R[1])))
                                status |= MASK_CLOSED; // АТР-модель, если ни разу R-1 не была развернута
                        }
                        else
                        {
                            if ((dir > 0 && a.d[3] > R[3]) || (dir == 0 && a.d[4] < R[3]))
                            {
                                T5 = a.i;		// фиксируем такт покрытия модели
                                R[4] = R[3];
                                for (int k = N[3]; k <= a.i; k++)
                                {
                                    if (dir > 0 && map[k].d[4] < R[4]) // найти минимум после хая модели
                                    {
                                        R[4] = map[k].d[4];
                                        N[4] = map[k].i;
                                    }
                                    if (dir == 0 && map[k].d[3] > R[4])// найти хай после дна модели
                                    {
                                        R[4] = map[k].d[3];
                                        N[4] = map[k].i;
                                    }
                                }
                                // The wave moves to 5. The same one-third ratio test as in update
                                // then closes the model, again without computing targets.
                                status += WAVE_STEP;
                                if (3.0m * (R[4] - R[3]) / (R[0] - R[1]) > 1.0m ||
                                    3.0 * (N[4] - N[3]) / (N[2] - N[0]) > 1.0)
                                {
                                    // если после отмены пустой модели обнаружилось, что R[4] выше R[0] в 3 раза, то пустую модель нужно отменить
                                    // нужно также отменить её, если дистанция от низа 24 полуволны до хая R[4] больше, чем дистанция от 24 полуволны до 1-й в три раза
                                    status |= MASK_CLOSED;
                                }
                            }
                        }
                        break;

                    // Closes on a touch once R[0] is reached or passed (non-strict), as in
                    // update's wave 5, but without targets or a follow-up flag.
                    case STATUS_1ST_OVERHEIGHT:
                        g = GlobalMembersTAmodel.round((aT) * ((decimal)(a.i)) + bT, 4);
                        if (g <= a.d[3] && g >= a.d[4])	// проверка касания границ тренда
                        {
                            status |= MASK_TOUCH;	// ТА-блок
                            TT = a.i;
                            if (first_touch == 0)
                            {
                                first_touch = g;
                                FT = TT;
                            }
                            last_touch = g;
                            if ((dir == 0 && (R[0] - R[1]) <= (a.d[3] - R[1])) || (dir > 0 && (R[0] - R[1]) >= (a.d[4] - R[1])))
                                status |= MASK_CLOSED; // АТР-модель, если в 21-м баре не пробилась 4-я
                        }
                        break;

                }
            }
            return (status);
        }

        public virtual void Dispose()
        {
        }
    }
}
