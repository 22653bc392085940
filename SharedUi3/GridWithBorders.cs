/*
 * Draws lines over a grid panel once the panel's own rendering is done. It draws a horizontal line
 * across the full width at each row's Offset and a vertical line down the full height at each
 * column's Offset, then outlines the whole panel. Every line uses a pen built from GridLineBrush
 * and GridLineThickness. The three settings are dependency properties, so they can be set or bound
 * from XAML. By default the lines are shown, black and one unit thick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Alvovio.Diag.Ui.Net3
{
    public class GridWithBorders : Grid
    {
        /// <summary>
        /// Defaults: lines shown, black brush, thickness 1.0.
        /// </summary>
        public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(GridWithBorders), new UIPropertyMetadata(true));
        public static readonly DependencyProperty GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(GridWithBorders), new UIPropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty GridLineThicknessProperty = DependencyProperty.Register("GridLineThickness", typeof(double), typeof(GridWithBorders), new UIPropertyMetadata(1.0));

        public bool ShowGridLines
        {
            get { return (bool)GetValue(ShowGridLinesProperty); }
            set { SetValue(ShowGridLinesProperty, value); }
        }

        public Brush GridLineBrush
        {
            get { return (Brush)GetValue(GridLineBrushProperty); }
            set { SetValue(GridLineBrushProperty, value); }
        }

        public double GridLineThickness
        {
            get { return (double)GetValue(GridLineThicknessProperty); }
            set { SetValue(GridLineThicknessProperty, value); }
        }
        public GridWithBorders()
            : base()
        {
        }
        protected override void OnRender(DrawingContext dc)
        {
            // Called before the lines are drawn, so the background it paints does not cover them.
            base.OnRender(dc);
            if (ShowGridLines)
            {
                bool skipFirst = false;
                // Offset is where a row starts, so the first row always draws a line at y = 0. For
                // example, rows 20 and 30 high give lines at y = 0 and y = 20, and the bottom edge
                // comes from the outline drawn below. A grid with no row definitions draws no
                // horizontal lines here.
                foreach (RowDefinition rd in RowDefinitions)
                {
                    if (skipFirst == false)
                    {
                        dc.DrawLine(new Pen(GridLineBrush, GridLineThickness), new Point(0, rd.Offset), new Point(ActualWidth, rd.Offset));
                        skipFirst = false;
                    }
                }

                skipFirst = false;
                // The same applies to columns: a line sits at each column's left edge, and the
                // right edge comes from the outline.
                foreach (ColumnDefinition cd in ColumnDefinitions)
                {
                    if (skipFirst == false)
                    {
                        dc.DrawLine(new Pen(GridLineBrush, GridLineThickness), new Point(cd.Offset, 0), new Point(cd.Offset, ActualHeight));
                        skipFirst = false;
                    }
                }

                // The transparent fill leaves the grid's contents visible while the pen draws the
                // outer border at 0, 0, ActualWidth, ActualHeight.
                dc.DrawRectangle(Brushes.Transparent, new Pen(GridLineBrush, GridLineThickness), new Rect(0, 0, ActualWidth, ActualHeight));
            }
        }
    }
}
