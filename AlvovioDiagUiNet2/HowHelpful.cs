using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Asks whether the tool helped: yes or no, and a comment behind "More".
    /// </summary>
    public class HowHelpful : SdForm
    {
        internal Label QuestionLabel;
        internal RadioButton YesRadio;
        internal RadioButton NoRadio;
        internal LinkLabel MoreLessLink;
        internal TextBox Comment;
        internal Button OkButton;

        public HowHelpful()
        {
            QuestionLabel = new Label();
            YesRadio = new RadioButton();
            NoRadio = new RadioButton();
            MoreLessLink = new LinkLabel();
            Comment = new TextBox();
            OkButton = new Button();
            SuspendLayout();

            QuestionLabel.AutoSize = true;
            QuestionLabel.Location = new Point(12, 12);
            QuestionLabel.Text = "Was the Alvovio Diagnostic Tool helpful?";

            // Sized here: Mono does not shrink an AutoSize radio button, and Yes would cover No.
            YesRadio.Location = new Point(24, 38);
            YesRadio.Size = new Size(60, 20);
            YesRadio.Text = "Yes";

            NoRadio.Location = new Point(90, 38);
            NoRadio.Size = new Size(60, 20);
            NoRadio.Text = "No";

            MoreLessLink.Location = new Point(12, 68);
            MoreLessLink.Size = new Size(100, 18);
            MoreLessLink.LinkClicked += new LinkLabelLinkClickedEventHandler(MoreLessLink_LinkClicked);

            Comment.Location = new Point(12, 90);
            Comment.Multiline = true;
            Comment.ScrollBars = ScrollBars.Vertical;
            Comment.Size = new Size(320, 90);

            OkButton.DialogResult = DialogResult.OK;
            OkButton.Location = new Point(257, 190);
            OkButton.Size = new Size(75, 23);
            OkButton.Text = "OK";
            OkButton.UseVisualStyleBackColor = true;

            AcceptButton = OkButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(344, 225);
            Controls.Add(QuestionLabel);
            Controls.Add(YesRadio);
            Controls.Add(NoRadio);
            Controls.Add(MoreLessLink);
            Controls.Add(Comment);
            Controls.Add(OkButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "HowHelpful";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Alvovio Diagnostic Tool";
            ResumeLayout(false);
            PerformLayout();

            DataContextChanged += new DataContextChangedEventHandler(HowHelpful_DataContextChanged);
            FormClosed += new FormClosedEventHandler(HowHelpful_FormClosed);
        }

        HowHelpfulVM ViewModel
        {
            get { return DataContext as HowHelpfulVM; }
        }

        void HowHelpful_DataContextChanged(object sender)
        {
            if (ViewModel == null)
            {
                return;
            }
            YesRadio.DataBindings.Add("Checked", ViewModel, "IsYesChecked", false, DataSourceUpdateMode.OnPropertyChanged);
            NoRadio.DataBindings.Add("Checked", ViewModel, "IsNoChecked", false, DataSourceUpdateMode.OnPropertyChanged);
            MoreLessLink.DataBindings.Add("Text", ViewModel, "MoreLessStr");
            Comment.DataBindings.Add("Visible", ViewModel, "IsMoreDisplayed");
            Comment.DataBindings.Add("Text", ViewModel, "Comment", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        void MoreLessLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ViewModel.MoreLessClicked();
            // Mono's bindings do not follow PropertyChanged: the link and the comment read again.
            MoreLessLink.DataBindings["Text"].ReadValue();
            Comment.DataBindings["Visible"].ReadValue();
        }

        void HowHelpful_FormClosed(object sender, FormClosedEventArgs e)
        {
            ViewModel.Exit();
        }
    }
}
