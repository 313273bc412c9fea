using System;
using System.Collections.Generic;
using System.IO;
using Skilful;

namespace ModelExample
{
    class Program
    {
        // Turning points of a falling series: a high, a low, a lower high, a new low, then the
        // rise that reaches the trend line. The bars between them move in a straight line.
        static int[] turns = { 0, 8, 12, 16, 19 };
        static decimal[] prices = { 140, 120, 128, 118, 121 };

        static List<Bar> makeBars()
        {
            var map = new List<Bar>();
            for (int t = 0; t < turns.Length; t++)
            {
                decimal p = prices[t];
                if (t % 2 == 0)    // a high with its extreme code set
                    map.Add(new Bar(turns[t], 20240101 + turns[t], 100000, p - 1, p, p - 2, p - 1, 0, 4, 2, 0));
                else               // a low with its extreme code set
                    map.Add(new Bar(turns[t], 20240101 + turns[t], 100000, p + 1, p + 2, p, p + 1, 0, 1, 2, 0));
                for (int i = turns[t] + 1; t + 1 < turns.Length && i < turns[t + 1]; i++)
                {
                    decimal mid = p + (prices[t + 1] - p) * (i - turns[t]) / (turns[t + 1] - turns[t]);
                    map.Add(new Bar(i, 20240101 + i, 100000, mid, mid + 1, mid - 1, mid, 0, 0, 2, 0));
                }
            }
            return map;
        }

        static void Main()
        {
            List<Bar> map = makeBars();
            var model = new TAmodel(map[0], 1, 2);    // starts at the high of the first bar
            for (int i = 1; i < map.Count; i++)
            {
                uint status = model.update(ref map, i, 0);
                Console.WriteLine("bar {0,2}: high {1,6} low {2,6} half-wave {3} status {4:X8}",
                    i, map[i].d[3], map[i].d[4], (status >> 19) & 7, status);
            }
            model.checkBars(ref map);
            var report = new StreamWriter(Console.OpenStandardOutput());
            model.print(ref report, ref map);
            report.Flush();
        }
    }
}
