/*
 * A dialog whose client area is one centered bold label; on load its caption and label text are
 * replaced with strings looked up by key through GetTranslation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Diag.Ui.Net2
{
    public class InsightScan : SdForm
    {
        private IContainer components;
        public TableLayoutPanel panel1;
        private Label lbSubmitting;

        public InsightScan()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Until this handler runs, the designer placeholders "InsightScan" and "label1" are the
        /// visible caption and label text.
        /// </summary>
        private void InsightScan_Load(object sender, EventArgs e)
        {
            Text = GetTranslation("InsightScanResults_LT");
            lbSubmitting.Text = GetTranslation("InsightSubmitting_LT");
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit Dispose call, not during
            // finalization, and only if it was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InsightScan));
            panel1 = new TableLayoutPanel();
            lbSubmitting = new Label();
            panel1.SuspendLayout();
            SuspendLayout();

            panel1.ColumnCount = 1;
            panel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            panel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            panel1.Controls.Add(lbSubmitting, 0, 0);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.RowCount = 1;
            panel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            panel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 362F));
            panel1.Size = new Size(684, 362);
            panel1.TabIndex = 0;

            lbSubmitting.AutoSize = true;
            lbSubmitting.Dock = DockStyle.Fill;
            lbSubmitting.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lbSubmitting.Location = new Point(3, 0);
            lbSubmitting.Name = "lbSubmitting";
            lbSubmitting.Size = new Size(678, 362);
            lbSubmitting.TabIndex = 0;
            lbSubmitting.Text = "label1";
            lbSubmitting.TextAlign = ContentAlignment.MiddleCenter;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            ClientSize = new Size(684, 362);
            Controls.Add(panel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InsightScan";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "InsightScan";
            Load += new EventHandler(InsightScan_Load);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
