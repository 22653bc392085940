/*
 * A flow panel used as a one-line row that follows its parent's width less its own margins. Its
 * height is 22 unless its last child, when there are at least two, is a label whose text wraps in
 * the width the other children leave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    public partial class RowPanel : FlowLayoutPanel
    {
        public RowPanel()
        {
            InitializeComponent();

            this.ParentChanged += new EventHandler(RowPanel_ParentChanged);

            this.AutoSize = false;
        }

        private Control subscribedParent;

        private void RowPanel_ParentChanged(object sender, EventArgs e)
        {
            if (this.subscribedParent != null)
            {
                this.subscribedParent.Resize -= new EventHandler(Parent_Resize);
            }

            this.subscribedParent = this.Parent;

            if (this.Parent != null)
            {
                this.Parent.Resize += new EventHandler(Parent_Resize);
            }
        }

        public Control LastControl
        {
            get
            {
                // With a single child this returns null, so a lone label is never measured.
                if (this.Controls.Count > 1)
                {
                    return this.Controls[this.Controls.Count - 1];
                }

                return null;
            }
        }

        public void Parent_Resize(object sender, EventArgs e)
        {
            // A parent of zero or negative width leaves the size unchanged.
            if (this.Parent.Width <= 0)
            {
                return;
            }

            this.Width = this.Parent.Width - this.Margin.Left - this.Margin.Right;
            this.Height = 22;

            int newWidth = this.Width;

            if (this.Controls.Count > 0)
            {
                for (int index = 0; index < this.Controls.Count - 1; ++index)
                {
                    // Every child but the last uses up width; a 399 wide row with a 16 pixel image
                    // and 3 pixel margins leaves 377.
                    newWidth = newWidth - this.Controls[index].Width
                        - this.Controls[index].Margin.Left
                        - this.Controls[index].Margin.Right;
                }

                if (LastControl != null)
                {
                    if (LastControl as Label != null)
                    {
                        Label label = (Label)LastControl;
                        Graphics g = this.CreateGraphics();
                        SizeF sizef = g.MeasureString(label.Text, label.Font, newWidth);
                        label.Dock = DockStyle.Right;
                        // Wrapped text taller than 16 pixels adds 6; a measured 26 gives 32,
                        // otherwise 22.
                        this.Height = ((int)sizef.Height) > 16 ? ((int)sizef.Height) + 6 : 22;
                    }
                }
            }
        }
    }
}
