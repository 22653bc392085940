using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// One group of filters: a check box per filter (with its count) and one that checks or
    /// clears them all.
    /// </summary>
    public class SMRUiFilterList : SdUserControl
    {
        internal CheckBox AllCheck;
        internal FlowLayoutPanel ItemPanel;

        public SMRUiFilterList()
        {
            AllCheck = new CheckBox();
            ItemPanel = new FlowLayoutPanel();
            SuspendLayout();

            AllCheck.AutoSize = true;
            AllCheck.Dock = DockStyle.Top;
            AllCheck.Text = "All";
            AllCheck.Click += new EventHandler(AllCheck_Click);

            ItemPanel.AutoScroll = true;
            ItemPanel.Dock = DockStyle.Fill;
            ItemPanel.FlowDirection = FlowDirection.TopDown;
            ItemPanel.Padding = new Padding(12, 0, 0, 0);
            ItemPanel.WrapContents = false;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ItemPanel);
            Controls.Add(AllCheck);
            Name = "SMRUiFilterList";
            Size = new Size(200, 180);
            ResumeLayout(false);
            PerformLayout();

            new SMRUiFilterListViewModel(this);
            Load += new EventHandler(SMRUiFilterList_Load);
        }

        SMRUiFilterListViewModel ViewModel
        {
            get { return DataContext as SMRUiFilterListViewModel; }
        }

        void SMRUiFilterList_Load(object sender, EventArgs e)
        {
            ItemPanel.Controls.Clear();
            if (ViewModel.List == null)
            {
                return;
            }
            foreach (SmrItemFilter item in ViewModel.List)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.AutoSize = true;
                checkBox.Text = string.Format("{0} ({1})", item.DisplayName, item.Count);
                checkBox.DataBindings.Add("Checked", item, "IsSelected", false, DataSourceUpdateMode.OnPropertyChanged);
                ItemPanel.Controls.Add(checkBox);
            }
            AllCheck.Checked = ViewModel.IsAllChecked;
        }

        void AllCheck_Click(object sender, EventArgs e)
        {
            ViewModel.SetCheck(AllCheck.Checked);
        }
    }
}
