/*
 * Dialog that edits one PLC formula. The constructor fills the operator list and the operand and
 * output choices from the PLC's operators, inputs and outputs. Picking an operator enables as many
 * operand rows as it takes. Create has the operator build a raw instruction from the row controls
 * and shows it in readable form. OK parses the text and, when it is valid, replaces the edited
 * line in the viewer. The operand rows are made in a loop in InitializeComponent and found by the
 * names "labelN", "comboBoxN" and "checkBoxN", so those names must keep that pattern.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace IEC61850
{
    /// <summary>
    /// Edits one PLC formula. The formula can be typed in readable form, or built from an
    /// operator, its operands and an output; on OK it is checked, turned into the raw form and
    /// written into the viewer in place of the line being edited.
    /// </summary>
    public class functionsEdit : Form
    {
        private DRAVEVIO_PLC plc;
        private iec61850viewer viewer;
        private DRAVEVIO_SCL_Parser sclParser;
        /// <summary>
        /// Converts between the readable and the raw form of a formula; after sintaxNatural, its
        /// fwlang holds the raw form.
        /// </summary>
        private ExpressionParser parser;

        /// <summary>
        /// Readable text of the formula being edited; empty for a new formula.
        /// </summary>
        public string formula = "";

        /// <summary>
        /// True only when a formula was written into the viewer.
        /// </summary>
        public bool LogicalModified;

        public functionsEdit(DRAVEVIO_PLC plc, iec61850viewer viewer, DRAVEVIO_SCL_Parser sclParser)
        {
            this.plc = plc;
            this.viewer = viewer;
            this.sclParser = sclParser;
            parser = new ExpressionParser(plc);
            InitializeComponent();

            // Items are added in list order, so a combo index is also an index into plc.operators.
            foreach (DRAVEVIO_PLC_Operator plcOperator in plc.operators)
                comboOperator.Items.Add(plcOperator.name);
            // Operand items: each input as fields[0]/fields[1], then each output by name, as the
            // instruction builders match them.
            for (int i = 1; i <= DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                // Rows are found by the name given in InitializeComponent.
                ComboBox operand = (ComboBox)groupBoxInputs.Controls["comboBox" + i];
                foreach (Descriptor d in plc.inputList)
                    operand.Items.Add(d.fields[0] + "/" + d.fields[1]);
                foreach (Descriptor d in plc.outputList)
                    operand.Items.Add(d.fields[0]);
            }
            foreach (Descriptor d in plc.outputList)
                comboBox9.Items.Add(d.fields[0]);
            dataGridExtRefs.DataSource = viewer.taskTableExtRefs;
            // Setting the index raises SelectedIndexChanged, which sets up the rows for the first
            // operator; plc.operators must not be empty.
            comboOperator.SelectedIndex = 0;
        }

        private void functionsEdit_Load(object sender, EventArgs e)
        {
            // Runs at Load, so a formula set by the caller between construction and showing the
            // dialog appears here.
            textFormula.Text = formula;
        }

        /// <summary>
        /// Shows the operator's operand hints and enables as many operand rows as it takes.
        /// </summary>
        private void comboOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            DRAVEVIO_PLC_Operator plcOperator = plc.operators[comboOperator.SelectedIndex];
            for (int i = 1; i <= DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                // For an operator with maxInputs 2, rows 1 and 2 show hints from
                // inputDescriptor[0] and [1], and rows 3 and up are cleared and disabled.
                // inputDescriptor needs at least maxInputs entries.
                bool used = i <= plcOperator.maxInputs;
                groupBoxInputs.Controls["label" + i].Text = used ? plcOperator.inputDescriptor[i - 1].text : "";
                groupBoxInputs.Controls["comboBox" + i].Enabled = used;
                groupBoxInputs.Controls["checkBox" + i].Enabled = used;
                // Clearing an unused row keeps no operand left over from an operator chosen
                // earlier.
                if (!used)
                {
                    ((ComboBox)groupBoxInputs.Controls["comboBox" + i]).SelectedIndex = -1;
                    groupBoxInputs.Controls["comboBox" + i].Text = "";
                }
            }
        }

        /// <summary>
        /// Puts the mask made in the viewer's mask dialog into the first operand with nothing
        /// selected, where the mask operators read it.
        /// </summary>
        private void btnMask_Click(object sender, EventArgs e)
        {
            // The mask dialog belongs to the viewer; on Cancel the operands stay as they are.
            if (viewer.maskForm.ShowDialog(this) != DialogResult.OK)
                return;
            for (int i = 1; i <= DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                ComboBox operand = (ComboBox)groupBoxInputs.Controls["comboBox" + i];
                // A row whose text was typed rather than picked also has index -1 and is
                // overwritten. If every row has a selection, the mask is not placed anywhere.
                if (operand.SelectedIndex == -1)
                {
                    operand.Text = viewer.maskForm.Mask;
                    break;
                }
            }
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            DRAVEVIO_PLC_Operator plcOperator = plc.operators[comboOperator.SelectedIndex];
            // The operator reads the row and output controls itself from the collections it is
            // given.
            string instruction = plcOperator.CreateInstruction(groupBoxInputs.Controls, groupBoxOutput.Controls, plc.inputList, plc.outputList, checkNegate.Checked);
            textFormula.Text = parser.parserFwToNatural(instruction);
        }

        /// <summary>
        /// A formula that does not parse shows where it is wrong and keeps the dialog open.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // A negative result is the negated position of the error, and 0 for non-empty text is
            // also an error. For -7 the message says 7 and the caret goes to 7. Empty text passes.
            int position = parser.sintaxNatural(textFormula.Text);
            if (position < 0 || (position == 0 && textFormula.Text.Trim().Length > 0))
            {
                MessageBox.Show(string.Format("The formula is not valid at position {0}.", -position), Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textFormula.Select(-position, 0);
                return;
            }
            // When the raw form is empty, nothing is written, but the dialog still closes with OK.
            string raw = parser.fwlang.TrimEnd(',');
            if (raw.Length > 0)
            {
                // The old line is removed before the new one is appended, so an edit replaces the
                // line rather than adding a second one.
                if (formula.Length > 0)
                    viewer.RemoveLineFormula();
                viewer.AppendFormulaLine(raw);
                LogicalModified = true;
            }
            // Setting DialogResult closes the modal dialog. btnOk has no DialogResult of its own,
            // which lets the early return above keep the dialog open.
            DialogResult = DialogResult.OK;
        }

        private Label labelOperator;
        private ComboBox comboOperator;
        private GroupBox groupBoxInputs;
        private GroupBox groupBoxOutput;
        private ComboBox comboBox9;
        private CheckBox checkBox9;
        private CheckBox checkNegate;
        private Button btnMask;
        private Button btnCreate;
        private TextBox textFormula;
        private DataGridView dataGridExtRefs;
        private Button btnOk;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.labelOperator = new System.Windows.Forms.Label();
            this.comboOperator = new System.Windows.Forms.ComboBox();
            this.groupBoxInputs = new System.Windows.Forms.GroupBox();
            this.groupBoxOutput = new System.Windows.Forms.GroupBox();
            this.comboBox9 = new System.Windows.Forms.ComboBox();
            this.checkBox9 = new System.Windows.Forms.CheckBox();
            this.checkNegate = new System.Windows.Forms.CheckBox();
            this.btnMask = new System.Windows.Forms.Button();
            this.btnCreate = new System.Windows.Forms.Button();
            this.textFormula = new System.Windows.Forms.TextBox();
            this.dataGridExtRefs = new System.Windows.Forms.DataGridView();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridExtRefs)).BeginInit();
            this.groupBoxInputs.SuspendLayout();
            this.groupBoxOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelOperator
            // 
            this.labelOperator.AutoSize = true;
            this.labelOperator.Location = new System.Drawing.Point(12, 15);
            this.labelOperator.Name = "labelOperator";
            this.labelOperator.Text = "Operator:";
            // 
            // comboOperator
            // 
            this.comboOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboOperator.Location = new System.Drawing.Point(80, 12);
            this.comboOperator.Name = "comboOperator";
            this.comboOperator.Size = new System.Drawing.Size(160, 21);
            this.comboOperator.TabIndex = 0;
            this.comboOperator.SelectedIndexChanged += new System.EventHandler(this.comboOperator_SelectedIndexChanged);
            // 
            // groupBoxInputs: one row per operand, its hint, the operand and its "not"
            // 
            for (int i = 1; i <= DRAVEVIO_PLC_Operator.MAX_OPERANDS; i++)
            {
                int y = 20 + (i - 1) * 27;
                Label hint = new System.Windows.Forms.Label();
                hint.Location = new System.Drawing.Point(8, y + 3);
                hint.Name = "label" + i;
                hint.Size = new System.Drawing.Size(110, 13);
                ComboBox operand = new System.Windows.Forms.ComboBox();
                operand.Location = new System.Drawing.Point(120, y);
                operand.Name = "comboBox" + i;
                operand.Size = new System.Drawing.Size(330, 21);
                operand.TabIndex = i * 2;
                CheckBox negate = new System.Windows.Forms.CheckBox();
                negate.Location = new System.Drawing.Point(458, y);
                negate.Name = "checkBox" + i;
                negate.Size = new System.Drawing.Size(50, 21);
                negate.TabIndex = i * 2 + 1;
                negate.Text = "NOT";
                this.groupBoxInputs.Controls.Add(hint);
                this.groupBoxInputs.Controls.Add(operand);
                this.groupBoxInputs.Controls.Add(negate);
            }
            this.groupBoxInputs.Location = new System.Drawing.Point(12, 40);
            this.groupBoxInputs.Name = "groupBoxInputs";
            this.groupBoxInputs.Size = new System.Drawing.Size(516, 240);
            this.groupBoxInputs.TabIndex = 1;
            this.groupBoxInputs.TabStop = false;
            this.groupBoxInputs.Text = "Operands";
            // 
            // comboBox9
            // 
            this.comboBox9.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox9.Location = new System.Drawing.Point(120, 20);
            this.comboBox9.Name = "comboBox9";
            this.comboBox9.Size = new System.Drawing.Size(330, 21);
            this.comboBox9.TabIndex = 0;
            // 
            // checkBox9
            // 
            this.checkBox9.Location = new System.Drawing.Point(458, 20);
            this.checkBox9.Name = "checkBox9";
            this.checkBox9.Size = new System.Drawing.Size(50, 21);
            this.checkBox9.TabIndex = 1;
            this.checkBox9.Text = "NOT";
            // 
            // groupBoxOutput
            // 
            this.groupBoxOutput.Controls.Add(this.comboBox9);
            this.groupBoxOutput.Controls.Add(this.checkBox9);
            this.groupBoxOutput.Location = new System.Drawing.Point(12, 286);
            this.groupBoxOutput.Name = "groupBoxOutput";
            this.groupBoxOutput.Size = new System.Drawing.Size(516, 52);
            this.groupBoxOutput.TabIndex = 2;
            this.groupBoxOutput.TabStop = false;
            this.groupBoxOutput.Text = "Output";
            // 
            // checkNegate
            // 
            this.checkNegate.Location = new System.Drawing.Point(12, 346);
            this.checkNegate.Name = "checkNegate";
            this.checkNegate.Size = new System.Drawing.Size(140, 23);
            this.checkNegate.TabIndex = 3;
            this.checkNegate.Text = "Negate result";
            // 
            // btnMask
            // 
            this.btnMask.Location = new System.Drawing.Point(292, 346);
            this.btnMask.Name = "btnMask";
            this.btnMask.Size = new System.Drawing.Size(110, 23);
            this.btnMask.TabIndex = 4;
            this.btnMask.Text = "Mask...";
            this.btnMask.Click += new System.EventHandler(this.btnMask_Click);
            // 
            // btnCreate
            // 
            this.btnCreate.Location = new System.Drawing.Point(408, 346);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(120, 23);
            this.btnCreate.TabIndex = 5;
            this.btnCreate.Text = "Create formula";
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // textFormula
            // 
            this.textFormula.Location = new System.Drawing.Point(12, 378);
            this.textFormula.Name = "textFormula";
            this.textFormula.Size = new System.Drawing.Size(516, 20);
            this.textFormula.TabIndex = 6;
            // 
            // dataGridExtRefs: which input code is which subscribed signal
            // 
            this.dataGridExtRefs.AllowUserToAddRows = false;
            this.dataGridExtRefs.AllowUserToDeleteRows = false;
            this.dataGridExtRefs.Location = new System.Drawing.Point(540, 12);
            this.dataGridExtRefs.Name = "dataGridExtRefs";
            this.dataGridExtRefs.ReadOnly = true;
            this.dataGridExtRefs.Size = new System.Drawing.Size(360, 386);
            this.dataGridExtRefs.TabIndex = 7;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(744, 408);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(825, 408);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            // 
            // functionsEdit
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(912, 443);
            this.Controls.Add(this.labelOperator);
            this.Controls.Add(this.comboOperator);
            this.Controls.Add(this.groupBoxInputs);
            this.Controls.Add(this.groupBoxOutput);
            this.Controls.Add(this.checkNegate);
            this.Controls.Add(this.btnMask);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.textFormula);
            this.Controls.Add(this.dataGridExtRefs);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "functionsEdit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit formula";
            this.Load += new System.EventHandler(this.functionsEdit_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridExtRefs)).EndInit();
            this.groupBoxInputs.ResumeLayout(false);
            this.groupBoxOutput.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
