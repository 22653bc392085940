namespace Alvovio.Diag.Ui.Net2
{
    partial class MainAppWindow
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
            this.Buttons = new Alvovio.Diag.Ui.Net2.Buttons();
            this.SplitContainer = new System.Windows.Forms.SplitContainer();
            this.Products = new Alvovio.Diag.Ui.Net2.Products();
            this.ProductEdge = new System.Windows.Forms.Panel();
            this.ProductEdgeLabel = new System.Windows.Forms.Label();
            this.SplitContainer.Panel1.SuspendLayout();
            this.SplitContainer.SuspendLayout();
            this.ProductEdge.SuspendLayout();
            this.SuspendLayout();
            // 
            // Buttons
            // 
            this.Buttons.Dock = System.Windows.Forms.DockStyle.Top;
            this.Buttons.Location = new System.Drawing.Point(0, 0);
            this.Buttons.Name = "Buttons";
            this.Buttons.Size = new System.Drawing.Size(884, 64);
            this.Buttons.TabIndex = 0;
            // 
            // SplitContainer
            // 
            this.SplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainer.Location = new System.Drawing.Point(0, 64);
            this.SplitContainer.Name = "SplitContainer";
            this.SplitContainer.Panel1MinSize = 0;
            // 
            // SplitContainer.Panel1
            // 
            this.SplitContainer.Panel1.Controls.Add(this.Products);
            this.SplitContainer.Size = new System.Drawing.Size(884, 553);
            this.SplitContainer.SplitterDistance = 240;
            this.SplitContainer.TabIndex = 1;
            // 
            // Products
            // 
            this.Products.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Products.Location = new System.Drawing.Point(0, 0);
            this.Products.Name = "Products";
            this.Products.Size = new System.Drawing.Size(240, 553);
            this.Products.TabIndex = 0;
            // 
            // ProductEdge
            // 
            this.ProductEdge.Controls.Add(this.ProductEdgeLabel);
            this.ProductEdge.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ProductEdge.Dock = System.Windows.Forms.DockStyle.Left;
            this.ProductEdge.Location = new System.Drawing.Point(0, 64);
            this.ProductEdge.Name = "ProductEdge";
            this.ProductEdge.Size = new System.Drawing.Size(12, 553);
            this.ProductEdge.TabIndex = 2;
            this.ProductEdge.Click += new System.EventHandler(this.ProductEdge_Click);
            // 
            // ProductEdgeLabel
            // 
            this.ProductEdgeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProductEdgeLabel.Name = "ProductEdgeLabel";
            this.ProductEdgeLabel.Text = "<";
            this.ProductEdgeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ProductEdgeLabel.Click += new System.EventHandler(this.ProductEdge_Click);
            // 
            // MainAppWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SplitContainer);
            this.Controls.Add(this.ProductEdge);
            this.Controls.Add(this.Buttons);
            this.Name = "MainAppWindow";
            this.Size = new System.Drawing.Size(884, 617);
            this.Load += new System.EventHandler(this.MainAppWindow_Load);
            this.SplitContainer.Panel1.ResumeLayout(false);
            this.SplitContainer.ResumeLayout(false);
            this.ProductEdge.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        internal Alvovio.Diag.Ui.Net2.Buttons Buttons;
        internal System.Windows.Forms.SplitContainer SplitContainer;
        internal Alvovio.Diag.Ui.Net2.Products Products;
        internal System.Windows.Forms.Panel ProductEdge;
        internal System.Windows.Forms.Label ProductEdgeLabel;
    }
}
