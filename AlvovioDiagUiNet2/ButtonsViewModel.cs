/*
 * Keeps a FlowLayoutPanel of WinForms buttons in step with the application's MenuButtons
 * collection. Created subscribes to the collection's ListChanged and Clicked events. Each list
 * change rebuilds the buttons from the list. A button click goes back through
 * MenuButtons.OnButtonClick, and the Clicked event that follows puts that menu button's view-model
 * control into the host SplitterPanel.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Ui;

namespace Alvovio.Diag.Ui.Net2
{
    public class ButtonsViewModel : UserControlViewModel<Buttons>
    {

        internal ButtonsViewModel(Buttons buttons) : base(buttons) { }

        internal FlowLayoutPanel FlowLayoutPanel;

        /// <summary>
        /// FlowLayoutPanel must already be assigned, because ListChanged clears it. Buttons added
        /// before this call are not shown until the next list change rebuilds the panel.
        /// </summary>
        internal void Created()
        {
            (AppUi.Current as AppUi1).MenuButtons.ListChanged += new EventHandler(MenuButtons_ListChanged);
            (AppUi.Current as AppUi1).MenuButtons.Clicked += new EventHandler(MenuButtons_Clicked);
        }

        void MenuButtons_ListChanged(object sender, EventArgs e)
        {
            // Rebuilds from scratch, so the panel order matches MenuButtonList, which Add keeps
            // sorted by Order.
            FlowLayoutPanel.Controls.Clear();
            foreach (MenuButton menuButton in (AppUi.Current as AppUi1).MenuButtons.MenuButtonList)
            {
                FlowLayoutPanel.Controls.Add(CreateButton(menuButton));
            }
        }



        private Button CreateButton(MenuButton menuButton)
        {
            Button button = new Button();
            button.AutoSize = true;
            button.ImageAlign = ContentAlignment.MiddleCenter;
            button.Name = menuButton.Name;
            button.Text = menuButton.Name;
            button.TextImageRelation = TextImageRelation.ImageAboveText;
            button.TextAlign = ContentAlignment.BottomCenter;
            button.Image = SdBitmap.GetBitMap(menuButton.UriSource);
            button.Size = new Size(71, 55);
            button.UseVisualStyleBackColor = true;
            button.Tag = menuButton;
            button.Click += MenuButton_Click;
            button.DataBindings.Clear();
            // Enabled follows IsEnabled and Text follows IconText, so the text shown is IconText
            // rather than the Name set above.
            button.DataBindings.Add("Enabled", menuButton, "IsEnabled");
            button.DataBindings.Add("Text", menuButton, "IconText");
            return button;
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            (AppUi.Current as AppUi1).MenuButtons.OnButtonClick((sender as Button).Name);
        }

        void MenuButtons_Clicked(object sender, EventArgs e)
        {
            SplitterPanel panel = App.Current.UiHostElement as SplitterPanel;
            panel.Controls.Clear();
            panel.Controls.Add((sender as MenuButton).ViewModel.Control as Control);

        }

    }
}
