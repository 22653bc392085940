/*
 * Turns a scanned file's status into a background brush, giving Modified and ModifiedCopy the same
 * colour and any other status plain white; conversion back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using WksTbls = Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    public class SMRUiScanBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // The BrushConverter parses the colour string on each call rather than reusing a
            // stored brush.
            BrushConverter bc = new BrushConverter();
            // Unboxing requires a boxed SmrLpFileTbl.StatusType; null or another type throws
            // rather than reaching the white default.
            switch ((WksTbls.SmrLpFileTbl.StatusType)value)
            {
                case WksTbls.SmrLpFileTbl.StatusType.New:
                    return bc.ConvertFromString("#3290EE90") as SolidColorBrush;
                case WksTbls.SmrLpFileTbl.StatusType.Flagged:
                    return bc.ConvertFromString("#31FFB6C1") as SolidColorBrush;
                case WksTbls.SmrLpFileTbl.StatusType.Modified:
                    return bc.ConvertFromString("#58FFD700") as SolidColorBrush;
                case WksTbls.SmrLpFileTbl.StatusType.ModifiedCopy:
                    return bc.ConvertFromString("#58FFD700") as SolidColorBrush;
                default:
                    return bc.ConvertFromString("White") as SolidColorBrush;
            }
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
