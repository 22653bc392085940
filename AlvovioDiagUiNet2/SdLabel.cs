/*
 * Defines a label that keeps an LtString alongside its text, so that it can be translated again
 * later. Init sets auto size and middle-left alignment in every constructor except the LtString
 * overload, which reaches Init by chaining to the string constructor. A product label gets a
 * 10-pixel left margin; the others get none.
 */
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Controls the look of all labels within SDTC displays
    /// </summary>
    internal class SdLabel : System.Windows.Forms.Label
    {
        internal LtString _LtString;
        public Product Product { get; private set; }

        /// <summary>
        /// A null LtString becomes a null text, which is passed on to the string constructor.
        /// </summary>
        internal SdLabel(LtString text) : this(text == null ? null : text.Text) { }

        internal SdLabel()
        {
            _LtString = new LtString("SdLable");
            this.Margin = new Padding(0);
            Init();
        }
        internal SdLabel(string text)
        {
            _LtString = new LtString(text);
            this.Margin = new Padding(0);
            Init();
        }

        internal SdLabel(Product product)
        {
            Product = product;
            _LtString = new LtString(Product.DisplayName);
            this.Margin = new Padding(10, 0, 0, 0);
            Init();
        }

        private void Init()
        {
            Text = _LtString.Text;
            AutoSize = true;
            TextAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>
        /// Returns this so that the call can be chained where the label is created.
        /// </summary>
        internal SdLabel Translate(DbLang dbLang, string isoLang)
        {
            _LtString.SetTranslation(isoLang, dbLang);
            Text = _LtString.Text;
            return this;
        }
    }
}
