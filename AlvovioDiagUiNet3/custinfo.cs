/*
 * Holds one customer-information entry: its label, the text the user types and the table field it
 * maps to. The three-argument constructor chains to the two-argument one, then switches the entry
 * to multi-line.
 */
using System;

namespace Alvovio.Diag.Ui.Net3
{
    public class CustInfo
    {
        public string Title { get; set; }
        private string _IsoTitle { get; set; }
        public string Value { get; set; }
        public Alvovio.Diag.Tables.CustomerInfo.CustomerInfoType Type { get; set; }
        public bool IsMultiLine { get; set; }
        public string Height { get; set; }

        public CustInfo(string isoTitle, Alvovio.Diag.Tables.CustomerInfo.CustomerInfoType type)
        {
            Value = String.Empty;
            _IsoTitle = isoTitle;
            Title = isoTitle;
            Type = type;
            IsMultiLine = false;
        }

        public CustInfo(string isoTitle, Alvovio.Diag.Tables.CustomerInfo.CustomerInfoType type, int height)
            : this(isoTitle, type)
        {
            IsMultiLine = true;
            // Kept as the integer's decimal text, so 50 becomes "50".
            Height = height.ToString();
        }
    }
}
