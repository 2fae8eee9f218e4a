/*
 * Dialog with a hexadecimal number box from 0 to uint.MaxValue. Each change shows the formatted
 * mask in a label, and the caller reads Mask after OK.
 */
using System;
using System.Windows.Forms;

namespace IEC61850
{
    /// <summary>
    /// Lets the user set a 32-bit mask for the mask operators and gives it as "[XXXXXXXX]".
    /// </summary>
    public class maskCreate : Form
    {
        private Label labelMask;
        private NumericUpDown numericMask;
        private Label labelResult;
        private Button btnOk;
        private Button btnCancel;

        public maskCreate()
        {
            InitializeComponent();
            // Shows the first value before any ValueChanged event has fired.
            ShowMask();
        }

        /// <summary>
        /// The mask as the operand text the mask operators read: eight hex digits in brackets.
        /// </summary>
        public string Mask
        {
            // The cast fits because the control's range is 0 to uint.MaxValue; 255 gives
            // "[000000FF]".
            get { return "[" + ((uint)numericMask.Value).ToString("X8") + "]"; }
        }

        private void ShowMask()
        {
            labelResult.Text = Mask;
        }

        private void numericMask_ValueChanged(object sender, EventArgs e)
        {
            ShowMask();
        }

        private void InitializeComponent()
        {
            this.labelMask = new System.Windows.Forms.Label();
            this.numericMask = new System.Windows.Forms.NumericUpDown();
            this.labelResult = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericMask)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMask
            // 
            this.labelMask.AutoSize = true;
            this.labelMask.Location = new System.Drawing.Point(12, 15);
            this.labelMask.Name = "labelMask";
            this.labelMask.Size = new System.Drawing.Size(90, 13);
            this.labelMask.TabIndex = 0;
            this.labelMask.Text = "Mask (32 bit, hex):";
            // 
            // numericMask
            // 
            this.numericMask.Hexadecimal = true;
            this.numericMask.Location = new System.Drawing.Point(120, 12);
            this.numericMask.Maximum = new decimal(uint.MaxValue);
            this.numericMask.Name = "numericMask";
            this.numericMask.Size = new System.Drawing.Size(120, 20);
            this.numericMask.TabIndex = 1;
            this.numericMask.ValueChanged += new System.EventHandler(this.numericMask_ValueChanged);
            // 
            // labelResult
            // 
            this.labelResult.AutoSize = true;
            this.labelResult.Location = new System.Drawing.Point(120, 40);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(70, 13);
            this.labelResult.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(84, 66);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(165, 66);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // maskCreate
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(254, 101);
            this.Controls.Add(this.labelMask);
            this.Controls.Add(this.numericMask);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "maskCreate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create mask";
            ((System.ComponentModel.ISupportInitialize)(this.numericMask)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
