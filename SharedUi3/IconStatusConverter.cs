/*
 * Maps a report row status to a pack URI string for its 32-pixel status image, so XAML can bind an
 * image source to a status value; conversion runs one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Alvovio.Diag.Ui.Net3;
using WksTbls = Alvovio.Diag.Tables;


namespace Alvovio.Diag.Ui.Net3
{
    public class IconStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to StatusType, so a null or a boxed value of another
            // type throws instead of falling to the default branch.
            switch ((WksTbls.SdRptTbl.StatusType)value)
            {
                case WksTbls.SdRptTbl.StatusType.Error:
                    return @"/SharedUi3;component/Images/Status_Update_Critical32.gif";
                case WksTbls.SdRptTbl.StatusType.Warning:
                    return @"/SharedUi3;component/Images/Status_Update_Warning32.gif";
                case WksTbls.SdRptTbl.StatusType.Unknown:
                    return @"/SharedUi3;component/Images/Status_Update_Unknown32.png";
                case WksTbls.SdRptTbl.StatusType.Ok:
                    return @"/SharedUi3;component/Images/Status_Update_Success32.gif";
                case WksTbls.SdRptTbl.StatusType.Info:
                    return @"/SharedUi3;component/Images/Info.ico";
                // Statuses with no icon, such as All, give an empty string rather than null.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
