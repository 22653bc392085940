/*
 * Abstract base for view models that wrap a GroupBox and expose its header panel, title label and
 * flow layout panel. Title reads and writes the label text directly, so LabelTitle must be
 * assigned first.
 */
using System.Windows.Forms;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net2
{
    // GroupBoxViewModel<GroupBox>
    internal abstract class GroupBoxViewModel : UserControlViewModel<GroupBox>
    {
        internal Panel HeaderPanel { get; set; }
        internal Label LabelTitle;
        internal FlowLayoutPanel FlowLayoutPanel { get; set; }

        internal string Title
        {
            get { return LabelTitle.Text; }
            set { LabelTitle.Text = value; }
        }

        internal GroupBoxViewModel()
        {
        }

        internal GroupBoxViewModel(GroupBox groupBox) : base (groupBox)
        {

        }

        internal virtual void Created()
        {

        }
    }
}
