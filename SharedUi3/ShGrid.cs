/*
 * WPF grid that, once loaded, builds its own rows, columns and children from the
 * Framework.Grid.ShGrid description in FromGrid. The Loaded handler opens a DbLang for translating
 * text, lays out an optional header row and one auto-width column per header, then adds one
 * auto-height row per description row, placing icons, text blocks and panels by cell type. Cells
 * carrying a nested description get a child ShGrid, created collapsed, which builds itself the
 * same way when loaded and is toggled by an ExpanderImage placed earlier in the same row.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3
{
    public class ShGrid : GridWithBorders
    {
        public ShGrid()
        {
            Loaded +=new RoutedEventHandler(ReportDetailsGrid_Loaded);
        }

        public static readonly DependencyProperty FromGridProperty = DependencyProperty.Register("FromGrid", typeof(Framework.Grid.ShGrid), typeof(ShGrid));
        public Framework.Grid.ShGrid FromGrid
        {
            get { return (Framework.Grid.ShGrid)GetValue(FromGridProperty); }
            set { SetValue(FromGridProperty, value); }
        }

        /// <summary>
        /// Column indexes of the last expander and status headers seen; -1 means no such header.
        /// </summary>
        int _ExpanderCol = -1;
        int _StatusCol = -1;

        void ReportDetailsGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (FromGrid != null)
            {
                // Unsubscribed only when a description is present, so the content is built once;
                // if FromGrid is still null at load, the handler stays attached and tries again on
                // the next Loaded.
                Loaded -= new RoutedEventHandler(ReportDetailsGrid_Loaded);
                ShowGridLines = FromGrid.ShowGridLines;
                // The language database stays open for the whole build because every header and
                // cell text is translated through it, and is disposed right after.
                using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new Framework.ObjectName()))
                {
                    this.CreateHeader(dbLang);
                    this.AddRows(dbLang); 
                }

                InvalidateVisual();
            }
        }

        private void CreateHeader(DbLang dbLang)
        {
            // With headers shown, row 0 is reserved for them and AddRows starts at row 1.
            if (FromGrid.ShowHeaders)
            {
                RowDefinitions.Add(CreateRowDefinition());
            }

            int colIndex = 0;
            foreach (Framework.Grid.Header header in FromGrid.Headers)
            {
                CheckHeaderType(header, colIndex);
                AddGridCol(header, colIndex);
                if (FromGrid.ShowHeaders)
                {
                    SetColumnText(dbLang, 0, colIndex, header);
                }
                colIndex++;
            }
        }

        private void CheckHeaderType(Framework.Grid.Header header, int colIndex)
        {
            Type type = header.GetType();
            if (typeof(Framework.Grid.ExpanderHeader).IsAssignableFrom(type))
            {
                _ExpanderCol = colIndex;
            }
            else if (typeof(Framework.Grid.StatusHeader).IsAssignableFrom(type))
            {
                _StatusCol = colIndex;
            }
        }

        private void AddGridStatusCol(DbLang dbLang, Framework.Grid.Header header, int rowIndex, int colIndex)
        {
            ColumnDefinition grdCol = new ColumnDefinition();
            GridLengthConverter converter = new GridLengthConverter();
            grdCol.Width = (GridLength)converter.ConvertFromString("Auto");
            ColumnDefinitions.Add(grdCol);
            if (FromGrid.ShowHeaders)
            {
                SetColumnText(dbLang, rowIndex, colIndex, header);
            }
        }

        private void SetColumnText(DbLang dbLang, int rowIndex, int colIndex, Framework.Grid.ShText shText)
        {
            TextBlock lbl = CreateTextBlock(dbLang, shText);
            lbl.SetValue(Grid.ColumnProperty, colIndex);
            lbl.SetValue(Grid.RowProperty, rowIndex);
            Children.Add(lbl);
        }

        private TextBlock CreateTextBlock(DbLang dbLang, Framework.Grid.ShText shText)
        {
            TextBlock lbl = new TextBlock();
            lbl.Text = dbLang.Text(shText.Text, App.Current.Iso);
            lbl.Margin = ConvertThickness(shText.Margin);
            if (shText.ShFont != null && shText.ShFont.IsBold)
            {
                lbl.FontWeight = FontWeights.Bold;
            }
            return lbl;
        }

        private void AddGridCol(Framework.Grid.Header header, int colIndex)
        {
            ColumnDefinition grdCol = new ColumnDefinition();
            GridLengthConverter converter = new GridLengthConverter();
            // Columns with the same index share the group name, e.g. GridCol2, so inside a shared
            // size scope nested and sibling grids line up column by column.
            grdCol.SharedSizeGroup = "GridCol" + colIndex.ToString();
            grdCol.Width = (GridLength)converter.ConvertFromString("Auto");
            ColumnDefinitions.Add(grdCol);
        }

        private void AddRows(DbLang dbLang)
        {
            // Row numbering follows the header choice made in CreateHeader: with headers, the
            // first data row is 1.
            int rowIndex = FromGrid.ShowHeaders ? 1 : 0;
            foreach (Framework.Grid.Row row in FromGrid.Rows)
            {
                AddRow(dbLang, row, rowIndex++);
            }
        }

        private void AddRow(DbLang dbLang, Framework.Grid.Row row, int rowIndex)
        {
            // Holds an expander created by an earlier cell in this row, so a nested grid is linked
            // to it only when the expander cell comes before the text cell.
            ExpanderImage expander = null;
            RowDefinitions.Add(CreateRowDefinition());
            int colIndex = 0;
            foreach (Framework.Grid.Cell cell in row.Cells)
            {
                Type type = cell.GetType();
                // The first matching branch wins, so the specific TextWithStatus test runs before
                // the general TextCell test; cells of any other type add nothing but still take a
                // column.
                if (typeof(Framework.Grid.ExpanderCell).IsAssignableFrom(type))
                {
                    expander = AddExpanderIcon(rowIndex, colIndex);
                }
                else if (typeof(Framework.Grid.StatusCell).IsAssignableFrom(type))
                {
                    AddIcon(rowIndex, colIndex, (cell as Framework.Grid.StatusCell).IconName + ".png");
                }
                else if (typeof(Framework.Grid.TextWithStatus).IsAssignableFrom(type))
                {
                    // The vertical panel holds the icon-and-text line on top and any nested grid
                    // beneath it.
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Vertical;
                    StackPanel colSp = new StackPanel();
                    colSp.Orientation = Orientation.Horizontal;
                    Image image = new Image();
                    image.Width = 14;
                    image.Height = 14;
                    image.Margin = new Thickness(2);
                    Uri uri = new Uri("/SharedUi3;component/Images/" + (cell as Framework.Grid.TextWithStatus).Status.IconName + ".png", UriKind.Relative);
                    BitmapImage source = new BitmapImage(uri);
                    image.Source = source;
                    colSp.Children.Add(image);
                    Framework.Grid.TextCell txtCell = cell as Framework.Grid.TextCell;
                    TextBlock lbl = CreateTextBlock(dbLang, txtCell.ShText);
                    lbl.Margin = lbl.Margin = ConvertThickness(txtCell.ShText.Margin);
                    colSp.Children.Add(lbl);
                    sp.Children.Add(colSp);
                    if (txtCell.ShGrid != null)
                    {
                        AddNewLevelGrid(expander, sp, txtCell);
                    }
                    sp.SetValue(Grid.ColumnProperty, colIndex);
                    sp.SetValue(Grid.RowProperty, rowIndex);
                    Children.Add(sp);
                }
                else if (typeof(Framework.Grid.TextCell).IsAssignableFrom(type))
                {
                    Framework.Grid.TextCell txtCell = cell as Framework.Grid.TextCell;
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Vertical;
                    TextBlock lbl = CreateTextBlock(dbLang, txtCell.ShText);
                    lbl.Margin = lbl.Margin = ConvertThickness(txtCell.ShText.Margin);
                    sp.Children.Add(lbl);
                    if (txtCell.ShGrid != null)
                    {
                        AddNewLevelGrid(expander, sp, txtCell);
                    }
                    sp.SetValue(Grid.ColumnProperty, colIndex);
                    sp.SetValue(Grid.RowProperty, rowIndex);
                    Children.Add(sp);
                }
                // Advanced for every cell, so column positions match each cell's place in the row
                // even when it adds no element.
                colIndex++;
            }
        }

        /// <summary>
        /// Creates the child grid collapsed and hands it its description; its own Loaded handler
        /// builds the contents. Without an expander in the row the child stays collapsed with
        /// nothing to open it.
        /// </summary>
        private void AddNewLevelGrid(ExpanderImage expander, StackPanel stackPanel, Framework.Grid.TextCell cell)
        {
            ShGrid newGrid = new ShGrid();
            newGrid.Margin = ConvertThickness(cell.ShGrid.Margin);
            newGrid.FromGrid = cell.ShGrid;
            newGrid.Visibility = Visibility.Collapsed;
            stackPanel.Children.Add(newGrid);

            if (expander != null)
            {
                expander.VisibleWhenOpen = newGrid;
            }
        }

        private Image AddIcon(int rowIndex, int colIndex, string iconName)
        {
            Image lbl = new Image();
            AddIcon(lbl, rowIndex, colIndex, iconName);

            return lbl;
        }

        private ExpanderImage AddExpanderIcon(int rowIndex, int colIndex)
        {
            ExpanderImage lbl = new ExpanderImage();
            // Bare file names are set here because AddIcon and the expander's hover handler both
            // prepend the Images folder themselves.
            lbl.Opened = "ExpandOpen.jpg";
            lbl.OpenedMouseOver = "ExpandOpenMouseOver.jpg";
            lbl.Closed = "ExpandClosed.jpg";
            lbl.ClosedMouseOver = "ExpandClosedMouseOver.jpg";
            AddIcon(lbl, rowIndex, colIndex, lbl.Closed);

            return lbl;
        }

        /// <summary>
        /// Fixed 16 by 16 icon, aligned top-left in its cell, loaded from the Images folder and
        /// placed at the given row and column.
        /// </summary>
        private void AddIcon(Image image, int rowIndex, int colIndex, string iconName)
        {
            image.Width = 16;
            image.Height = 16;
            image.HorizontalAlignment = HorizontalAlignment.Left;
            image.VerticalAlignment = VerticalAlignment.Top;
            image.Margin = new Thickness(2);

            Uri uri = new Uri("/SharedUi3;component/Images/" + iconName, UriKind.Relative);
            BitmapImage source = new BitmapImage(uri);
            image.Source = source;

            image.SetValue(Grid.ColumnProperty, colIndex);
            image.SetValue(Grid.RowProperty, rowIndex);
            Children.Add(image);
        }

        private RowDefinition CreateRowDefinition()
        {
            RowDefinition grdRow = new RowDefinition();
            GridLengthConverter converter = new GridLengthConverter();
            grdRow.Height = (GridLength)converter.ConvertFromString("Auto");
            return grdRow;
        }

        /// <summary>
        /// A missing margin in the description becomes a zero thickness.
        /// </summary>
        private Thickness ConvertThickness(Framework.Grid.Thickness thickness)
        {
            if (thickness != null)
            {
                return new Thickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
            }
            else
            {
                return new Thickness(0);
            }
        }
    }


    /// <summary>
    /// Clickable image that toggles between closed and open, swaps icons on hover, and shows its
    /// linked element only while open. It stays collapsed until VisibleWhenOpen is assigned.
    /// </summary>
    public class ExpanderImage : Image
    {
        internal const string UriBase = "/SharedUi3;component/Images/";

        public bool IsClosed { get; private set; }
        public string Closed { get; set; }
        public string ClosedMouseOver { get; set; }
        public string Opened { get; set; }
        public string OpenedMouseOver { get; set; }

        UIElement _VisibleWhenOpen = null;
        public UIElement VisibleWhenOpen 
        {   
            get { return _VisibleWhenOpen; }
            set
            {
                _VisibleWhenOpen = value;
                // Linking a target makes the expander visible; expanders without a target stay
                // collapsed from the constructor.
                IsVisible = true;
            }
        }

        /// <summary>
        /// Maps straight onto Visibility, and false gives Collapsed rather than Hidden, so a hidden
        /// expander takes no space.
        /// </summary>
        public bool IsVisible
        {
            get 
            { 
                return Visibility == Visibility.Visible; 
            }
            set
            {
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ExpanderImage()
        {
            IsClosed = true;
            IsVisible = false;
            Closed = UriBase + "ExpandClosed.jpg";
            ClosedMouseOver = UriBase + "ExpandClosedMouseOver.jpg";
            Opened = UriBase + "ExpandOpen.jpg";
            OpenedMouseOver = UriBase + "ExpandOpenMouseOver.jpg";
            this.MouseLeftButtonDown += new MouseButtonEventHandler(ExpanderImage_MouseLeftButtonDown);
            this.IsMouseDirectlyOverChanged += new DependencyPropertyChangedEventHandler(ExpanderImage_IsMouseDirectlyOverChanged);
        }

        void ExpanderImage_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            string iconName = null;

            if (IsMouseDirectlyOver)
            {
                // Only ClosedMouseOver is checked: when it is set, both closed and open states use
                // their hover images, otherwise the plain images are used.
                if (ClosedMouseOver != null && ClosedMouseOver.Length > 0)
                {
                    iconName = IsClosed ? ClosedMouseOver : OpenedMouseOver;
                }
                else
                {
                    iconName = IsClosed ? Closed : Opened;
                }
            }
            else
            {
                iconName = IsClosed ? Closed : Opened;
            }
            Uri uri = new Uri(UriBase + iconName, UriKind.Relative);
            BitmapImage source = new BitmapImage(uri);
            Source = source;
        }

        void ExpanderImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsClosed)
            {
                IsClosed = false;
            }
            else
            {
                IsClosed = true;
            }
            // Reuses the hover handler, which ignores its arguments, so the icon matches the new
            // state at once while the pointer is still over it.
            ExpanderImage_IsMouseDirectlyOverChanged(sender, default(DependencyPropertyChangedEventArgs));
            if (VisibleWhenOpen != null)
            {
                // The linked element follows the new state: collapsed when closed, visible when
                // open.
                VisibleWhenOpen.Visibility = IsClosed ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
