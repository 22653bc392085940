/*
 * Picks a dark foreground brush for a scanned file's status from the shared WPF Brushes set: green
 * for New, red for Flagged, goldenrod for both Modified kinds and black otherwise; the reverse
 * direction throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using WksTbls = Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiScanEndConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // As in the background converter, the value must be a boxed SmrLpFileTbl.StatusType,
            // so both converters are keyed by the same cases.
            switch ((WksTbls.SmrLpFileTbl.StatusType)value)
            {
                case WksTbls.SmrLpFileTbl.StatusType.New:
                    return System.Windows.Media.Brushes.DarkGreen;
                case WksTbls.SmrLpFileTbl.StatusType.Flagged:
                    return System.Windows.Media.Brushes.DarkRed;
                case WksTbls.SmrLpFileTbl.StatusType.Modified:
                    return System.Windows.Media.Brushes.DarkGoldenrod;
                case WksTbls.SmrLpFileTbl.StatusType.ModifiedCopy:
                    return System.Windows.Media.Brushes.DarkGoldenrod;
                default:
                    return System.Windows.Media.Brushes.Black;
            }
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
