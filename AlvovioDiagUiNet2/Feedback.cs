using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    /// <summary>
    /// Feedback: a rating from 1 to 5 and a comment, sent by the view model.
    /// </summary>
    public class Feedback : SdForm
    {
        internal Label RatingLabel;
        internal NumericUpDown Rating;
        internal Label CommentLabel;
        internal TextBox Comment;
        internal Button SendButton;
        internal Button CancelButtonControl;

        public Feedback()
        {
            RatingLabel = new Label();
            Rating = new NumericUpDown();
            CommentLabel = new Label();
            Comment = new TextBox();
            SendButton = new Button();
            CancelButtonControl = new Button();
            ((System.ComponentModel.ISupportInitialize)(Rating)).BeginInit();
            SuspendLayout();

            RatingLabel.AutoSize = true;
            RatingLabel.Location = new Point(12, 14);
            RatingLabel.Text = "How would you rate this tool (1 - 5)?";

            Rating.Location = new Point(240, 12);
            Rating.Minimum = 1;
            Rating.Maximum = 5;
            Rating.Value = 5;
            Rating.Size = new Size(50, 20);

            CommentLabel.AutoSize = true;
            CommentLabel.Location = new Point(12, 44);
            CommentLabel.Text = "Comments:";

            Comment.Location = new Point(12, 62);
            Comment.Multiline = true;
            Comment.ScrollBars = ScrollBars.Vertical;
            Comment.Size = new Size(360, 120);

            SendButton.Location = new Point(216, 194);
            SendButton.Size = new Size(75, 23);
            SendButton.Text = "Send";
            SendButton.UseVisualStyleBackColor = true;
            SendButton.Click += new EventHandler(SendButton_Click);

            CancelButtonControl.DialogResult = DialogResult.Cancel;
            CancelButtonControl.Location = new Point(297, 194);
            CancelButtonControl.Size = new Size(75, 23);
            CancelButtonControl.Text = "Cancel";
            CancelButtonControl.UseVisualStyleBackColor = true;

            CancelButton = CancelButtonControl;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(384, 229);
            Controls.Add(RatingLabel);
            Controls.Add(Rating);
            Controls.Add(CommentLabel);
            Controls.Add(Comment);
            Controls.Add(SendButton);
            Controls.Add(CancelButtonControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Feedback";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Send Feedback";
            ((System.ComponentModel.ISupportInitialize)(Rating)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        void SendButton_Click(object sender, EventArgs e)
        {
            (DataContext as FeedbackViewModel).SendFeedBack((int)Rating.Value, Comment.Text);
        }
    }
}
