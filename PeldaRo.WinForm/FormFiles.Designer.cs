namespace PeldaRo.WinForm
{
    partial class FormFiles
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFiles));
            treeViewFiles = new System.Windows.Forms.TreeView();
            panelAction = new System.Windows.Forms.Panel();
            buttonPurchaseFile = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            buttonOK = new System.Windows.Forms.Button();
            panelAction.SuspendLayout();
            SuspendLayout();
            // 
            // treeViewFiles
            // 
            treeViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            treeViewFiles.Location = new System.Drawing.Point(0, 0);
            treeViewFiles.Margin = new System.Windows.Forms.Padding(2);
            treeViewFiles.Name = "treeViewFiles";
            treeViewFiles.Size = new System.Drawing.Size(297, 298);
            treeViewFiles.TabIndex = 0;
            treeViewFiles.DoubleClick += treeViewFiles_DoubleClick;
            // 
            // panelAction
            // 
            panelAction.Controls.Add(buttonPurchaseFile);
            panelAction.Controls.Add(buttonCancel);
            panelAction.Controls.Add(buttonOK);
            panelAction.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelAction.Location = new System.Drawing.Point(0, 261);
            panelAction.Margin = new System.Windows.Forms.Padding(2);
            panelAction.Name = "panelAction";
            panelAction.Size = new System.Drawing.Size(297, 37);
            panelAction.TabIndex = 1;
            // 
            // buttonPurchaseFile
            // 
            buttonPurchaseFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonPurchaseFile.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point);
            buttonPurchaseFile.Location = new System.Drawing.Point(12, 8);
            buttonPurchaseFile.Name = "buttonPurchaseFile";
            buttonPurchaseFile.Size = new System.Drawing.Size(90, 23);
            buttonPurchaseFile.TabIndex = 5;
            buttonPurchaseFile.Text = "Purchase File";
            buttonPurchaseFile.UseVisualStyleBackColor = true;
            buttonPurchaseFile.Click += buttonPurchaseFile_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(221, 8);
            buttonCancel.Margin = new System.Windows.Forms.Padding(2);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(71, 21);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // buttonOK
            // 
            buttonOK.Enabled = false;
            buttonOK.Location = new System.Drawing.Point(146, 8);
            buttonOK.Margin = new System.Windows.Forms.Padding(2);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(71, 21);
            buttonOK.TabIndex = 4;
            buttonOK.Text = "Waiting";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // FormFiles
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(297, 298);
            Controls.Add(panelAction);
            Controls.Add(treeViewFiles);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormFiles";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Select Calibration to Flash";
            Load += FormFiles_Load;
            panelAction.ResumeLayout(false);
            ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView treeViewFiles;
        private System.Windows.Forms.Panel panelAction;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonPurchaseFile;
    }
}
