/*
 * Builds a 20-bar rising series with marked extremes and runs TAmodel over it, checking the
 * points, lines, targets and status bits it derives. update takes new points and closes the model
 * at a trend-line touch, while check only records touches and breaks. checkBars tests span lengths
 * and crossings, getTargets finds where the lines meet, print writes the report, and the
 * model-taking constructor starts a follow-on model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Skilful;
using Xunit;

namespace Tests
{
    public class TAmodelTests
    {
        /// <summary>
        /// The half-wave number sits in status bits 19 to 21, just below MASK_DIR_DOWN at bit 22.
        /// </summary>
        const uint MASK_TOUCH = 1u, MASK_CLOSED = 1024u, MASK_X13 = 2048u, MASK_X24 = 4096u;
        const uint MASK_DIR_DOWN = 4194304u, MASK_MDR = 536870912u, MASK_ATR = 1073741824u, MASK_EMPTY = 2147483648u;
        /// <summary>
        /// In Bar's code layout, 4 sets the high's two-bit code to 1 and 1 sets the low's code to
        /// 1.
        /// </summary>
        const int HIGH = 4, LOW = 1;

        // open, high, low, close, extreme codes: a low at bar 0, a high at 8, a higher low at 12,
        // a new high at 16, then a fall that reaches the trend line at bar 19.
        static readonly decimal[,] rows =
        {
            { 101, 103, 100, 102.5m, LOW }, { 102, 106, 102, 105, 0 }, { 105, 109, 104, 108, 0 },
            { 108, 111, 106, 110, 0 }, { 110, 113, 108, 112, 0 }, { 112, 115, 110, 114, 0 },
            { 114, 117, 112, 116, 0 }, { 116, 118, 114, 117, 0 }, { 115.5m, 120, 115, 119.5m, HIGH },
            { 119, 119, 115, 116, 0 }, { 116, 117, 113, 114, 0 }, { 114, 115, 113, 113.5m, 0 },
            { 113.5m, 114, 112, 113, LOW }, { 113, 117, 114, 116, 0 }, { 116, 119, 116, 118, 0 },
            { 118, 121, 118, 120, 0 }, { 119.2m, 122, 119, 121.5m, HIGH }, { 121, 121, 118, 119, 0 },
            { 119, 120, 118.5m, 119, 0 }, { 119, 119.5m, 118.5m, 119, LOW },
        };

        static List<Bar> series()
        {
            var map = new List<Bar>();
            for (int i = 0; i < rows.GetLength(0); i++)
                map.Add(new Bar(i, 20240101 + i, 100000, rows[i, 0], rows[i, 1], rows[i, 2], rows[i, 3], 0, (int)rows[i, 4], 2, 0));
            return map;
        }

        // Starts a model at the low of bar 0 and updates it with the bars 1 to last.
        static TAmodel track(List<Bar> map, int last)
        {
            // The 0 starts the model at a low, where the example's 1 starts at a high; the 2
            // matches the frame given to every bar.
            var model = new TAmodel(map[0], 0, 2);
            for (int i = 1; i <= last; i++)
                model.update(ref map, i, 0);
            return model;
        }

        static int wave(TAmodel model)
        {
            return (int)((model.status >> 19) & 7);
        }

        [Fact]
        public void UpdateTracksTheModelUntilABarReachesTheTrendLine()
        {
            var map = series();
            var model = track(map, 18);
            Assert.Equal(4, wave(model));
            // The points are bar 0's low of 100, bar 8's high of 120, bar 12's low of 112 and bar
            // 16's high of 122.
            Assert.Equal(new[] { 0, 8, 12, 16, 0, 0 }, model.N);
            Assert.Equal(new[] { 100m, 120m, 112m, 122m, 0m, 100m }, model.R);
            // The trend line through (0, 100) and (12, 112) has slope 1. The target line through
            // (8, 120) and (16, 122) has slope 0.25 and crosses bar 0 at 118.
            Assert.Equal(new[] { 1m, 100m }, new[] { model.aT, model.bT });
            Assert.Equal(new[] { 0.25m, 118m }, new[] { model.aG, model.bG });
            // The two lines meet where x + 100 = 0.25x + 118, so 0.75x = 18, giving bar 24 at
            // price 124, the first target. From 112 on, the targets step down by 12.
            Assert.Equal(24, model.CT);
            Assert.Equal(new[] { 124m, 122m, 112m, 100m, 88m, 76m }, model.Targ);
            Assert.Equal(MASK_ATR, model.status & (MASK_ATR | MASK_MDR | MASK_CLOSED | MASK_EMPTY));

            model.update(ref map, 19, 0);
            // Bar 19's low of 118.5 is under the trend line's 119 there, so the model closes and
            // records the touch at bar 19 and price 119.
            Assert.Equal(MASK_CLOSED | MASK_TOUCH, model.status & (MASK_CLOSED | MASK_TOUCH | MASK_EMPTY));
            Assert.Equal(new[] { 19, 19 }, new[] { model.FT, model.TT });
            Assert.Equal(119m, model.first_touch);
            Assert.Equal(3, model.newModelFlag);

            uint closed = model.status;
            // A closed model ignores a further update and hands back its unchanged status.
            Assert.Equal(closed, model.update(ref map, 18, 0));
        }

        [Fact]
        public void StartBrokenAtOnceTurnsEmpty()
        {
            var map = series();
            // A low of 99, under the starting low of 100, breaks the model at bar 1. Placed at bar
            // 10 instead, it breaks the model during half-wave 2.
            map[1].d[4] = 99;
            Assert.True((track(map, 1).status & MASK_EMPTY) > 0);

            map = series();
            map[10].d[4] = 99;
            var model = track(map, 10);
            Assert.Equal(2, wave(model));
            Assert.True((model.status & MASK_EMPTY) > 0);
        }

        [Fact]
        public void CheckRecordsTouchesAndBreaksWithoutTakingPoints()
        {
            var map = series();
            var model = track(map, 18);
            // check records the touch at bar 19 but, unlike update, does not close the model.
            model.check(ref map, 19, 0);
            Assert.Equal(MASK_TOUCH, model.status & (MASK_TOUCH | MASK_CLOSED | MASK_EMPTY));
            Assert.Equal(new[] { 19, 19 }, new[] { model.FT, model.TT });
            Assert.Equal(new[] { 119m, 119m }, new[] { model.first_touch, model.last_touch });

            model = new TAmodel(map[0], 0, 2);
            for (int i = 1; i <= 12; i++)
                model.check(ref map, i, 0);
            Assert.Equal(1, wave(model));
            // Fed only through check, the model stays at half-wave 1 and takes no second point.
            Assert.Equal(0, model.N[1]);

            model = track(map, 8);
            map[9].d[4] = 99;
            model.check(ref map, 9, 0);
            Assert.Equal(MASK_EMPTY | MASK_DIR_DOWN, model.status & (MASK_EMPTY | MASK_DIR_DOWN));
            Assert.Equal(2, wave(model));
        }

        [Fact]
        public void CheckBarsFiltersByLengthAndFlagsCrossings()
        {
            var map = series();
            var model = track(map, 19);
            // Spans of 8, 4 and 4 bars pass the minimums b_7 = 7 and b_3 = 3.
            Assert.Equal(1, model.checkBars(ref map));
            Assert.Equal(MASK_X24, model.status & (MASK_X13 | MASK_X24 | MASK_EMPTY));

            model = track(map, 19);
            // A first span of 6 bars is under 7, which empties the model.
            model.N[1] = 6;
            Assert.Equal(0, model.checkBars(ref map));
            Assert.True((model.status & MASK_EMPTY) > 0);

            model = track(map, 19);
            // A third span of 2 bars, from bar 12 to bar 14, is under 3, so the model drops back
            // to half-wave 3 without emptying.
            model.N[3] = 14;
            Assert.Equal(0, model.checkBars(ref map));
            Assert.Equal(3, wave(model));
            Assert.Equal(0u, model.status & MASK_EMPTY);

            model = track(map, 19);
            // New bodies for bars 12 and 16 turn the X24 flag into X13.
            map[12].d[2] = 101.5m;
            map[12].d[5] = 102;
            map[16].d[2] = 120;
            Assert.Equal(1, model.checkBars(ref map));
            Assert.Equal(MASK_X13, model.status & (MASK_X13 | MASK_X24 | MASK_EMPTY));
        }

        [Fact]
        public void CheckRepersFrameAcceptsOneFrameEitherSide()
        {
            var model = new TAmodel(series()[0], 0, 2);
            // Frames 1 to 3 fall within min_fr_diff and max_fr_diff, one frame either side of 2.
            Assert.Equal(new[] { 0, 1, 1, 1, 0 }, new[] { 0, 1, 2, 3, 4 }.Select(f => model.checkRepersFrame(f, 0)));
        }

        [Fact]
        public void PrintWritesTheReport()
        {
            var map = series();
            var model = track(map, 19);
            model.checkBars(ref map);
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            Assert.Equal(1, model.print(ref writer, ref map));
            writer.Flush();
            string[] lines = new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd().Split('\n');
            // The rows pair each R with its Targ, running from 100 with 124 down to 0 with 88. X24
            // marks the bar 8 row and TCH the bar 16 row, and the trailing newline leaves an empty
            // last element.
            Assert.Equal(new[]
            {
                "ATR",
                "frame: 2 repers:2,2,2,2,0",
                "       0      0 100.0000 124.0000        ",
                "20240109 100000 120.0000 122.0000         X24",
                "20240113 100000 112.0000 112.0000        ",
                "20240117 100000 122.0000 100.0000     TCH",
                "       0      0 0.0000 88.0000        ",
                "T5=0 CT=24 aT=1 bT=100 aG=0.25 bG=118.00",
                "",
            }, lines);
        }

        [Fact]
        public void FollowOnModelStartsFromPointThreeAndTracksWave5()
        {
            var map = series();
            // The follow-on keeps point 1 at bar 0, takes the old bar 16 high of 122 as its point
            // 2, and starts open at half-wave 2.
            var model = new TAmodel(track(map, 19), 2);
            Assert.Equal(2, wave(model));
            Assert.Equal(0u, model.status & MASK_CLOSED);
            Assert.Equal(new[] { 0, 16 }, new[] { model.N[0], model.N[1] });
            Assert.Equal(new[] { 100m, 122m, 122m }, new[] { model.R[0], model.R[1], model.R1 });

            // The series mirrored at 120 falls from the high of bar 0. Bar 19 goes past point 3
            // without reaching the trend line and asks for a new third point, and bar 20 goes lower.
            map.Clear();
            for (int i = 0; i < 19; i++)
                map.Add(new Bar(i, 20240101 + i, 100000, 240 - rows[i, 0], 240 - rows[i, 2], 240 - rows[i, 1], 240 - rows[i, 3], 0, (int)(rows[i, 4] == HIGH ? LOW : rows[i, 4] == LOW ? HIGH : 0), 2, 0));
            map.Add(new Bar(19, 20240120, 100000, 119, 120, 116, 116.5m, 0, 2, 2, 0));
            map.Add(new Bar(20, 20240121, 100000, 116.5m, 119, 115, 115.5m, 0, LOW, 2, 0));
            model = new TAmodel(map[0], 1, 2);
            for (int i = 1; i <= 19; i++)
                model.update(ref map, i, 0);
            Assert.Equal(1, model.newModelFlag);
            // The follow-on re-reads bar 19 and then takes bar 20's low of 115 as point 5.
            model = new TAmodel(model, 4);
            model.update(ref map, 19, 0);
            model.update(ref map, 20, 0);
            Assert.Equal(5, wave(model));
            Assert.Equal(20, model.N[5]);
            Assert.Equal(115m, model.R[5]);
        }

        [Fact]
        public void GetTargetsFallsBackWhenTheCutPointIsFarOrMissing()
        {
            var model = new TAmodel(series()[0], 0, 2);
            model.N[3] = 10;
            model.R = new[] { 100m, 130m, 110m, 140m, 0m, 0m };
            model.aT = 1; model.bT = 100;
            model.aG = 0.9m; model.bG = 130;
            model.getTargets();
            // Solving x + 100 = 0.9x + 130 gives 0.1x = 30, so the lines meet at bar 300 and MDR
            // is set.
            Assert.Equal(300, model.CT);
            Assert.True((model.status & MASK_MDR) > 0);
            // The fallback targets are R[3], R[1], R[0] and 60, which lies as far below R[0] as
            // R[3] lies above it; the meeting target is 0.
            Assert.Equal(new[] { 0m, 140m, 130m, 100m, 60m, 0m }, model.Targ);

            model = new TAmodel(series()[0], 0, 2);
            model.R = new[] { 100m, 130m, 110m, 140m, 0m, 0m };
            // Equal slopes never meet, so CT falls to 0 and neither MDR nor ATR is set, yet the
            // same fallback targets come out.
            model.aT = model.aG = 1;
            model.CT = 5;
            model.getTargets();
            Assert.Equal(0, model.CT);
            Assert.Equal(0u, model.status & (MASK_MDR | MASK_ATR));
            Assert.Equal(new[] { 0m, 140m, 130m, 100m, 60m, 0m }, model.Targ);
        }
    }
}
