/*
 * Opens a 500 by 300 window holding one GridSplitterV4 docked to fill it. Each line drag or resize
 * prints the nine cell rectangles to the console, and each plot drag prints its cell and step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GridSplitter;

namespace GridSplitterExample
{
    /// <summary>
    /// A form filled by one GridSplitterV4 that writes each of its events to the console.
    /// </summary>
    class Program : Form
    {
        GridSplitterV4 grid;

        Program()
        {
            Text = "GridSplitterV4";
            ClientSize = new Size(500, 300);
            grid = new GridSplitterV4(ClientSize);
            grid.Dock = DockStyle.Fill;
            grid.DraggingLeftAxis += (s, e) => printCells("left line moved");
            grid.DraggingRightAxis += (s, e) => printCells("right line moved");
            grid.DraggingTopAxis += (s, e) => printCells("top line moved");
            grid.DraggingBottomAxis += (s, e) => printCells("bottom line moved");
            // The sender is the index of the cell dragged in, and mouseDragDelta is the step
            // divided by that cell's width and height.
            grid.DraggingPlot += (s, e) => Console.WriteLine("plot dragged in cell {0}: step {1}", s, e.mouseDragDelta);
            grid.Resized += (s, e) => printCells("resized to " + grid.Size);
            Controls.Add(grid);
        }

        void printCells(string what)
        {
            Console.WriteLine("{0}: {1}", what, string.Join(" ", grid.cell));
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new Program());
        }
    }
}
