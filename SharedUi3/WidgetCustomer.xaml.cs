/*
 * Home page widget showing customer details: its view model reads the stored customer record once
 * at construction and formats the non-empty fields as text, falling back to a fixed message.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for WidgetCustomer.xaml
    /// </summary>
    public partial class WidgetCustomer : UserControl
    {
        public WidgetCustomer()
        {
            InitializeComponent();
            this.DataContext = new WidgetCustomerViewModel();
        }
    }

    class WidgetCustomerViewModel : ViewModel
    {
        internal WidgetCustomerViewModel()
        {
            SetCustomerText();
        }

        public string CustomerText { get; set; }

        /// <summary>
        /// Fields are added in a fixed order, and each non-empty one becomes a line such as "Case:
        /// 42" followed by a blank line. If no record is found or every field is empty, the builder
        /// stays empty and the fallback text is used. The text is set in the constructor without a
        /// change notice, so it does not refresh later.
        /// </summary>
        private void SetCustomerText()
        {
            StringBuilder sb = new StringBuilder();
            using (Db sdb = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                CustomerInfo CustInfo = CustomerInfo.Lookup(sdb);
                if (CustInfo != null)
                {
                    AddText(sb, "Name", CustInfo.Name);
                    AddText(sb, "Company", CustInfo.Company);
                    AddText(sb, "Case", CustInfo.Case);
                    AddText(sb, "Contact", CustInfo.Contact);
                    AddText(sb, "Issue", CustInfo.Issue);
                }
            }
            if (sb.Length == 0)
            {
                this.CustomerText = "No customer information was provided.";
            }
            else
            {
                this.CustomerText = sb.ToString();
            }
        }

        private void AddText(StringBuilder sb, string title, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                sb.AppendLine(title + ": " + value);
                sb.AppendLine(string.Empty);
            }
        }
    }
}
