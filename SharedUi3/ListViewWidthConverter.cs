/*
 * Computes a width for a ListView given as the binding value: either a percentage of its actual
 * width, or the room left for the last GridView column, never less than an integer minimum taken
 * from the parameter.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace Alvovio.Diag.Ui.Net3
{
    public class ListViewWidthConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            ListView listView = value as ListView;
            GridView gridView = listView.View as GridView;
            double totalColumnWidth = 0;
            int defaultValue = 0;

            // A parameter that is not an integer is read as a percentage; TryParse leaves
            // defaultValue at 0 on failure, and a null parameter also means a minimum of 0.
            bool isPercentage = parameter != null && !int.TryParse(parameter.ToString(), out defaultValue);
            if (isPercentage)
            {
                string percentString = parameter.ToString();
                // The last character is dropped as the percent sign, so "25%" on a 400-wide list
                // yields 100.
                double percentageValue = double.Parse(percentString.Substring(0, percentString.Length - 1));
                return listView.ActualWidth * percentageValue / 100;
            }

            #region Last column width
            // Sums every column except the last; e.g. a 500-wide list with columns of 100 and 150
            // before the last leaves 250 for it.
            for (int i = 0; i < gridView.Columns.Count - 1; i++)
            {
                totalColumnWidth += gridView.Columns[i].ActualWidth;
            }
            double lastColumnWidth = listView.ActualWidth - totalColumnWidth;
            #endregion

            if (lastColumnWidth > defaultValue)
            {
                return lastColumnWidth;
            }
            else
            {
                return defaultValue;
            }
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException(); 
        }
    }
}
