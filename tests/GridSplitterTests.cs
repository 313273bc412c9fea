/*
 * Drives a GridSplitterV4 subclass, Probe, with synthetic mouse events on a 500 by 300 area. It
 * checks the cell rectangles, the cursor, the raised events, collapsing near the edges, resizing
 * and painting. Cells are indexed column by column, so the index is column × 3 + row and cell[4]
 * is the middle cell. Each cell after a line starts one pixel past it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GridSplitter;
using Xunit;

namespace Tests
{
    public class GridSplitterTests
    {
        // Lines at x=50 and x=450, y=30 and y=270.
        class Probe : GridSplitterV4
        {
            public List<string> raised = new List<string>();

            public Probe() : base(new Size(500, 300))
            {
                DraggingLeftAxis += (s, e) => raised.Add("left");
                DraggingRightAxis += (s, e) => raised.Add("right");
                DraggingTopAxis += (s, e) => raised.Add("top");
                DraggingBottomAxis += (s, e) => raised.Add("bottom");
                Resized += (s, e) => raised.Add("resized");
            }

            /// <summary>
            /// Every event carries the left button, with no clicks for move and one for down and
            /// up. A move sent between down and up therefore acts as a drag.
            /// </summary>
            public void move(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
            public void down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            public void up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }

            // Hovers over a line, presses it, drags it to (x1, y1) and lets go.
            public void drag(int x0, int y0, int x1, int y1)
            {
                move(x0, y0);
                down(x0, y0);
                move(x1, y1);
                up(x1, y1);
            }
        }

        [Fact]
        public void LaysOutNineCellsTenPercentInFromTheEdges()
        {
            var grid = new Probe();
            // The lines sit ten percent in, at 50, 450, 30 and 270. That makes the middle column
            // 450 − 51 = 399 wide and the middle row 270 − 31 = 239 high.
            Assert.Equal(new[]
            {
                new Rectangle(0, 0, 50, 30), new Rectangle(0, 31, 50, 239), new Rectangle(0, 271, 50, 30),
                new Rectangle(51, 0, 399, 30), new Rectangle(51, 31, 399, 239), new Rectangle(51, 271, 399, 30),
                new Rectangle(451, 0, 50, 30), new Rectangle(451, 31, 50, 239), new Rectangle(451, 271, 50, 30),
            }, grid.cell);
        }

        [Fact]
        public void DraggingEachLineRaisesItsEventAndResizesTheCells()
        {
            var grid = new Probe();
            grid.move(50, 150);
            Assert.Equal(Cursors.SizeWE, grid.Cursor);
            grid.drag(50, 150, 80, 150);
            Assert.Equal(Cursors.Arrow, grid.Cursor);
            grid.drag(450, 150, 400, 150);
            grid.drag(250, 30, 250, 60);
            grid.drag(250, 270, 250, 200);
            grid.move(250, 250);
            Assert.Equal(new[] { "left", "right", "top", "bottom" }, grid.raised);
            // After the four drags the lines are at 80, 400, 60 and 200, so the middle cell runs
            // from 81 to 400 across and from 61 to 200 down.
            Assert.Equal(new Rectangle(81, 61, 319, 139), grid.cell[4]);
            Assert.Equal(new Rectangle(401, 201, 100, 100), grid.cell[8]);
        }

        [Fact]
        public void DraggedLinesKeepClearOfTheirPartnerAndCollapseNearTheEdge()
        {
            var grid = new Probe();
            // A left line dragged to 420 stops at 389, 61 pixels short of the right line at 450.
            // The right line, pulled past it next, stays at 450.
            grid.drag(50, 150, 420, 150);
            Assert.Equal(389, grid.cell[0].Width);
            grid.drag(450, 150, 100, 150);
            Assert.Equal(451, grid.cell[6].X);
            // The bottom line stops at 91, again 61 pixels below the top line at 30.
            grid.drag(250, 270, 250, 10);
            Assert.Equal(new Rectangle(0, 92, 389, 209), grid.cell[2]);

            grid = new Probe();
            // A line dropped this close to its edge collapses and sits 10 pixels in from the edge,
            // not where it was let go.
            grid.drag(50, 150, 5, 150);
            Assert.True(grid.IsLeftCollapsed);
            Assert.Equal(10, grid.cell[0].Width);
            grid.drag(10, 150, 30, 150);
            Assert.False(grid.IsLeftCollapsed);
            Assert.Equal(30, grid.cell[0].Width);
            grid.drag(450, 150, 495, 150);
            grid.drag(250, 30, 250, 2);
            grid.drag(250, 270, 250, 298);
            Assert.Equal(new[] { true, true, true }, new[] { grid.IsRightCollapsed, grid.IsTopCollapsed, grid.IsBottomCollapsed });
            // The collapsed right, top and bottom lines sit at 490, 10 and 290, and the left line
            // is back at 30. The middle cell is therefore 490 − 31 = 459 wide and 290 − 11 = 279
            // high.
            Assert.Equal(new Rectangle(31, 11, 459, 279), grid.cell[4]);
        }

        [Fact]
        public void GrabZonesAreBoundedStrictly()
        {
            var grid = new Probe();
            var cursors = new List<Cursor>();
            // The grab zone reaches 2 pixels either side of the line at 50: 48 and 52 show the
            // resize cursor, while 47 and 53 do not.
            foreach (int x in new[] { 47, 48, 52, 53 })
            {
                grid.move(x, 150);
                cursors.Add(grid.Cursor);
            }
            grid.move(250, 28);
            cursors.Add(grid.Cursor);
            Assert.Equal(new[] { Cursors.Arrow, Cursors.SizeWE, Cursors.SizeWE, Cursors.Arrow, Cursors.SizeNS }, cursors);

            var pressed = new List<int?>();
            foreach (var p in new[] { new Point(20, 150), new Point(250, 10), new Point(250, 290), new Point(480, 150), new Point(50, 150), new Point(20, 10) })
            {
                grid.move(p.X, p.Y);
                grid.down(p.X, p.Y);
                grid.up(p.X, p.Y);
                pressed.Add(grid.cellIndex);
            }
            // Each press in an edge-middle cell reports that cell's column-major index; for
            // example, (20, 150) is column 0, row 1, so it gives 1. The press on a line and the
            // press in corner cell 0 leave cellIndex null.
            Assert.Equal(new int?[] { 1, 3, 5, 7, null, null }, pressed);
        }

        [Fact]
        public void DraggingInACellRaisesDraggingPlotWithEachStep()
        {
            var grid = new Probe();
            var plots = new List<object>();
            grid.DraggingPlot += (s, e) => plots.Add(new object[] { s, e.mouseDragDelta });
            grid.move(250, 150);
            grid.down(250, 150);
            grid.move(253, 149);
            grid.move(246, 149);
            grid.up(246, 149);
            grid.move(260, 160);
            Assert.Equal(4, grid.cellIndex);
            // Moving 3 right and 1 up inside the 399 by 239 middle cell gives 3/399 and −1/239.
            // The next move, 7 left, gives −7/399 and 0, and the move after release adds nothing.
            Assert.Equal(new object[]
            {
                new object[] { 4, new PointF(3f / 399, -1f / 239) },
                new object[] { 4, new PointF(-7f / 399, 0) },
            }, plots);
        }

        [Fact]
        public void ResizeKeepsTheLinesInPlace()
        {
            var grid = new Probe();
            grid.Size = new Size(600, 400);
            // Growing by 100 each way leaves the left and top lines at 50 and 30. The right and
            // bottom lines keep their 50 and 30 from the far edges, moving to 550 and 370, and no
            // axis event fires.
            Assert.Equal(new Rectangle(51, 31, 499, 339), grid.cell[4]);
            Assert.Equal(new[] { "resized" }, grid.raised);

            grid = new Probe();
            grid.drag(450, 150, 350, 150);
            grid.Size = new Size(400, 200);
            // The right line, dragged to 350, is 150 from the edge, so shrinking to 400 by 200
            // puts it at 250 and the bottom line at 170.
            Assert.Equal(new Rectangle(51, 31, 199, 139), grid.cell[4]);
            Assert.Equal(new Rectangle(251, 171, 150, 30), grid.cell[8]);
        }

        [Fact]
        public void PaintsTheLinesWhileTheBorderIsVisible()
        {
            var grid = new Probe();
            var bitmap = new Bitmap(500, 300);
            grid.DrawToBitmap(bitmap, new Rectangle(0, 0, 500, 300));
            Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(50, 150).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(250, 270).ToArgb());

            grid.IsCellBorderVisible = false;
            grid.DrawToBitmap(bitmap, new Rectangle(0, 0, 500, 300));
            Assert.NotEqual(Color.Black.ToArgb(), bitmap.GetPixel(50, 150).ToArgb());
        }
    }
}
