/*
 * Help widget whose links each open a web address chosen per product. Each click handler marks the
 * mouse event handled and passes its link key to LaunchUrlSet. LaunchUrlSet looks up the rows for
 * that key in the database and translates their product names. It then either opens a context menu
 * with an all-products entry followed by one entry per product sorted by name, or, when there are
 * no rows, launches the general address directly. Any exception along the way ends in a single
 * error message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.Generic;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.WinApi;
using Alvovio.Diag.Ui;
using Alvovio.Diag.Tables;



namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for WidgetSymHelp.xaml
    /// </summary>
    public partial class WidgetSymHelp : System.Windows.Controls.UserControl
    {
        public WidgetSymHelp()
        {
            InitializeComponent();
            // The view model is created here, and every handler reads it back through the
            // ViewModel property.
            DataContext = new WidgetSymHelpViewModel();
        }

        private WidgetSymHelpViewModel ViewModel
        {
            get { return DataContext as WidgetSymHelpViewModel; }
        }

        private void SearchKB_Click(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling up to parent elements.
            e.Handled = true;
            ViewModel.LaunchUrlSet(SymHelpLink.Key.SearchKb);
        }

        private void BrowseForums_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ViewModel.LaunchUrlSet(SymHelpLink.Key.BrowseForums);
        }

        private void OpenCaseOnline_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ViewModel.LaunchUrlSet(SymHelpLink.Key.OpenCaseOnline);
        }

        private void ContactTechSupport_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ViewModel.LaunchUrlSet(SymHelpLink.Key.ContactTechSupport);
        }

        private void ContactCustomerCare_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ViewModel.LaunchUrlSet(SymHelpLink.Key.ContactCustomerCare);
        }

      }


    class WidgetSymHelpViewModel : UiPropertyChange
    {
        /// <summary>
        /// Kept in a field so the open menu is still referenced after LaunchUrlSet returns; each
        /// call that finds rows replaces it.
        /// </summary>
        private ContextMenu menu;

        public void LaunchUrlSet(SymHelpLink.Key link)
        {
            try
            {
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
                {
                    // Selects the rows whose key column equals the link's integer value.
                    var zul = SymHelpLink.LookupList(db, new SqlWhere().And(SymHelpLinksTbl.Key_LTH, SqlWhere.Operator.Equals, (int)link));

                    // Copied into a List so it can be sorted in place below.
                    List<SymHelpLink> links = new List<SymHelpLink>(zul);
                    var all_products = "AllProducts_LT";

                    using (var dbLang = App.Current.OpenDbLang(new ObjectName()))
                    {
                        // The "all products" label is read through the app's language handle
                        // (App.OpenDbLang), while product names below use the database's own
                        // handle.
                        all_products = dbLang.Text(all_products, App.Current.Iso);
                    }

                    using (var dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
                    {
                        foreach (var mi in links)
                        {
                            // Replaces each row's ForProduct text with its translation for
                            // App.Current.Iso, so the later sort orders the translated names.
                            mi.ForProduct = dbLang.Text(mi.ForProduct, App.Current.Iso);
                        }
                    }

                    if (links.Count > 0)
                    {
                       
                        menu = new ContextMenu();

                        // The first entry uses an empty id, which gives the same address as the
                        // no-rows case.
                        menu.Items.Add(CreateMenuItem(all_products, CreateCedUrl(link, ""), OnMenuClick, false));

                        // Sort by ProductNameLT
                        links.Sort((a, b) => { return a.ForProduct.CompareTo(b.ForProduct); });

                        foreach (var mi in links)
                        {
                            // false means, it's not default
                            menu.Items.Add(CreateMenuItem(mi.ForProduct, CreateCedUrl(link, mi.CedId), OnMenuClick, false));
                        }
                        // Setting IsOpen shows the menu without a right-click; choosing an entry
                        // runs OnMenuClick.
                        menu.IsOpen = true;
                    }
                    else
                    {
                        string url = CreateCedUrl(link, "");
                        Framework.WinApi.Process.LaunchNonElevated(url);
                    }
                }
            }

            catch
            {
                System.Windows.Forms.MessageBox.Show("Error opening link");
            }
        }

        private string CreateCedUrl(SymHelpLink.Key link, string cedid)
        {
            // For example, key SearchKb with id 42 passes "SymHelp.SearchKb.42" to CED.UrlForCed.
            // An empty id leaves a trailing dot: "SymHelp.SearchKb.".
            return CED.UrlForCed("kbclick", $"SymHelp.{link.ToString()}.{cedid}");
        }

        private void OnMenuClick(object sender, RoutedEventArgs e)
        {
            // Each entry carries its address as its DataContext, which CreateMenuItem sets.
            Framework.WinApi.Process.LaunchNonElevated((sender as MenuItem).DataContext.ToString());
        }

        private MenuItem CreateMenuItem(string name, object data, RoutedEventHandler eventfn, bool is_default = false)
        {
            MenuItem product = new MenuItem();
            product.Header = name;
            product.DataContext = data;
            product.Click += eventfn;
            if (is_default == true) { product.FontWeight = System.Windows.FontWeights.Bold; }
            return product;
        }
    }
}
