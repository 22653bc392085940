using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// What the results list shows: the types and results checked, and (for load points) the
    /// scores. OK keeps the choice.
    /// </summary>
    public class SMRUiFilter : SdForm
    {
        internal GroupBox TypeGroup;
        internal SMRUiFilterList DisplayTypeList;
        internal GroupBox StatusGroup;
        internal SMRUiFilterList StatusTypeList;
        internal GroupBox ScoreGroup;
        internal RadioButton AllScoresRadio;
        internal RadioButton BetweenRadio;
        internal NumericUpDown ScoreMinBox;
        internal NumericUpDown ScoreMaxBox;
        internal Button OkButton;
        internal Button CancelButtonControl;

        public SMRUiFilter()
        {
            TypeGroup = new GroupBox();
            DisplayTypeList = new SMRUiFilterList();
            StatusGroup = new GroupBox();
            StatusTypeList = new SMRUiFilterList();
            ScoreGroup = new GroupBox();
            AllScoresRadio = new RadioButton();
            BetweenRadio = new RadioButton();
            ScoreMinBox = new NumericUpDown();
            ScoreMaxBox = new NumericUpDown();
            OkButton = new Button();
            CancelButtonControl = new Button();
            ((System.ComponentModel.ISupportInitialize)(ScoreMinBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ScoreMaxBox)).BeginInit();
            SuspendLayout();

            DisplayTypeList.Dock = DockStyle.Fill;
            DisplayTypeList.Name = "DisplayTypeList";
            TypeGroup.Controls.Add(DisplayTypeList);
            TypeGroup.Location = new Point(12, 12);
            TypeGroup.Size = new Size(220, 220);
            TypeGroup.Text = "Type";

            StatusTypeList.Dock = DockStyle.Fill;
            StatusTypeList.Name = "StatusTypeList";
            StatusGroup.Controls.Add(StatusTypeList);
            StatusGroup.Location = new Point(244, 12);
            StatusGroup.Size = new Size(220, 220);
            StatusGroup.Text = "Result";

            AllScoresRadio.AutoSize = true;
            AllScoresRadio.Location = new Point(10, 20);
            AllScoresRadio.Text = "All scores";
            BetweenRadio.AutoSize = true;
            BetweenRadio.Location = new Point(10, 44);
            BetweenRadio.Text = "Between";
            ScoreMinBox.Location = new Point(90, 42);
            ScoreMinBox.Minimum = int.MinValue;
            ScoreMinBox.Maximum = int.MaxValue;
            ScoreMinBox.Size = new Size(70, 20);
            ScoreMaxBox.Location = new Point(170, 42);
            ScoreMaxBox.Minimum = int.MinValue;
            ScoreMaxBox.Maximum = int.MaxValue;
            ScoreMaxBox.Size = new Size(70, 20);
            ScoreGroup.Controls.Add(AllScoresRadio);
            ScoreGroup.Controls.Add(BetweenRadio);
            ScoreGroup.Controls.Add(ScoreMinBox);
            ScoreGroup.Controls.Add(ScoreMaxBox);
            ScoreGroup.Location = new Point(12, 240);
            ScoreGroup.Size = new Size(452, 74);
            ScoreGroup.Text = "Score";

            OkButton.Location = new Point(308, 324);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += new EventHandler(OkButton_Click);

            CancelButtonControl.DialogResult = DialogResult.Cancel;
            CancelButtonControl.Location = new Point(389, 324);
            CancelButtonControl.Size = new Size(75, 23);
            CancelButtonControl.Text = "Cancel";
            CancelButtonControl.UseVisualStyleBackColor = true;

            AcceptButton = OkButton;
            CancelButton = CancelButtonControl;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(476, 359);
            Controls.Add(TypeGroup);
            Controls.Add(StatusGroup);
            Controls.Add(ScoreGroup);
            Controls.Add(OkButton);
            Controls.Add(CancelButtonControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SMRUiFilter";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Filter";
            ((System.ComponentModel.ISupportInitialize)(ScoreMinBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ScoreMaxBox)).EndInit();
            ResumeLayout(false);
            PerformLayout();

            Load += new EventHandler(SMRUiFilter_Load);
        }

        SMRUiFilterViewModel ViewModel
        {
            get { return DataContext as SMRUiFilterViewModel; }
        }

        void SMRUiFilter_Load(object sender, EventArgs e)
        {
            ScoreGroup.Visible = ViewModel.IsScoreVisible;
            AllScoresRadio.DataBindings.Add("Checked", ViewModel, "IsAllChecked", false, DataSourceUpdateMode.OnPropertyChanged);
            BetweenRadio.DataBindings.Add("Checked", ViewModel, "IsBetweenChecked", false, DataSourceUpdateMode.OnPropertyChanged);
            ScoreMinBox.DataBindings.Add("Value", ViewModel, "ScoreMin", false, DataSourceUpdateMode.OnPropertyChanged);
            ScoreMaxBox.DataBindings.Add("Value", ViewModel, "ScoreMax", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        void OkButton_Click(object sender, EventArgs e)
        {
            ViewModel.SaveTypeList();
            ViewModel.SaveResultsList();
            DialogResult = DialogResult.OK;
        }
    }
}
