/*
 * Implements a user control that splits its area into a 3×3 grid of cells with two draggable
 * vertical lines and two draggable horizontal lines. On a press, the mouse handlers decide whether
 * a line or a cell was grabbed. On each move they then either reposition the grabbed line within
 * limits and rebuild the cell rectangles, or report the pointer's step as a fraction of the middle
 * cell. The four line point pairs are the shared state: the grab zones, the cell array and the
 * painted lines are all derived from them, and LinesGrabAreaUpdate refreshes zones and then cells
 * after a line changes. On resize the left and top lines stay in place, while the right and bottom
 * lines keep their distance from the far edges.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GridSplitter
{
    public class GridSplitterV4 : UserControl
    {
        /// <summary>
        /// Each axis event is raised only from a drag on that line, after LinesGrabAreaUpdate has
        /// moved it and rebuilt the cells, so handlers see the new layout. Sender and arguments are
        /// both null, so handlers must read public fields such as cell, mouseDragDelta or the
        /// collapse flags.
        /// </summary>
        public event MouseDelegat DraggingLeftAxis;
        public void OnDraggingLeftAxis()
        {
            if (DraggingLeftAxis != null)
            {
                DraggingLeftAxis(null, null);
            }
        }
        public event MouseDelegat DraggingRightAxis;
        public void OnDraggingRightAxis()
        {
            if (DraggingRightAxis != null)
            {
                DraggingRightAxis(null, null);
            }
        }
        public event MouseDelegat DraggingBottomAxis;
        public void OnDraggingBottomAxis()
        {
            if (DraggingBottomAxis != null)
            {
                DraggingBottomAxis(null, null);
            }
        }
        public event MouseDelegat DraggingTopAxis;
        public void OnDraggingTopAxis()
        {
            if (DraggingTopAxis != null)
            {
                DraggingTopAxis(null, null);
            }
        }
        /// <summary>
        /// The sender slot carries the cell index chosen on mouse down, boxed from int?, so it
        /// arrives as null when the press was on a corner cell or a grab zone.
        /// </summary>
        public event MouseDelegat DraggingPlot;
        public void OnDraggingPlot(int? indexOfCell, MouseDraggingEventArgs e)
        {
            if (DraggingPlot != null)
            {
                DraggingPlot(indexOfCell, e);
            }
        }
        /// <summary>
        /// Uses the nested EventHandler delegate declared below, not System.EventHandler. OnResized
        /// always passes null as sender, and the size-change handler passes null arguments.
        /// </summary>
        public event EventHandler Resized;
        public void OnResized(object sender, EventArgs e)
        {
            if (Resized != null)
            {
                Resized(null, e);
            }
        }

        /// <summary>
        /// Declaring EventHandler here hides System.EventHandler inside this class, so the
        /// SizeChanged wiring in InitializeComponent has to name System.EventHandler in full.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);
        public delegate void MouseDelegat(object sender, MouseDraggingEventArgs e);

        /// <summary>
        /// Names the line being dragged; None is also passed to the update methods to mean rebuild
        /// everything without moving a line.
        /// </summary>
        public enum Drag { Left, Right, Top, Bottom, None };
        /// <summary>
        /// A single instance is reused for every DraggingPlot event, so a handler that keeps the
        /// argument sees it overwritten by the next move.
        /// </summary>
        MouseDraggingEventArgs mouseArgs = new MouseDraggingEventArgs();
        /// <summary>
        /// Set on each mouse down by GetClickedCellIndex and forwarded with every plot drag step.
        /// </summary>
        public int? cellIndex = null;
        /// <summary>
        /// Cells are stored column by column: indices 0–2 are the left column, 3–5 the middle, 6–8
        /// the right, and each column runs top, middle, bottom, so i % 3 is the row and i / 3 the
        /// column.
        /// </summary>
        public Rectangle[] cell = new Rectangle[9];
        /// <summary>
        /// Each line is a pair of endpoints spanning the whole control; index 0 holds the
        /// coordinate every calculation reads, and index 1 is kept equal to it for drawing.
        /// </summary>
        Point[] leftLine = new Point[2];
        Point[] rightLine = new Point[2];
        Point[] topLine = new Point[2];
        Point[] bottomLine = new Point[2];
        float[] proportions = new float[6];
        /// <summary>
        /// Updated on every drag move, not only on the press, so it holds the previous pointer
        /// position and each delta is the step since the last MouseMove.
        /// </summary>
        Point mouseLastDownClickCoord = Point.Empty;
        /// <summary>
        /// Pixel step of the latest move; LinesGrabAreaUpdate adds it to the dragged line.
        /// </summary>
        public Point mouseDragDelta = Point.Empty;
        public PointF mouseDragDeltaProcentile = PointF.Empty;
        Drag draggingWhat = Drag.None;

        /// <summary>
        /// True from a press on a grab zone until mouse up; while set, MouseMove moves the line
        /// named by draggingWhat instead of updating the cursor.
        /// </summary>
        private bool IsLinesGrabbed;
        /// <summary>
        /// Open bounds of the grab zones: V1 for the left line, V2 for the right, H1 for the top,
        /// H2 for the bottom. With grabZoneWidth 3 and strict comparisons, a line at x 50 gives
        /// V1Left 47 and V1Right 53, so pixels 48 to 52 count as on it.
        /// </summary>
        int V1Left;
        int V1Right;
        int V2Left;
        int V2Right;
        int H1Top;
        int H1Bottom;
        int H2Top;
        int H2Bottom;
        /// <summary>
        /// True from a press outside every grab zone until mouse up; it drives the DraggingPlot
        /// path in MouseMove.
        /// </summary>
        private bool IsPlotDrag;
        /// <summary>
        /// A line cannot come closer than this to its partner line; with the right line at 450, the
        /// left line stops at 389.
        /// </summary>
        int minimumSpaceBetweenCells = 60;
        int grabZoneWidth = 3;
        /// <summary>
        /// Scratch value holding a line's candidate position before the limits are checked.
        /// </summary>
        int junkTemp;
        int gridWidth = 1;
        Color gridColor = Color.Black;
        /// <summary>
        /// Built once in the constructor from gridColor and gridWidth, so later changes to those
        /// fields do not change drawing; disposed in Dispose.
        /// </summary>
        Pen gridPen;
        /// <summary>
        /// Size before the latest SizeChanged, used to tell growth from shrinking and to keep the
        /// right and bottom lines at a fixed distance from the far edges.
        /// </summary>
        Size lastSize = new Size();
        /// <summary>
        /// Defines how close does a cell needs to be to an edge to get auto-collapsed
        /// </summary>
        int collapseSpace = 10;
        public bool CanHideInfo = false;
        public int RightInfoWidth = 10;
        [System.ComponentModel.EditorBrowsable()]
        public bool IsCellBorderVisible = true;
        [System.ComponentModel.EditorBrowsable()]
        public bool ConstrainProportion
        {
            get { return constrainProportion; }
            set { constrainProportion = value; }
        }
        bool constrainProportion = true;
        bool IsHighlight = false;
        /// <summary>
        /// Each collapse flag is set when a drag pushes its line into the collapse zone, and
        /// cleared at the start of the next drag step on that line before the new position is
        /// checked.
        /// </summary>
        public bool IsLeftCollapsed = false;
        public bool IsRightCollapsed = false;
        public bool IsTopCollapsed = false;
        public bool IsBottomCollapsed = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// lastSize is set before Size, so a SizeChanged raised by that assignment sees no growth,
        /// and SetCellSizes then places all four lines afresh. For a 500×400 size the lines start
        /// at x 50 and 450 and at y 40 and 360.
        /// </summary>
        public GridSplitterV4(Size tempSize)
        {
            InitializeComponent();
            lastSize = tempSize;
            this.Size = tempSize;
            // These styles make the control paint itself double-buffered and repaint on every
            // resize; UpdateStyles applies them.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserMouse, true);
            
            UpdateStyles();
            SetCellSizes((int)(Width * 0.1f), (int)(Height * 0.1f));
            gridPen = new Pen(gridColor, gridWidth);
           
            
        }

        /// <summary>
        /// Places the left and right lines width pixels in from each side and the top and bottom
        /// lines height pixels in from top and bottom. The 100×100 sizes do not last: the lines are
        /// read from the cell locations, then every width and height is recomputed from the lines.
        /// </summary>
        public void SetCellSizes(int width, int height)
        {
            cell[0] = new Rectangle(new Point(0, 0), new Size(100, 100));
            cell[1] = new Rectangle(new Point(0, height), new Size(100, 100));
            cell[2] = new Rectangle(new Point(0, Height - height), new Size(100, 100));
            cell[3] = new Rectangle(new Point(width, 0), new Size(100, 100));
            cell[4] = new Rectangle(new Point(width, height), new Size(100, 100));
            cell[5] = new Rectangle(new Point(width, Height - height), new Size(100, 100));
            cell[6] = new Rectangle(new Point(Width - width, 0), new Size(100, 100));
            cell[7] = new Rectangle(new Point(Width - width, height), new Size(100, 100));
            cell[8] = new Rectangle(new Point(Width - width, Height - height), new Size(100, 100));

            leftLine[0] = cell[3].Location;
            leftLine[1] = new Point(cell[3].X, Height);
            rightLine[0] = cell[6].Location;
            rightLine[1] = new Point(cell[6].X, Height);
            topLine[0] = cell[1].Location;
            topLine[1] = new Point(Width, cell[1].Y);
            bottomLine[0] = cell[2].Location;
            bottomLine[1] = new Point(Width, cell[2].Y);
            CellsAreaUpdate(Drag.None);
            // Moves the grab zones to the new lines, so the hit tests in MouseMove and MouseDown
            // match what is drawn.
            LinesGrabAreaUpdate(Drag.None);
            Refresh();
            
        }

        /// <summary>
        /// Recomputes only the cell edges beside the given line: Left and Right set the widths and
        /// x of two columns, Top and Bottom set the heights and y of two rows, and None does all
        /// four. A line's own pixel belongs to no cell, because the cell after it starts one pixel
        /// later. With Width 500 and lines at 50 and 450, this gives a left column of width 50, a
        /// middle column at x 51 of width 399, and a right column at x 451 of width 50.
        /// </summary>
        private void CellsAreaUpdate(Drag g)
        {
            switch (g)
            {
               
                case Drag.Left:
                    for (int i = 0; i < 3; i++)
                    {
                        cell[i].Width = leftLine[0].X;
                        cell[i + 3].X = leftLine[0].X + 1;
                        cell[i + 3].Width = rightLine[0].X - leftLine[0].X - 1;
                    }
                    break;
                case Drag.Right:
                    for (int i = 3; i < 6; i++)
                    {
                        cell[i].Width = rightLine[0].X - leftLine[0].X - 1;
                        cell[i + 3].X = rightLine[0].X + 1;
                        cell[i + 3].Width = Width - rightLine[0].X;
                    }
                    break;
                case Drag.Top:
                    for (int i = 0; i < 9; i += 3)
                    {
                        cell[i].Height = topLine[0].Y;
                        cell[i + 1].Y = topLine[0].Y + 1;
                        cell[i + 1].Height = bottomLine[0].Y - topLine[0].Y - 1;
                    }
                    break;
                case Drag.Bottom:
                    for (int i = 1; i < 9; i += 3)
                    {
                        cell[i].Height = bottomLine[0].Y - topLine[0].Y - 1;
                        cell[i + 1].Y = bottomLine[0].Y + 1;
                        cell[i + 1].Height = Height - bottomLine[0].Y;

                    }
                    break;
                case Drag.None:
                    // In the None case the second loop sets the middle column's width again, so
                    // its final value is right − left − 1.
                    for (int i = 0; i < 3; i++)
                    {
                        cell[i].Width = leftLine[0].X;
                        cell[i + 3].X = leftLine[0].X + 1;
                        cell[i + 3].Width = rightLine[0].X - leftLine[0].X;
                    }
                    for (int i = 3; i < 6; i++)
                    {
                        cell[i].Width = rightLine[0].X - leftLine[0].X - 1;
                        cell[i + 3].X = rightLine[0].X + 1;
                        cell[i + 3].Width = Width - rightLine[0].X;
                    }
                    for (int i = 0; i < 9; i += 3)
                    {
                        cell[i].Height = topLine[0].Y;
                        cell[i + 1].Y = topLine[0].Y + 1;
                        cell[i + 1].Height = bottomLine[0].Y - topLine[0].Y - 1;
                    }
                    for (int i = 1; i < 9; i += 3)
                    {
                        cell[i].Height = bottomLine[0].Y - topLine[0].Y - 1;
                        cell[i + 1].Y = bottomLine[0].Y + 1;
                        cell[i + 1].Height = Height - bottomLine[0].Y;
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the line named by g by mouseDragDelta, checking first the minimum gap to its
        /// partner line and then the collapse zone at the control edge. It then rebuilds that
        /// line's grab zone and the affected cells. Drag.None moves no line and applies no limits;
        /// it only rebuilds all four grab zones from the current lines.
        /// </summary>
        private void LinesGrabAreaUpdate(Drag g)
        {
            switch (g)
            {
                case Drag.Left:
                    if (IsLeftCollapsed) { IsLeftCollapsed = false; }

                    // With the right line at 450, a step to 5 falls inside collapseSpace, so the
                    // line snaps to 10 and IsLeftCollapsed is set. A step to 420 fails the gap
                    // test and is clamped to 389.
                    junkTemp = leftLine[0].X + mouseDragDelta.X;
                    if (junkTemp < rightLine[0].X - minimumSpaceBetweenCells)
                    {
                        if (junkTemp > collapseSpace)
                        {
                            leftLine[0].X = junkTemp;
                            leftLine[1].X = junkTemp;
                        }
                        else
                        {
                            IsLeftCollapsed = true;
                            leftLine[0].X = collapseSpace;
                            leftLine[1].X = leftLine[0].X;
                        }
                    }
                    else
                    {
                        leftLine[0].X = rightLine[0].X - 1 - minimumSpaceBetweenCells;
                        leftLine[1].X = leftLine[0].X;
                    }

                    V1Left = leftLine[0].X - grabZoneWidth;
                    V1Right = leftLine[0].X + grabZoneWidth;
                    break;
                case Drag.Right:
                    if (IsRightCollapsed) { IsRightCollapsed = false; }
                    // Mirror of the left case, measured from the right edge. With Width 500 the
                    // line collapses to 490 once a step reaches 490 or more, and it can come no
                    // nearer the left line than left + 61.
                    junkTemp = rightLine[0].X + mouseDragDelta.X;
                    if (junkTemp > leftLine[0].X + minimumSpaceBetweenCells)
                    {
                        if (junkTemp < Width - collapseSpace)
                        {
                            rightLine[0].X = junkTemp;
                            rightLine[1].X = junkTemp;
                        }
                        else
                        {
                            IsRightCollapsed = true;
                            rightLine[0].X = Width - collapseSpace;
                            rightLine[1].X = rightLine[0].X;
                        }
                    }
                    else
                    {
                        rightLine[0].X = leftLine[0].X + minimumSpaceBetweenCells + 1;
                        rightLine[1].X = rightLine[0].X;
                    }
                    V2Left = rightLine[0].X - grabZoneWidth;
                    V2Right = rightLine[0].X + grabZoneWidth;
                    break;
                case Drag.Top:
                    if (IsTopCollapsed) { IsTopCollapsed = false; }
                    // Same rules on the y axis, with bottomLine as the partner and the top edge
                    // for collapse.
                    junkTemp = topLine[0].Y + mouseDragDelta.Y;
                    if (junkTemp < bottomLine[0].Y - minimumSpaceBetweenCells)
                    {
                        if (junkTemp > collapseSpace)
                        {
                            topLine[0].Y = junkTemp;
                            topLine[1].Y = junkTemp;
                        }
                        else
                        {
                            IsTopCollapsed = true;
                            topLine[0].Y = collapseSpace;
                            topLine[1].Y = topLine[0].Y;
                        }
                    }
                    else
                    {
                        topLine[0].Y = bottomLine[0].Y - minimumSpaceBetweenCells - 1;
                        topLine[1].Y = topLine[0].Y;
                    }

                    
                    H1Top = topLine[0].Y - grabZoneWidth;
                    H1Bottom = topLine[0].Y + grabZoneWidth;
                    break;
                case Drag.Bottom:
                    if (IsBottomCollapsed) { IsBottomCollapsed = false; }
                    // Same rules as the right line, on the y axis against the bottom edge.
                    junkTemp = bottomLine[0].Y + mouseDragDelta.Y;
                    if (junkTemp > topLine[0].Y + minimumSpaceBetweenCells)
                    {
                        if (junkTemp < Height - collapseSpace)
                        {
                            bottomLine[0].Y = junkTemp;
                            bottomLine[1].Y = junkTemp;
                        }
                        else
                        {
                            IsBottomCollapsed = true;
                            bottomLine[0].Y = Height - collapseSpace;
                            bottomLine[1].Y = bottomLine[0].Y;
                        }
                    }
                    else
                    {
                        bottomLine[0].Y = topLine[0].Y + minimumSpaceBetweenCells + 1;
                        bottomLine[1].Y = bottomLine[0].Y;
                    }
                   
                    H2Top = bottomLine[0].Y - grabZoneWidth;
                    H2Bottom = bottomLine[0].Y + grabZoneWidth;
                    break;
                case Drag.None:
                    V1Left = leftLine[0].X - grabZoneWidth;
                    V1Right = leftLine[0].X + grabZoneWidth;
                    V2Left = rightLine[0].X - grabZoneWidth;
                    V2Right = rightLine[0].X + grabZoneWidth;

                    H1Top = topLine[0].Y - grabZoneWidth;
                    H1Bottom = topLine[0].Y + grabZoneWidth;
                    H2Top = bottomLine[0].Y - grabZoneWidth;
                    H2Bottom = bottomLine[0].Y + grabZoneWidth;
                    break;
                default:
                    break;
            }
            proportions[0] = (float)leftLine[0].X / (float)Width;
            proportions[1] = (float)rightLine[0].X / (float)Width;
            proportions[2] = (float)topLine[0].Y / (float)Height;
            proportions[3] = (float)bottomLine[0].Y / (float)Height;

            // Only the cells beside the moved line are recomputed, since the other lines have not
            // moved.
            CellsAreaUpdate(g);
        }

        /// <summary>
        /// Hit-tests against the grab zones rather than the cell rectangles, so the zones must be
        /// current. It can only find cells 1, 3, 4, 5 and 7; presses on corner cells 0, 2, 6 and 8,
        /// or exactly on a zone edge, also leave cellIndex null.
        /// </summary>
        public void GetClickedCellIndex(Point e)
        {
            // leaves cellIndex null if clicked on lines grabzones
            cellIndex = null;
            if (e.X > V1Right && e.X < V2Left)
            {
                if (e.Y > H1Bottom && e.Y < H2Top)
                {
                    cellIndex = 4;
                    return;
                }
                else if (e.Y > H2Bottom)
                {
                    cellIndex = 5;
                    return;
                }
                else if (e.Y < H1Top)
                {
                    cellIndex = 3;
                    return;
                }
            }
            else if (e.X > V2Right)
            {
                if (e.Y > H1Bottom && e.Y < H2Top)
                {
                    cellIndex = 7;
                    return;
                }
            }
            else if (e.X < V1Left)
            {
                if (e.Y > H1Bottom && e.Y < H2Top)
                {
                    cellIndex = 1;
                    return;
                }
            }
        }

        /// <summary>
        /// With no grabbed line, this sets the cursor from the hover position, and MouseDown later
        /// reads that cursor to decide what was grabbed. Vertical zones are tested first, so where
        /// a vertical and a horizontal zone cross, the vertical line wins. A plot drag only
        /// advances while the pointer is outside every zone.
        /// </summary>
        private void GridSplitterV4_MouseMove(object sender, MouseEventArgs e)
        {

            if (!IsLinesGrabbed)
            {
                if (e.X < V1Right && e.X > V1Left || e.X > V2Left && e.X < V2Right)
                {
                    Cursor = Cursors.SizeWE;
                }
                else if (e.Y < H1Bottom && e.Y > H1Top || e.Y > H2Top && e.Y < H2Bottom)
                {
                    Cursor = Cursors.SizeNS;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                    if (IsPlotDrag == true)
                    {
                        mouseDragDelta.X = e.X - mouseLastDownClickCoord.X;
                        mouseDragDelta.Y = e.Y - mouseLastDownClickCoord.Y;
                        mouseLastDownClickCoord = e.Location;
                        // Each axis reports the step as a fraction of the middle cell, 0 for no step.
                        if (mouseDragDelta.X != 0)
                        {
                            // For a 20-pixel step with the middle cell 399 wide, X becomes about
                            // 0.05.
                            mouseArgs.mouseDragDelta.X = (float)mouseDragDelta.X / cell[4].Width;
                        }
                        else
                        {
                            mouseArgs.mouseDragDelta.X = 0f;
                        }
                        if (mouseDragDelta.Y != 0)
                        {
                            mouseArgs.mouseDragDelta.Y = (float)mouseDragDelta.Y / cell[4].Height;
                        }
                        else
                        {
                            mouseArgs.mouseDragDelta.Y = 0f;
                        }
                        OnDraggingPlot(cellIndex, mouseArgs);
                        Refresh();
                    }
                }
            }
            else //IsLinesGrabbed==true
            {
                // Because each delta is the step since the previous move, a line that was clamped
                // or collapsed continues from its clamped position instead of following the
                // pointer's absolute position.
                mouseDragDelta.X = e.X - mouseLastDownClickCoord.X;
                mouseDragDelta.Y = e.Y - mouseLastDownClickCoord.Y;
                mouseLastDownClickCoord = e.Location;
                // The axis event is raised even when the limits kept the line still.
                switch (draggingWhat)
                {
                    case Drag.Left:
                        LinesGrabAreaUpdate(Drag.Left);
                        OnDraggingLeftAxis();
                        break;
                    case Drag.Right:
                        
                        LinesGrabAreaUpdate(Drag.Right);
                        OnDraggingRightAxis();
                        break;
                    case Drag.Top:
                        
                        LinesGrabAreaUpdate(Drag.Top);
                        OnDraggingTopAxis();
                        break;
                    case Drag.Bottom:
                        
                        LinesGrabAreaUpdate(Drag.Bottom);
                        OnDraggingBottomAxis();
                        break;
                    default:
                        break;
                }
                Refresh();
            }
          
        }

        /// <summary>
        /// Runs after MouseMove has set the cursor for this position and depends on it: the cursor
        /// type tells whether a vertical or a horizontal line is under the pointer, and the
        /// coordinate test picks which of the two. Any mouse button starts a drag, since the button
        /// is not checked.
        /// </summary>
        private void GridSplitterV4_MouseDown(object sender, MouseEventArgs e)
        {
            mouseLastDownClickCoord = e.Location;
            GetClickedCellIndex(e.Location);
            if (!IsLinesGrabbed)
            {
                // Inside a vertical zone, x ≤ V1Right means the left line's zone, because the
                // right line's zone lies wholly beyond it while the lines are more than six pixels
                // apart.
                if (e.X <= V1Right && Cursor == Cursors.SizeWE)
                {
                    draggingWhat = Drag.Left;
                    IsLinesGrabbed = true;
                }
                else if (e.X >= V2Left && Cursor == Cursors.SizeWE)
                {
                    draggingWhat = Drag.Right;
                    IsLinesGrabbed = true;
                }
                else if (e.Y <= H1Bottom && Cursor == Cursors.SizeNS)
                {
                    draggingWhat = Drag.Top;
                    IsLinesGrabbed = true;
                }
                else if (e.Y >= H2Top && Cursor == Cursors.SizeNS)
                {
                    draggingWhat = Drag.Bottom;
                    IsLinesGrabbed = true;
                }
                else
                {
                    IsPlotDrag = true;
                    IsLinesGrabbed = false;
                }
            }
        }



        /// <summary>
        /// Ends either kind of drag; after the cursor is reset, the next MouseMove sets it again
        /// from the hover position.
        /// </summary>
        private void GridSplitterV4_MouseUp(object sender, MouseEventArgs e)
        {
            if (IsLinesGrabbed == true)
            {
                IsLinesGrabbed = false;
                Cursor = Cursors.Arrow;
            }
            IsPlotDrag = false;

        }

        /// <summary>
        /// Draws only the four lines, from the endpoints set by drags, SetCellSizes or resizing;
        /// cells are not filled. With IsHighlight set, each cell's index is drawn at its top-left
        /// corner.
        /// </summary>
        private void GridSplitterV4_Paint(object sender, PaintEventArgs e)
        {

            if (IsCellBorderVisible == true)
            {
                e.Graphics.DrawLine(gridPen, leftLine[0], leftLine[1]);
                e.Graphics.DrawLine(gridPen, rightLine[0], rightLine[1]);
                e.Graphics.DrawLine(gridPen, topLine[0], topLine[1]);
                e.Graphics.DrawLine(gridPen, bottomLine[0], bottomLine[1]);
            }

            if (IsHighlight)
            {
                for (int i = 0; i < cell.Length; i++)
                {
                    e.Graphics.DrawString(i.ToString(), SystemFonts.DefaultFont, Brushes.Black, cell[i].Location);

                }
            }
        }

        /// <summary>
        /// On growth, the left and top lines keep their positions, read back from the grab zones
        /// (V1Left + grabZoneWidth is the left line's x). The right and bottom lines keep their
        /// distance from the far edges, so a width change from 500 to 600 moves a right line at 450
        /// to 550. On shrinking, the right and bottom lines are placed from the widths of cells 7
        /// and 5, the right column and bottom row. A zero height is skipped, leaving lastSize
        /// unchanged.
        /// </summary>
        private void GridSplitterV4_SizeChanged(object sender, EventArgs e)
        {
            if (Size.Height != 0)
            {
                if (this.Size.Width > lastSize.Width || this.Size.Height > lastSize.Height)
                {
                    leftLine[0] = new Point(V1Left + grabZoneWidth, 0);
                    leftLine[1] = new Point(leftLine[0].X, Height);
                    rightLine[0] = new Point(Width - (lastSize.Width - (V2Left + grabZoneWidth)), 0);
                    rightLine[1] = new Point(rightLine[0].X, Height);
                    topLine[0] = new Point(0, H1Top + grabZoneWidth);
                    topLine[1] = new Point(Width, topLine[0].Y);
                    bottomLine[0] = new Point(0, Height - (lastSize.Height - (H2Top + grabZoneWidth)));
                    bottomLine[1] = new Point(Width, bottomLine[0].Y);
                }
                else
                {
                    rightLine[0] = new Point(Width - cell[7].Width, 0);
                    rightLine[1] = new Point(rightLine[0].X, Height);
                    bottomLine[0] = new Point(0, Height - cell[5].Height);
                    bottomLine[1] = new Point(Width, bottomLine[0].Y);

                }
                // No limits are applied here, so the zones and cells are rebuilt for the lines
                // exactly as placed above.
                LinesGrabAreaUpdate(Drag.None);
                OnResized(sender, null);
                Refresh();
                lastSize = Size;
            }
        }

        /// <summary>
        /// Disposes the pen built in the constructor along with the designer container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                gridPen.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs first in the constructor, so a SizeChanged raised by the following Size assignment
        /// works on the default cell rectangles.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "GridSplitterV4";
            this.Paint += new PaintEventHandler(this.GridSplitterV4_Paint);
            this.MouseMove += new MouseEventHandler(this.GridSplitterV4_MouseMove);
            this.MouseDown += new MouseEventHandler(this.GridSplitterV4_MouseDown);
            this.MouseUp += new MouseEventHandler(this.GridSplitterV4_MouseUp);
            this.SizeChanged += new System.EventHandler(this.GridSplitterV4_SizeChanged);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Carries the plot drag step as fractions of the middle cell's width and height, filled in
        /// by MouseMove.
        /// </summary>
        public class MouseDraggingEventArgs : EventArgs
        {
            public PointF mouseDragDelta;
        }
    }
}
