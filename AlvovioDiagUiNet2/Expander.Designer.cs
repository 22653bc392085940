namespace Alvovio.Diag.Ui.Net2
{
    partial class Expander
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.Header = new Alvovio.Diag.Ui.Net2.RowPanel();
            this.HeaderImage = new System.Windows.Forms.PictureBox();
            this.Content = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1.SuspendLayout();
            this.Header.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HeaderImage)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.Header);
            this.flowLayoutPanel1.Controls.Add(this.Content);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(405, 44);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // Header
            // 
            this.Header.BackColor = System.Drawing.SystemColors.Window;
            this.Header.Controls.Add(this.HeaderImage);
            this.Header.Location = new System.Drawing.Point(0, 0);
            this.Header.Margin = new System.Windows.Forms.Padding(0);
            this.Header.Name = "Header";
            this.Header.Size = new System.Drawing.Size(405, 22);
            this.Header.TabIndex = 2;
            // 
            // HeaderImage
            // 
            this.HeaderImage.Location = new System.Drawing.Point(3, 3);
            this.HeaderImage.Name = "HeaderImage";
            this.HeaderImage.Size = new System.Drawing.Size(16, 16);
            this.HeaderImage.TabIndex = 0;
            this.HeaderImage.TabStop = false;
            this.HeaderImage.Click += new System.EventHandler(this.HeaderImage_Click);
            // 
            // Content
            // 
            this.Content.BackColor = System.Drawing.SystemColors.Window;
            this.Content.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.Content.Location = new System.Drawing.Point(0, 22);
            this.Content.Margin = new System.Windows.Forms.Padding(0);
            this.Content.Name = "Content";
            this.Content.Size = new System.Drawing.Size(402, 22);
            this.Content.TabIndex = 3;
            // 
            // Expander
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "Expander";
            this.Size = new System.Drawing.Size(405, 44);
            this.Load += new System.EventHandler(this.Expander_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.Header.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.HeaderImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        public RowPanel Header;
        private System.Windows.Forms.PictureBox HeaderImage;
        public System.Windows.Forms.FlowLayoutPanel Content;
    }
}
