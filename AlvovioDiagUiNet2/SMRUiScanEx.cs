using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// The results of Load Point Analysis: a list with a check box per file, the view model's
    /// buttons (Filter, Insight, Copy), details on a double click and sorting by column.
    /// </summary>
    public class SMRUiScanEx : SdUserControl
    {
        internal DataGridView Grid;
        internal FlowLayoutPanel ButtonPanel;
        internal CheckBox AllCheck;

        public SMRUiScanEx()
        {
            Grid = new DataGridView();
            ButtonPanel = new FlowLayoutPanel();
            AllCheck = new CheckBox();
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
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Score", ReadOnly = true, Width = 60 });
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Status", ReadOnly = true });
            Grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Type", ReadOnly = true });
            Grid.CellContentClick += new DataGridViewCellEventHandler(Grid_CellContentClick);
            Grid.CellDoubleClick += new DataGridViewCellEventHandler(Grid_CellDoubleClick);
            Grid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(Grid_ColumnHeaderMouseClick);

            AllCheck.AutoSize = true;
            AllCheck.Margin = new Padding(6, 8, 12, 0);
            AllCheck.Text = "Select all";
            AllCheck.Click += new EventHandler(AllCheck_Click);

            ButtonPanel.AutoSize = true;
            ButtonPanel.Dock = DockStyle.Bottom;
            ButtonPanel.Controls.Add(AllCheck);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Grid);
            Controls.Add(ButtonPanel);
            Name = "SMRUiScanEx";
            Size = new Size(600, 400);
            ((ISupportInitialize)(Grid)).EndInit();
            ButtonPanel.ResumeLayout(false);
            ButtonPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

            Load += new EventHandler(SMRUiScanEx_Load);
        }

        SMRUiScanExVM ViewModel
        {
            get { return DataContext as SMRUiScanExVM; }
        }

        void SMRUiScanEx_Load(object sender, EventArgs e)
        {
            foreach (ScanExButton button in ViewModel.ButtonList)
            {
                button.Text = GetTranslation(button.Text);
                ButtonPanel.Controls.Add(button);
            }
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
            foreach (LpSmrItem item in ViewModel.SmrItemList)
            {
                Grid.Rows.Add(item.IsSelected, item.Name, item.Score, item.StatusStr, item.Type);
            }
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

        void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ViewModel.SortList(Grid.Columns[e.ColumnIndex].HeaderText);
        }

        void AllCheck_Click(object sender, EventArgs e)
        {
            ViewModel.SmrItemCheck_Clicked(-1, AllCheck.Checked);
            RefreshGrid();
        }
    }
}
