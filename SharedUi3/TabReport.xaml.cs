/*
 * Report tab control that loads its markup and offers a depth-first search of its visual tree for
 * the first descendant of a given type.
 */
using System.Windows;
using System.Windows.Media;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui.Net3
{
    /// <summary>
    /// Interaction logic for TabReport.xaml
    /// </summary>
    public partial class TabReport : System.Windows.Controls.UserControl
    {
        /***********************************************************************
        * Constructors
        ***********************************************************************/
        public TabReport()
        {
            InitializeComponent();
        }

        public void OnCommandClick()
        {
        }

        childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Depth-first search of the visual tree
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                // A match anywhere in an earlier child's subtree wins over later siblings, and
                // null means nothing matched; example: children A and B with the wanted type only
                // under A's child returns that descendant before B is examined.
                if (child != null && child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }
    }
}
