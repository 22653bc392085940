using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The risks Power Eraser found: a list with a check box per file, the buttons that act on
    /// the checked files (Remove, Copy), Filter, and details on a double click.
    /// </summary>
    public class SPE : SdUserControl
    {
        internal DataGridView Grid;
        internal FlowLayoutPanel ButtonPanel;
        internal CheckBox AllCheck;
        internal Button FilterButton;
        internal Button RemoveButton;
        internal Button CopyButton;

        public SPE()
        {
            Grid = new DataGridView();
            ButtonPanel = new FlowLayoutPanel();
            AllCheck = new CheckBox();
            FilterButton = new Button();
            RemoveButton = new Button();
            CopyButton = new Button();
            ((ISupportInitialize)(Grid)).BeginInit();
            ButtonPanel.SuspendLayout();
            SuspendLayout();

            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.AutoGenerateColumns = false;
            Grid.Dock = DockStyle.Fill;
            Grid.RowHeadersVisible = false;
            Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Grid.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "", Width = 30 });
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Name", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Type", ReadOnly = true });
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Status", ReadOnly = true });
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Recommendation", ReadOnly = true });
            Grid.CellContentClick += new DataGridViewCellEventHandler(Grid_CellContentClick);
            Grid.CellDoubleClick += new DataGridViewCellEventHandler(Grid_CellDoubleClick);

            AllCheck.AutoSize = true;
            AllCheck.Margin = new Padding(6, 8, 12, 0);
            AllCheck.Text = "Select all";
            AllCheck.Click += new EventHandler(AllCheck_Click);

            SetButton(FilterButton, "Filter", FilterButton_Click);
            SetButton(RemoveButton, "Remove", RemoveButton_Click);
            SetButton(CopyButton, "Copy", CopyButton_Click);

            ButtonPanel.AutoSize = true;
            ButtonPanel.Dock = DockStyle.Bottom;
            ButtonPanel.Controls.Add(AllCheck);
            ButtonPanel.Controls.Add(FilterButton);
            ButtonPanel.Controls.Add(RemoveButton);
            ButtonPanel.Controls.Add(CopyButton);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Grid);
            Controls.Add(ButtonPanel);
            Name = "SPE";
            Size = new Size(600, 400);
            ((ISupportInitialize)(Grid)).EndInit();
            ButtonPanel.ResumeLayout(false);
            ButtonPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

            Load += new EventHandler(SPE_Load);
        }

        static void SetButton(Button button, string text, EventHandler click)
        {
            button.AutoSize = true;
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            button.Click += click;
        }

        SPEViewModel ViewModel
        {
            get { return DataContext as SPEViewModel; }
        }

        void SPE_Load(object sender, EventArgs e)
        {
            RefreshGrid();
        }

        /// <summary>
        /// Shows the view model's list again.
        /// </summary>
        internal void RefreshGrid()
        {
            Grid.Rows.Clear();
            if (ViewModel == null || ViewModel.SmrItemList == null)
            {
                return;
            }
            foreach (SmrItem item in ViewModel.SmrItemList)
            {
                Grid.Rows.Add(item.IsSelected, item.Name, item.Type, item.StatusStr, item.RecommendStr);
            }
        }

        /// <summary>
        /// The buttons that act on checked files work only while some are checked; Filter always.
        /// </summary>
        internal void EnableButtons(bool isEnabled)
        {
            RemoveButton.Enabled = isEnabled;
            CopyButton.Enabled = isEnabled;
        }

        void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                ViewModel.SmrItemCheck_Clicked(e.RowIndex, (bool)Grid.Rows[e.RowIndex].Cells[0].Value);
            }
        }

        void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex > 0)
            {
                ViewModel.DisplaySmrItemInfo(e.RowIndex);
            }
        }

        void AllCheck_Click(object sender, EventArgs e)
        {
            ViewModel.SmrItemCheck_Clicked(-1, AllCheck.Checked);
            RefreshGrid();
        }

        void FilterButton_Click(object sender, EventArgs e)
        {
            ViewModel.FilterClicked();
        }

        void RemoveButton_Click(object sender, EventArgs e)
        {
            ViewModel.ButtonRemove();
        }

        void CopyButton_Click(object sender, EventArgs e)
        {
            ViewModel.ButtonCopy();
        }
    }
}
