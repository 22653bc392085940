/*
 * Base for text blocks whose text comes from the database: on first load the subclass's GetText
 * runs against a Db opened for this block and disposed right after, and its result becomes Text.
 */
using System.Windows;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public abstract class FTextBlock : System.Windows.Controls.TextBlock
    {
        #region Constructor
        public FTextBlock()
        {
            Loaded += FTextBlock_Loaded;
        }
        #endregion
        #region Abstract
        public abstract string GetText(Db db);
        #endregion
        #region Events
        void FTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            ValueChanged();
            // Removing the handler makes the lookup run once, so later reloads keep the first
            // text.
            Loaded -= FTextBlock_Loaded;
        }
        #endregion
        #region Command Handler
        // Updates the Text from the database
        private void ValueChanged()
        {
            using (var db = App.Current.Sdb.OpenDb(new ObjectName(this)))
            {
                // Update the text value
                Text = GetText(db);
            }
        }
        #endregion
    }
}
