/*
 * Dialog that fills its title and label from the executing assembly's name and version; its OK
 * button closes it with DialogResult.OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Dialogs
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class dlgAbout : Form
    {
        private Label labelProduct;
        private Button btnOk;

        public dlgAbout()
        {
            InitializeComponent();
            // GetExecutingAssembly gives the assembly that contains this form.
            AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
            Text = "About " + assembly.Name;
            labelProduct.Text = assembly.Name + Environment.NewLine + "Version " + assembly.Version;
        }

        private void InitializeComponent()
        {
            this.labelProduct = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProduct
            // 
            this.labelProduct.Location = new System.Drawing.Point(12, 12);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Size = new System.Drawing.Size(260, 40);
            this.labelProduct.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(197, 60);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            // 
            // dlgAbout
            // 
            this.AcceptButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(284, 95);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAbout";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
