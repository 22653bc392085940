/*
 * Drives a collapsible panel: clicking the header flips an expanded flag, resizes the Expander to
 * fit, and swaps the header image to match. The constructor hooks the parent's ClientSizeChanged
 * so the Expander's width follows the parent. When parent resizing is on, the enclosing Expander
 * is also resized to fit its children. The derived model stores an SdRpt and always turns parent
 * resizing on.
 */
#region Using Directives

using System;

using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Tables;

#endregion
namespace Alvovio.Diag.Ui.Net2
{
    class ExpanderViewModel : UserControlViewModel<Expander>
    {
        bool _IsExpanded;
        bool _ExpandParent;
        Control _Parent;
        internal PictureBox HeaderImage { get; set; }
        internal Label HeaderLabel { get; set; }
        internal Panel Header { get; set; }
        internal Panel Content { get; set; }
        internal ExpanderViewModel(Control parent) : this(parent, false) { }
        internal ExpanderViewModel(Control parent, bool expandParent)
        {
            _Parent = parent;
            _ExpandParent = expandParent;
            (Control as Expander).Height = GetContentHeight();
            parent.ClientSizeChanged += new EventHandler(parent_ClientSizeChanged);
            SetHeaderImage();
        }
        /// <summary>
        /// Keeps the Expander as wide as the parent's client area less its own right margin; for
        /// example, a client width of 400 with a right margin of 3 gives 397.
        /// </summary>
        void parent_ClientSizeChanged(object sender, EventArgs e)
        {
            (Control as Expander).Width = (sender as Control).ClientSize.Width - (Control as Control).Margin.Right;
        }
        /// <summary>
        /// ContentDisplayed is raised only when opening, and before the height is measured, so
        /// controls added by handlers count toward the new height.
        /// </summary>
        internal void HeaderClicked()
        {
            _IsExpanded = ! _IsExpanded;
            if(_IsExpanded && ContentDisplayed != null)
            {
                ContentDisplayed(this, null);
            }
            (Control as Expander).Height = GetContentHeight();

            // Check to see if the parent needs to be resized
            if(_ExpandParent)
            {
                // Expects the parent's parent to be an Expander whose DataContext is an
                // ExpanderViewModel. For example, a header of 20 plus two children of 30 with top
                // and bottom margins of 3 gives 20 + 36 + 36 = 92.
                ExpanderViewModel l_ExpandParentModel = ((_Parent.Parent as Expander).DataContext as ExpanderViewModel);
                int l_Height = l_ExpandParentModel.Header.Height;
                foreach(Control l_Control in _Parent.Controls)
                {
                    l_Height += l_Control.Height + l_Control.Margin.Top + l_Control.Margin.Bottom;
                }
                _Parent.Parent.Height = l_Height;
            }
            SetHeaderImage();
        }
        /// <summary>
        /// When collapsed, or when Content has no controls, only the header height is used.
        /// </summary>
        int GetContentHeight()
        {
            int l_Height;
            l_Height = Header.Size.Height;
            if (_IsExpanded && Content.Controls.Count > 0)
            {
                return l_Height + Content.PreferredSize.Height;
            }
            return l_Height;
        }
        void SetHeaderImage()
        {
            string l_Image = _IsExpanded ? "ExpanderOpen.jpg" : "ExpanderClosed.jpg";
            HeaderImage.Image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images." + l_Image);
        }
        internal event EventHandler ContentDisplayed;
    }
    class SdRptExpanderViewModel : ExpanderViewModel
    {
        SdRpt _SdRpt;
        internal SdRptExpanderViewModel(SdRpt sdRpt, Control parent) : base(parent, true)
        {
            _SdRpt = sdRpt;
        }
    }
}
