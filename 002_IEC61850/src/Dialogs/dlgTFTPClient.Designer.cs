namespace Dialogs
{
    partial class dlgTFTPClient
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbNetworkInterface;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtFilename;
        private System.Windows.Forms.Button btnFilename;
        private System.Windows.Forms.ProgressBar progressBarControl1;
        private System.Windows.Forms.Button btnUpload;
        private IPAddressControlLib.IPAddressControl txtRemoteAddress;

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
            this.label1 = new System.Windows.Forms.Label();
            this.cmbNetworkInterface = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtFilename = new System.Windows.Forms.TextBox();
            this.btnFilename = new System.Windows.Forms.Button();
            this.progressBarControl1 = new System.Windows.Forms.ProgressBar();
            this.btnUpload = new System.Windows.Forms.Button();
            this.txtRemoteAddress = new IPAddressControlLib.IPAddressControl();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Network interface:";
            // 
            // cmbNetworkInterface
            // 
            this.cmbNetworkInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNetworkInterface.FormattingEnabled = true;
            this.cmbNetworkInterface.Location = new System.Drawing.Point(130, 6);
            this.cmbNetworkInterface.Name = "cmbNetworkInterface";
            this.cmbNetworkInterface.Size = new System.Drawing.Size(363, 21);
            this.cmbNetworkInterface.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Module ip address:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(271, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(104, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Module port number:";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(393, 33);
            this.txtPort.Name = "txtPort";
            this.txtPort.ReadOnly = true;
            this.txtPort.Size = new System.Drawing.Size(100, 20);
            this.txtPort.TabIndex = 5;
            this.txtPort.Text = "69";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 66);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Filename:";
            // 
            // txtFilename
            // 
            this.txtFilename.Location = new System.Drawing.Point(130, 62);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new System.Drawing.Size(314, 20);
            this.txtFilename.TabIndex = 7;
            // 
            // btnFilename
            // 
            this.btnFilename.Location = new System.Drawing.Point(451, 61);
            this.btnFilename.Name = "btnFilename";
            this.btnFilename.Size = new System.Drawing.Size(42, 23);
            this.btnFilename.TabIndex = 8;
            this.btnFilename.Text = "...";
            this.btnFilename.UseVisualStyleBackColor = true;
            this.btnFilename.Click += new System.EventHandler(this.btnFilename_ButtonClick);
            // 
            // progressBarControl1
            // 
            this.progressBarControl1.Location = new System.Drawing.Point(12, 92);
            this.progressBarControl1.Name = "progressBarControl1";
            this.progressBarControl1.Size = new System.Drawing.Size(481, 23);
            this.progressBarControl1.TabIndex = 9;
            this.progressBarControl1.Visible = false;
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new System.Drawing.Point(12, 122);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(481, 23);
            this.btnUpload.TabIndex = 10;
            this.btnUpload.Text = "Upload";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // txtRemoteAddress
            // 
            this.txtRemoteAddress.AllowInternalTab = false;
            this.txtRemoteAddress.AutoHeight = true;
            this.txtRemoteAddress.BackColor = System.Drawing.SystemColors.Window;
            this.txtRemoteAddress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.txtRemoteAddress.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtRemoteAddress.Location = new System.Drawing.Point(130, 32);
            this.txtRemoteAddress.Name = "txtRemoteAddress";
            this.txtRemoteAddress.ReadOnly = false;
            this.txtRemoteAddress.Size = new System.Drawing.Size(108, 20);
            this.txtRemoteAddress.TabIndex = 11;
            this.txtRemoteAddress.Text = "...";
            // 
            // dlgTFTPClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(506, 155);
            this.Controls.Add(this.txtRemoteAddress);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.progressBarControl1);
            this.Controls.Add(this.btnFilename);
            this.Controls.Add(this.txtFilename);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbNetworkInterface);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgTFTPClient";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "dlgClient";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.dlgTFTPClient_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgTFTPClient_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
