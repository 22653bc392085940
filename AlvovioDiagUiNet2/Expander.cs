/*
 * A collapsible panel: a header row with a 16x16 toggle image above a content panel that stays
 * hidden until expanded. Clicking the image first notifies an ExpanderViewModel found in
 * DataContext, then toggles. ArrangeLayout sets the height to the header plus the content when
 * expanded, while the width follows the parent, kept 6 pixels narrower. A data context change
 * hands the header, image and content to the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    [DesignTimeVisible(true)]
    public partial class Expander : SdUserControl
    {
        public Expander()
        {
            InitializeComponent();

            // The resize hook has to move whenever the control is placed in a different parent.
            this.ParentChanged += new EventHandler(Expander_ParentChanged);
            this.DataContextChanged += new DataContextChangedEventHandler(Expander_DataContextChanged);

            // Starts collapsed, so the first Expand call is not skipped by its guard.
            Content.Visible = false;
            Expanded = false;

            Image image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images.ExpanderClosed.jpg");
            if (image != null)
            {
                HeaderImage.Image =
                    image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
            }
        }

        /// <summary>
        /// A view model gets the header, its image and the content panel to work with.
        /// </summary>
        private void Expander_DataContextChanged(object sender)
        {
            ExpanderViewModel expanderViewModel = DataContext as ExpanderViewModel;
            if (expanderViewModel != null)
            {
                expanderViewModel.Header = Header;
                expanderViewModel.HeaderImage = HeaderImage;
                expanderViewModel.Content = Content;
            }
        }

        private Control hookedParent;

        private void Expander_ParentChanged(object sender, EventArgs e)
        {
            // The old parent is unhooked first, so a removed expander is not resized by it and
            // handlers do not pile up on it.
            if (hookedParent != null)
            {
                hookedParent.Resize -= new EventHandler(Parent_Resize);
            }
            hookedParent = this.Parent;

            if (this.Parent != null)
            {
                this.Parent.Resize += new EventHandler(Parent_Resize);
            }
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            // Expander, header and content all get the parent width less 6; a parent 405 wide
            // gives 399.
            this.Width = this.Parent.Width - 6;
            Content.Width = this.Parent.Width - 6;
            Header.Width = this.Parent.Width - 6;

            ArrangeLayout();
        }

        private int ContentHeight;

        public bool Expanded
        {
            get;
            private set;
        }

        public void Expand()
        {
            // Repeated calls do nothing, so the image is not reloaded.
            if (Expanded == true)
            {
                return;
            }

            Image image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images.ExpanderOpen.jpg");
            if (image != null)
            {
                HeaderImage.Image =
                    image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
            }

            Expanded = true;

            // Content is sized before it is shown so ArrangeLayout counts its full height.
            Content.Size = Content.PreferredSize;
            Content.Visible = true;

            ArrangeLayout();
        }

        public void Collapse()
        {
            if (Expanded == false)
            {
                return;
            }

            Image image = SdBitmap.GetBitMap("Alvovio.Diag.Ui.Net2.Images.ExpanderClosed.jpg");
            if (image != null)
            {
                HeaderImage.Image =
                    image.GetThumbnailImage(16, 16, null, IntPtr.Zero);
            }

            if (Content != null)
            {
                ContentHeight = Content.Height;
            }

            // The flag is cleared before ArrangeLayout so the height drops back to the header
            // alone.
            Expanded = false;

            Content.Visible = false;

            ArrangeLayout();
        }

        public void Toggle()
        {
            if (Expanded == true)
            {
                Collapse();
            }
            else
            {
                Expand();
            }
        }

        private void ArrangeLayout()
        {
            // Only the height changes; a 22 pixel header and 22 pixel content give 44 when
            // expanded and 22 when collapsed.
            int Height = 0;

            if (Header != null)
            {
                Height += Header.Height;
            }

            if (Expanded == true && Content != null)
            {
                Height += Content.Height;
            }

            this.Size = new Size(this.Width, Height);
        }

        /// <summary>
        /// A view model hears of the click first, so it can fill the content before it shows.
        /// </summary>
        private void HeaderImage_Click(object sender, EventArgs e)
        {
            ExpanderViewModel expanderViewModel = DataContext as ExpanderViewModel;
            if (expanderViewModel != null)
            {
                expanderViewModel.HeaderClicked();
            }
            // Toggle runs after the view model, which therefore sees the state from before the
            // click.
            Toggle();
        }

        private void Expander_Load(object sender, EventArgs e)
        {
            // Gives the control its first height, the header alone, since it starts collapsed.
            ArrangeLayout();
        }
    }
}
