namespace Alvovio.Diag.Ui.Net2
{
    partial class LPASettings
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox ChkBoxAdditionalDir;
        private System.Windows.Forms.CheckBox chkBoxProgDir;
        private System.Windows.Forms.CheckBox chkBoxCommonDir;
        private System.Windows.Forms.Label lbHeading1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button butAddDir;
        private System.Windows.Forms.Button butAddFile;
        public System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        public SMRUiProxy smrSetting;

        #region Component Designer generated code

        /// <summary>
        /// Dispose of objects that require disposal
        /// </summary>
        /// <param name="disposing">true if managed objects should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            button2 = new System.Windows.Forms.Button();
            button1 = new System.Windows.Forms.Button();
            panel2 = new System.Windows.Forms.Panel();
            smrSetting = new SMRUiProxy();
            panel1 = new System.Windows.Forms.Panel();
            button5 = new System.Windows.Forms.Button();
            butAddDir = new System.Windows.Forms.Button();
            butAddFile = new System.Windows.Forms.Button();
            listBox1 = new System.Windows.Forms.ListBox();
            ChkBoxAdditionalDir = new System.Windows.Forms.CheckBox();
            chkBoxProgDir = new System.Windows.Forms.CheckBox();
            chkBoxCommonDir = new System.Windows.Forms.CheckBox();
            lbHeading1 = new System.Windows.Forms.Label();

            panel2.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();

            // button2
            button2.Location = new System.Drawing.Point(243, 519);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(75, 23);
            button2.TabIndex = 3;
            button2.Text = "button2";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(butCancel_Click);

            // button1
            button1.Location = new System.Drawing.Point(117, 520);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 2;
            button1.Text = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(butOk_Click);

            // panel2
            panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel2.Controls.Add(smrSetting);
            panel2.Location = new System.Drawing.Point(10, 218);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(429, 296);
            panel2.TabIndex = 1;

            // smrSetting
            smrSetting.AutoSize = true;
            smrSetting.DataContext = null;
            smrSetting.Dock = System.Windows.Forms.DockStyle.Fill;
            smrSetting.Location = new System.Drawing.Point(0, 0);
            smrSetting.Name = "smrSetting";
            smrSetting.Size = new System.Drawing.Size(427, 294);
            smrSetting.TabIndex = 0;

            // panel1
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(button5);
            panel1.Controls.Add(butAddDir);
            panel1.Controls.Add(butAddFile);
            panel1.Controls.Add(listBox1);
            panel1.Controls.Add(ChkBoxAdditionalDir);
            panel1.Controls.Add(chkBoxProgDir);
            panel1.Controls.Add(chkBoxCommonDir);
            panel1.Controls.Add(lbHeading1);
            panel1.Location = new System.Drawing.Point(10, 11);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(430, 196);
            panel1.TabIndex = 0;

            // button5
            button5.Location = new System.Drawing.Point(188, 84);
            button5.Name = "button5";
            button5.Size = new System.Drawing.Size(75, 23);
            button5.TabIndex = 7;
            button5.Text = "button5";
            button5.UseVisualStyleBackColor = true;
            button5.Click += new System.EventHandler(butRemove_Click);
            // 
            // butAddDir
            // 
            butAddDir.AutoSize = true;
            butAddDir.Location = new System.Drawing.Point(106, 85);
            butAddDir.Name = "butAddDir";
            butAddDir.Size = new System.Drawing.Size(75, 23);
            butAddDir.TabIndex = 6;
            butAddDir.Text = "button4";
            butAddDir.UseVisualStyleBackColor = true;
            butAddDir.Click += new System.EventHandler(butAddDir_Click);
            // 
            // butAddFile
            // 
            butAddFile.Location = new System.Drawing.Point(27, 85);
            butAddFile.Name = "butAddFile";
            butAddFile.Size = new System.Drawing.Size(75, 23);
            butAddFile.TabIndex = 5;
            butAddFile.Text = "Add File";
            butAddFile.UseVisualStyleBackColor = true;
            butAddFile.Click += new System.EventHandler(butAddFile_Click);
            // 
            // listBox1
            // 
            listBox1.FormattingEnabled = true;
            listBox1.Location = new System.Drawing.Point(27, 107);
            listBox1.Name = "listBox1";
            listBox1.Size = new System.Drawing.Size(368, 82);
            listBox1.TabIndex = 4;
            listBox1.SelectedIndexChanged += new System.EventHandler(listBox1_SelectedIndexChanged);
            // 
            // ChkBoxAdditionalDir
            // 
            ChkBoxAdditionalDir.AutoSize = true;
            ChkBoxAdditionalDir.Location = new System.Drawing.Point(27, 61);
            ChkBoxAdditionalDir.Name = "ChkBoxAdditionalDir";
            ChkBoxAdditionalDir.Size = new System.Drawing.Size(80, 17);
            ChkBoxAdditionalDir.TabIndex = 3;
            ChkBoxAdditionalDir.Text = "checkBox1";
            ChkBoxAdditionalDir.UseVisualStyleBackColor = true;
            ChkBoxAdditionalDir.CheckedChanged += new System.EventHandler(ChkBoxAdditionalDir_CheckedChanged);
            // 
            // chkBoxProgDir
            // 
            chkBoxProgDir.AutoSize = true;
            chkBoxProgDir.Location = new System.Drawing.Point(27, 42);
            chkBoxProgDir.Name = "chkBoxProgDir";
            chkBoxProgDir.Size = new System.Drawing.Size(80, 17);
            chkBoxProgDir.TabIndex = 2;
            chkBoxProgDir.Text = "checkBox1";
            chkBoxProgDir.UseVisualStyleBackColor = true;
            // 
            // chkBoxCommonDir
            // 
            chkBoxCommonDir.AutoSize = true;
            chkBoxCommonDir.Location = new System.Drawing.Point(27, 21);
            chkBoxCommonDir.Name = "chkBoxCommonDir";
            chkBoxCommonDir.Size = new System.Drawing.Size(80, 17);
            chkBoxCommonDir.TabIndex = 1;
            chkBoxCommonDir.Text = "checkBox1";
            chkBoxCommonDir.UseVisualStyleBackColor = true;
            // 
            // lbHeading1
            // 
            lbHeading1.AutoSize = true;
            lbHeading1.Location = new System.Drawing.Point(4, 4);
            lbHeading1.Name = "lbHeading1";
            lbHeading1.Size = new System.Drawing.Size(127, 13);
            lbHeading1.TabIndex = 0;
            lbHeading1.Text = "Load Point Scan Settings";
            // 
            // LPASettings
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Name = "LPASettings";
            Size = new System.Drawing.Size(454, 549);
            Load += new System.EventHandler(LPASettings_Load);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);

        }
        #endregion
    }
}
