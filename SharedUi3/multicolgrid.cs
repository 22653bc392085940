/*
 * Builds the WPF Grid for a multi-column test. A header row holds "Status" and the column titles,
 * and one row follows per test row, grouped by status in the order Error, Warning, BUG, GenError,
 * Ok. Each data row has a status icon in column 0 and TextBlocks bound to each value's Text. Value
 * columns share widths by column index across grids that share a size scope.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Tables;
using System.Collections.Generic;

namespace Alvovio.Diag.Ui.Net3
{
    class MultiColGrid
    {
        Grid _Grid;
        RptTestMultipleCol _RptTest;
        /// <summary>
        /// Sets the display order of the groups; a row whose status is not in this list, such as
        /// NotSet, is never added.
        /// </summary>
        List<SdRptTbl.StatusType> _DisplayStatus = new List<SdRptTbl.StatusType> {
            SdRptTbl.StatusType.Error, 
            SdRptTbl.StatusType.Warning, 
            SdRptTbl.StatusType.BUG, 
            SdRptTbl.StatusType.GenError, 
            SdRptTbl.StatusType.Ok
        };


        internal MultiColGrid(Grid grid, Style textWithReportStyle, RptTestMultipleCol test)
        {
            _Grid = grid;
            // A titled test is indented 25 units to sit under its title; an untitled one starts at
            // the left edge.
            _Grid.Margin = LtString.IsNullOrEmpty(test.Title) ? new Thickness(0) : new Thickness(25, 0, 0, 0);
            _RptTest = test;
            
            CreateHeader();

            // Row 0 is the header. CreateValues increments before each row and returns the last
            // index it used; for example, two Error rows take rows 1 and 2, and the first Warning
            // row then takes row 3.
            int rowIndex = 0;
            foreach (SdRptTbl.StatusType status in _DisplayStatus)
            {
                rowIndex = CreateValues(textWithReportStyle, rowIndex, status);
            }
        }

        private void CreateHeader()
        {
            _Grid.RowDefinitions.Add(new RowDefinition());

            AddGridStatusCol();

            // Column 0 holds the status, so header titles start at column 1.
            int colIndex = 1;
            foreach (TestColHeader header in _RptTest.Headers)
	        {
                AddGridCol(header, colIndex);
                // Headers get no style, and each binds to its title's Text so the header follows
                // translation changes.
                AddTextBinding(null, header.Title, "Text", colIndex++, 0);
	        }
        }

        private void AddGridStatusCol()
        {
            ColumnDefinition columnDefinition = new ColumnDefinition();
            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            columnDefinition.Width = (GridLength)gridLengthConverter.ConvertFromString("Auto");
            _Grid.ColumnDefinitions.Add(columnDefinition);

            TextBlock textBlock = new TextBlock();
            textBlock.Margin = new Thickness(10, 0, 10, 0);
            textBlock.Text = "Status";
            Grid.SetColumn(textBlock, 0);
            Grid.SetRow(textBlock, 0);

            _Grid.Children.Add(textBlock);
        }

        private void AddGridCol(TestColHeader header, int colIndex)
        {
            ColumnDefinition columnDefinition = new ColumnDefinition();
            GridLengthConverter gridLengthConverter = new GridLengthConverter();

            // Groups are named by index, for example "GridCol2", so the same column in every grid
            // under a shared size scope gets the same width.
            columnDefinition.SharedSizeGroup = "GridCol" + colIndex.ToString();
            columnDefinition.Width = (GridLength)gridLengthConverter.ConvertFromString("Auto");
            
            _Grid.ColumnDefinitions.Add(columnDefinition);
        }

        private int CreateValues(Style textWithReportStyle, int rowIndex, SdRptTbl.StatusType status)
        {
            int colIndex;
            // Rows keep their original order inside each status group.
            foreach (TestRow row in _RptTest.Rows.FindAll(p => p.Status == status))
            {
                rowIndex++;
                _Grid.RowDefinitions.Add(new RowDefinition());
                colIndex = 0;

                AddIcon(row.Status, colIndex++, rowIndex);

                foreach (LtString col in row.Values)
                {
                    AddTextBinding(textWithReportStyle, col, "Text", colIndex++, rowIndex);
                }
            }
            return rowIndex;
        }

        private void AddIcon(SdRptTbl.StatusType status, int col, int row)
        {
            Image image = new Image();
            image.Width = 16;
            image.Height = 16;
            image.HorizontalAlignment = HorizontalAlignment.Center;
            image.VerticalAlignment = VerticalAlignment.Center;
            IconStatusConverter converter = new IconStatusConverter();
            // The converter maps a status to a relative image path, which is loaded as a 16-unit
            // bitmap.
            Uri uri = new Uri(converter.Convert(status, null, null, null).ToString(), UriKind.Relative);
            var bitmapImage = new BitmapImage(uri);
            image.Source = bitmapImage;
            Grid.SetColumn(image, col);
            Grid.SetRow(image, row);
            
            _Grid.Children.Add(image);
        }

        private void AddTextBinding(Style style, object bindSource, string bindName, int col, int row)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Margin = new Thickness(10, 0, 10, 0);

            if (style != null)
            {
                textBlock.Style = style;
            }

            textBlock.SetBinding(TextBlock.TextProperty, CreateBinding(bindSource, bindName));
            Grid.SetColumn(textBlock, col);
            Grid.SetRow(textBlock, row);

            // add to the grid
            _Grid.Children.Add(textBlock);
        }

        /// <summary>
        /// With a null source the binding has no explicit Source and resolves against the
        /// TextBlock's DataContext.
        /// </summary>
        private Binding CreateBinding(object bindSource, string bindName)
        {
            Binding binding = new Binding(bindName);
            
            if (bindSource != null)
            {
                binding.Source = bindSource;
            }

            binding.Mode = BindingMode.Default;
            return binding;
        }
    }
}
