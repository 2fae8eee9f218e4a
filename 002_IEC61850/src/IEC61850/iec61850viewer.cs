/*
 * Hosts a WinForms control that loads an SCL configuration file (ICD, CID or IID, chosen by
 * extension) and lets the user view and change its PLC formula lines in two read-only text boxes.
 * openFileParse does the loading: it sets fileid, has the parser read the file, builds a hidden
 * tree of ConnectedAP, GSE and IED names, fills the ExtRef task table and PLC input list, and
 * moves the formula Private elements out of the XML into the text boxes. Edit and remove change
 * the text boxes, and saveFileOnDisk or SaveFileFromMenu call mergeXML_File to write every
 * non-empty formula line back before saving. The modifychange and modifysave flags track unsaved
 * edits, and state events tell the host which actions to enable. Download and upload go through a
 * TFTP client dialog, which may update IpAddress and NicIndex.
 */
using IEC61850_CustomLogic.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace IEC61850
{
    public class iec61850viewer : UserControl
    {
        /// <summary>
        /// Type attribute value that marks a Private element as holding one PLC formula line;
        /// openFileParse matches it on load and mergeXML_File writes it on save.
        /// </summary>
        private const string PlcPrivateType = "Ekip IEC 61850 - PLC";

        public DRAVEVIO_SCL_Parser sclParser;
        /// <summary>
        /// Shared with ExpressionParser and functionsEdit; its input list is loaded from the full
        /// ExtRef intAddr strings on every non-IID open.
        /// </summary>
        public DRAVEVIO_PLC plc;
        public functionsEdit fedit;
        public maskCreate maskForm;
        /// <summary>
        /// Rebuilt on each non-IID open with three read-only string columns, so it reflects only
        /// the last file opened.
        /// </summary>
        public DataTable taskTableExtRefs;
        /// <summary>
        /// Index of the natural-view line picked by the last EditFromMenu call; RemoveLineFormula
        /// drops the line at this index.
        /// </summary>
        private int line;
        private ExpressionParser parserFWToNatural;
        /// <summary>
        /// 0 for CID, 1 for ICD, 2 for IID, passed to the parser; CID skips the MAC address rows
        /// and IID skips the ExtRef table and PLC lists.
        /// </summary>
        private int fileid;
        /// <summary>
        /// Set true by mergeXML_File or by the edit dialog's result and cleared after a save; open,
        /// download and upload only warn when it is set and then carry on.
        /// </summary>
        public bool modifychange;
        /// <summary>
        /// Chooses which text box RemoveFromMenu reads the caret from, so the removed line is the
        /// one the user can see.
        /// </summary>
        private bool advancedChecked;

        public string Filename { get; set; }
        public string IpAddress { get; set; }
        public bool LaunchedByPCM600 { get; set; }
        public bool AutomaticMode { get; set; }

        public event EventHandler ExitApp;
        public event EventHandler<StateEventArgs> EditState;
        public event EventHandler<StateEventArgs> RemoveState;
        public event EventHandler<StateEventArgs> OpenState;
        public event EventHandler<StateEventArgs> SaveState;
        public event EventHandler<StateEventArgs> ReadState;
        public event EventHandler<StateEventArgs> WriteState;

        public Form ParentXTraForm { get; set; }

        private string applicationName = Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// Stays -1 until a transfer dialog reports success and returns its own NIC index.
        /// </summary>
        public int NicIndex { get; set; } = -1;
        public string PCM600EMax2DataFolder { get; set; } = "";

        public bool modifysave = true;
        private Color highlightColor = Color.FromArgb(51, 153, 255);

        /// <summary>
        /// The raw formula box starts hidden and its panel collapsed; the splitter is set to half
        /// the width first so it is already in place when advanced view opens the panel.
        /// </summary>
        public iec61850viewer()
        {
            InitializeComponent();
            this.Text = applicationName;
            sclParser = new DRAVEVIO_SCL_Parser();
            plc = new DRAVEVIO_PLC();
            parserFWToNatural = new ExpressionParser(plc);
            maskForm = new maskCreate();
            textEditFormula.Visible = false;
            splitContainerEditFormula.SplitterDistance = splitContainerEditFormula.Width / 2;
            splitContainerEditFormula.Panel1Collapsed = true;
        }

        /// <summary>
        /// Compares the upper-cased extension, so "plant.Cid" gives CID; a name with no extension
        /// gives an empty string and therefore OTHER.
        /// </summary>
        public FileType GetFileType(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToUpper();
            if (extension == ".ICD")
                return FileType.ICD;
            if (extension == ".CID")
                return FileType.CID;
            if (extension == ".IID")
                return FileType.IID;
            return FileType.OTHER;
        }

        /// <summary>
        /// Returns false at once for an unknown extension without touching the view; after a parse
        /// failure it reports the problem, still rebuilds the view from whatever the parser holds,
        /// and returns false.
        /// </summary>
        public bool openFileParse()
        {
            bool parsedOk = true;
            DataTable levels = new DataTable();

            switch (GetFileType(Filename))
            {
                case FileType.ICD:
                    fileid = 1;
                    // Only a CID file enables saving at this point; ICD and IID disable it.
                    OnSaveState(new StateEventArgs(false));
                    break;
                case FileType.CID:
                    fileid = 0;
                    OnSaveState(new StateEventArgs(true));
                    break;
                case FileType.IID:
                    fileid = 2;
                    OnSaveState(new StateEventArgs(false));
                    break;
                default:
                    MessageBox.Show(Resources.FileTypeUnknown, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
            }

            if (!sclParser.Parse(Filename, fileid))
            {
                string message = string.Format(Resources.ConfigurationFileNotOK, Filename)
                    + Environment.NewLine + Environment.NewLine + Resources.FixProblemBeforeUploading;
                MessageBox.Show(message, Resources.ConfigurationFileError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                parsedOk = false;
            }

            textEditFormula.Text = "";
            textEditFormulaChiaro.Text = "";
            treeView.Nodes.Clear();

            // levels flattens the communication and IED hierarchy into (level, text) rows, and
            // each level 1 header row is added only once.
            bool connectedApHeaderAdded = false;
            levels.Columns.Add("Level");
            levels.Columns.Add("Data");

            var connectedAps = sclParser.root.Descendants(sclParser.ns + "Communication")
                .Elements(sclParser.ns + "SubNetwork")
                .Elements(sclParser.ns + "ConnectedAP");
            foreach (XElement connectedAp in connectedAps)
            {
                if (!connectedApHeaderAdded)
                {
                    levels.Rows.Add(1, "ConnectedAP");
                    connectedApHeaderAdded = true;
                }
                // A ConnectedAP without an iedName attribute, or a GSE without cbName, throws here
                // because Value is read from a null attribute.
                levels.Rows.Add(2, connectedAp.Attribute("iedName").Value);

                foreach (XElement gse in connectedAp.Elements(sclParser.ns + "GSE"))
                {
                    levels.Rows.Add(3, gse.Attribute("cbName").Value);
                    // CID files show the GSE control block name but none of its MAC addresses.
                    if (fileid == 0)
                        continue;

                    foreach (XElement address in gse.Elements(sclParser.ns + "Address"))
                    {
                        foreach (XElement parameter in address.Elements(sclParser.ns + "P"))
                        {
                            if (parameter.Attribute("type").Value == "MAC-Address")
                                levels.Rows.Add(4, parameter.Value);
                        }
                    }
                }
            }

            // iedRoot is only tested for null so the IED header row is added once.
            TreeNode iedRoot = null;
            foreach (XElement ied in sclParser.root.Descendants(sclParser.ns + "IED"))
            {
                if (iedRoot == null)
                {
                    iedRoot = new TreeNode("IED");
                    levels.Rows.Add(1, "IED");
                }
                levels.Rows.Add(2, ied.Attribute("name").Value);
            }

            TreeNode levelOne = null;
            TreeNode levelTwo = null;
            TreeNode levelThree = null;
            // Each row is hung under the last node seen at the level above, so the rows must come
            // in tree order; for example rows 1 ConnectedAP, 2 IED1, 3 gcb01, 4 a MAC address nest
            // four deep. Levels are compared as text because the untyped columns hold the numbers
            // as strings.
            foreach (DataRow row in levels.Rows)
            {
                string level = row[0].ToString();
                string data = (string)row[1];
                if (level.Equals("1"))
                    levelOne = treeView.Nodes.Add(data);
                if (level.Equals("2"))
                    levelTwo = levelOne.Nodes.Add(data);
                if (level.Equals("3"))
                    levelThree = levelTwo.Nodes.Add(data);
                if (level.Equals("4"))
                    levelThree.Nodes.Add(data);
            }

            if (fileid != 2)
            {
                taskTableExtRefs = new DataTable("TaskList");
                taskTableExtRefs.Columns.Add("TAG", typeof(string));
                taskTableExtRefs.Columns.Add("Name", typeof(string));
                taskTableExtRefs.Columns.Add("Type", typeof(string));
                taskTableExtRefs.Columns[0].ReadOnly = true;
                taskTableExtRefs.Columns[1].ReadOnly = true;
                taskTableExtRefs.Columns[2].ReadOnly = true;

                string[] separators = new string[] { "_" };
                foreach (XElement extRef in sclParser.root.Descendants(sclParser.ns + "Inputs").Elements(sclParser.ns + "ExtRef"))
                {
                    // intAddr is split on underscores with empty pieces dropped; "A_B_C" gives
                    // Name A, Type B and TAG C, pieces past the third are ignored and fewer than
                    // three throw IndexOutOfRangeException.
                    string[] parts = extRef.Attribute("intAddr").Value.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    DataRow row = taskTableExtRefs.NewRow();
                    row["TAG"] = parts[2];
                    row["Name"] = parts[0];
                    row["Type"] = parts[1];
                    taskTableExtRefs.Rows.Add(row);
                }
            }

            if (fileid != 2)
            {
                List<string> inputs = new List<string>();
                foreach (XElement extRef in sclParser.root.Descendants(sclParser.ns + "Inputs").Elements(sclParser.ns + "ExtRef"))
                {
                    inputs.Add(extRef.Attribute("intAddr").Value);
                }
                // The output list comes from a static reference list, not from the file.
                plc.LoadInputList(inputs);
                plc.LoadOutputList(DRAVEVIO_PLC.outputReferences);
            }

            // Each PLC Private element is moved out of the XML into the text boxes here. The
            // formula text becomes the only copy, and mergeXML_File writes it back under every
            // Inputs element on save, so only the copies under the first Inputs that holds any are
            // loaded. ToList is needed because elements are removed while looping.
            XElement formulaInputs = null;
            foreach (XElement privateElement in sclParser.root.Descendants(sclParser.ns + "Private").ToList())
            {
                if (PlcPrivateType != (string)privateElement.Attribute("type"))
                    continue;

                if (formulaInputs == null)
                    formulaInputs = privateElement.Parent;
                if (privateElement.Parent == formulaInputs)
                    AppendFormulaLine(privateElement.Value);
                privateElement.Remove();
            }

            // Both boxes end with a line break, which keeps their line counts equal.
            textEditFormula.Text += "\r\n";
            textEditFormulaChiaro.Text += "\r\n";

            // Edit, remove and write are enabled even when parsing failed.
            OnEditState(new StateEventArgs(true));
            OnRemoveState(new StateEventArgs(true));
            OnWriteState(new StateEventArgs(true));
            labelFileName.Text = string.Format("File name: - {0}", Filename);
            return parsedOk;
        }

        /// <summary>
        /// Converts one raw formula to its natural form and appends each to its own box, so line i
        /// of the raw box always matches line i of the natural box; the first line goes in without
        /// a leading break.
        /// </summary>
        public void AppendFormulaLine(string formula)
        {
            string natural = parserFWToNatural.parserFwToNatural(formula);
            if (textEditFormula.Text == "")
            {
                textEditFormula.Text += formula;
                textEditFormulaChiaro.Text += natural;
            }
            else
            {
                textEditFormula.Text = textEditFormula.Text + "\r\n" + formula;
                textEditFormulaChiaro.Text = textEditFormulaChiaro.Text + "\r\n" + natural;
            }
        }

        /// <summary>
        /// Unsaved changes only produce a warning; the open continues and discards them.
        /// </summary>
        public void OpenFileFromMenu()
        {
            if (modifychange)
            {
                MessageBox.Show(Resources.FileModifiedNotSaved, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            openFileDialog1.FileName = "";
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            FileInfo fileInfo = new FileInfo(openFileDialog1.FileName);
            // A file that another program holds open is refused before Filename or the title
            // change.
            if (IsFileLocked(fileInfo))
            {
                MessageBox.Show(string.Format(Resources.FileLockedAnotherApp, openFileDialog1.FileName), Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            this.Text = applicationName + " - " + openFileDialog1.SafeFileName;
            Filename = openFileDialog1.FileName;
            // A successful open saves straight away, because the formula Private elements were
            // removed from the XML and must be written back from the text boxes.
            bool opened = openFileParse();
            if (opened)
            {
                saveFileOnDisk();
            }
            OnSaveState(new StateEventArgs(opened));
            OnWriteState(new StateEventArgs(opened));
        }

        /// <summary>
        /// Opening with FileShare.None fails with IOException when any other handle is open, and
        /// that counts as locked; other exception types, such as UnauthorizedAccessException, are
        /// not caught and reach the caller.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }

        private void exit_ItemClick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// First removes every Private under any Inputs, whatever its type, then adds one Private
        /// per non-empty raw line under each Inputs; two Inputs and three lines with one blank give
        /// two elements each. ToList is needed because elements are removed while looping.
        /// </summary>
        public void mergeXML_File()
        {
            foreach (XElement inputs in sclParser.root.Descendants(sclParser.ns + "Inputs"))
            {
                foreach (XElement privateElement in inputs.Descendants(sclParser.ns + "Private").ToList())
                {
                    privateElement.Remove();
                }
            }

            foreach (XElement inputs in sclParser.root.Descendants(sclParser.ns + "Inputs"))
            {
                foreach (string formula in textEditFormula.Lines)
                {
                    if (formula.Length > 0)
                    {
                        inputs.Add(new XElement(sclParser.ns + "Private", new XAttribute("type", PlcPrivateType), formula));
                    }
                }
            }

            // Marks the XML as merged but not written; saveFileOnDisk resets both flags after
            // writing.
            modifysave = false;
            modifychange = true;
        }

        /// <summary>
        /// Counts '\n' characters before the caret, so "a\r\nb" with the caret at 4 gives 1; each
        /// "\r\n" break adds exactly one.
        /// </summary>
        public int GetLineFromCharPosition(TextBox text)
        {
            int lineIndex = 0;
            for (int i = 0; i < text.SelectionStart; i++)
            {
                if (text.Text[i] == '\n')
                    lineIndex++;
            }
            return lineIndex;
        }

        /// <summary>
        /// Passes the natural line under the caret to the edit dialog, or an empty formula when the
        /// box is empty, and records its index in line for RemoveLineFormula.
        /// </summary>
        public void EditFromMenu()
        {
            string[] lines = textEditFormulaChiaro.Lines;
            int currentLine = GetLineFromCharPosition(textEditFormulaChiaro);
            line = currentLine;

            string formula = "";
            if (textEditFormulaChiaro.Text.Length != 0)
            {
                formula = lines[currentLine];
            }

            fedit = new functionsEdit(plc, this, sclParser);
            fedit.formula = formula;
            fedit.ShowDialog(this);
            // The dialog's LogicalModified decides whether the file is saved at once below.
            modifychange = fedit.LogicalModified;
            fedit.Close();

            // Both carets move to the end, so the next caret-based lookup starts from the last
            // line.
            textEditFormula.SelectionStart = textEditFormula.Text.Length;
            textEditFormula.SelectionLength = 0;
            textEditFormulaChiaro.SelectionStart = textEditFormulaChiaro.Text.Length;
            textEditFormulaChiaro.SelectionLength = 0;

            if (modifychange)
            {
                saveFileOnDisk();
            }
        }

        /// <summary>
        /// Rebuilds both boxes from the raw lines, skipping index line, and recomputes each natural
        /// line through AppendFormulaLine; it does not save.
        /// </summary>
        public void RemoveLineFormula()
        {
            string[] lines = textEditFormula.Lines;
            textEditFormula.Text = "";
            textEditFormulaChiaro.Text = "";
            for (int i = 0; i < lines.Length; i++)
            {
                if (i != line)
                    AppendFormulaLine(lines[i]);
            }
        }

        /// <summary>
        /// Removes the line under the caret in whichever box the view shows, rebuilds both boxes
        /// from the raw lines, then saves to Filename.
        /// </summary>
        public void RemoveFromMenu()
        {
            string[] lines = textEditFormula.Lines;
            int lineToRemove;
            if (advancedChecked)
                lineToRemove = GetLineFromCharPosition(textEditFormula);
            else
                lineToRemove = GetLineFromCharPosition(textEditFormulaChiaro);

            textEditFormula.Text = "";
            textEditFormulaChiaro.Text = "";
            for (int i = 0; i < lines.Length; i++)
            {
                if (i != lineToRemove)
                    AppendFormulaLine(lines[i]);
            }
            saveFileOnDisk();
        }

        /// <summary>
        /// Overwrites Filename in place; mergeXML_File must run first or the formulas removed on
        /// open would be lost.
        /// </summary>
        public void saveFileOnDisk()
        {
            mergeXML_File();
            sclParser.root.Save(Filename);
            modifysave = true;
            modifychange = false;
        }

        /// <summary>
        /// The dialog starts at the current name and folder, with a filter for the file's type; ICD
        /// files get only the all-files filter.
        /// </summary>
        public void SaveFileFromMenu()
        {
            string fileName = Path.GetFileName(Filename);
            string directory = Path.GetDirectoryName(Filename);
            FileType fileType = GetFileType(Filename);

            string filter;
            if (fileType == FileType.CID)
                filter = ".cid files|*.cid|All files|*.*";
            else if (fileType == FileType.IID)
                filter = ".iid files|*.iid|All files|*.*";
            else
                filter = "All files|*.*";

            saveFileDialog1.FileName = fileName;
            saveFileDialog1.InitialDirectory = directory;
            saveFileDialog1.Filter = filter;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                mergeXML_File();
                sclParser.root.Save(saveFileDialog1.FileName);
            }
            // Both flags are reset whether or not the dialog was confirmed.
            modifysave = true;
            modifychange = false;
        }

        /// <summary>
        /// Stores the choice for RemoveFromMenu and then shows or hides the raw formula panel.
        /// </summary>
        public void AdvancedViewFromMenu(bool value)
        {
            advancedChecked = value;
            checkAdvanced_CheckedChanged(value);
        }

        private void checkAdvanced_CheckedChanged(bool value)
        {
            textEditFormula.Visible = value;
            splitContainerEditFormula.Panel1Collapsed = !value;
        }

        private void ResizeForm()
        {
        }

        /// <summary>
        /// After the dialog returns OK, Filename becomes the file it fetched, that file is parsed
        /// and shown, and modifychange is cleared; address and NIC index change only if the
        /// transfer succeeded.
        /// </summary>
        public void DownloadFromMenu()
        {
            if (modifychange)
            {
                MessageBox.Show(Resources.FileModifiedNotSaved, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            Dialogs.dlgTFTPClient client = new Dialogs.dlgTFTPClient(Dialogs.Direction.DOWNLOAD, Filename, IpAddress, LaunchedByPCM600, NicIndex);
            client.PCM600EMax2DataFolder = PCM600EMax2DataFolder;
            if (client.ShowDialog() != DialogResult.OK)
                return;

            if (client.LastResult)
            {
                IpAddress = client.remoteAddress.ToString();
                NicIndex = client.NicIndex;
            }
            Filename = client.filename_getput;
            openFileParse();
            modifychange = false;
        }

        public void UploadFromMenu()
        {
            if (modifychange)
            {
                MessageBox.Show(Resources.FileModifiedNotSaved, Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            // The dialog result is ignored here; only LastResult decides whether the address and
            // NIC index are kept.
            Dialogs.dlgTFTPClient client = new Dialogs.dlgTFTPClient(Dialogs.Direction.UPLOAD, Filename, IpAddress, LaunchedByPCM600, NicIndex);
            client.ShowDialog();
            if (client.LastResult)
            {
                IpAddress = client.remoteAddress.ToString();
                NicIndex = client.NicIndex;
            }
        }

        private void exitFile_ItemClick(object sender, EventArgs e)
        {
            ExitApp?.Invoke(this, e);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExitApp?.Invoke(this, e);
        }

        /// <summary>
        /// Any exception from ResizeForm is swallowed; InitializeComponent attaches
        /// iec61850viewer_Resize_1 to Resize, not this handler.
        /// </summary>
        private void iec61850viewer_Resize(object sender, EventArgs e)
        {
            try
            {
                ResizeForm();
            }
            catch (Exception)
            {
            }
        }

        private void iec61850viewer_Resize_1(object sender, EventArgs e)
        {
            ResizeForm();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Dialogs.dlgAbout about = new Dialogs.dlgAbout();
            about.ShowDialog();
        }

        private void readFromIED_ChangeUICues(object sender, UICuesEventArgs e)
        {
        }

        /// <summary>
        /// Each On method raises its event only when a handler is attached; the StateEventArgs flag
        /// tells the host whether to enable the matching action.
        /// </summary>
        protected virtual void OnOpenState(StateEventArgs e)
        {
            OpenState?.Invoke(this, e);
        }

        protected virtual void OnSaveState(StateEventArgs e)
        {
            SaveState?.Invoke(this, e);
        }

        protected virtual void OnReadState(StateEventArgs e)
        {
            ReadState?.Invoke(this, e);
        }

        protected virtual void OnWriteState(StateEventArgs e)
        {
            WriteState?.Invoke(this, e);
        }

        protected virtual void OnEditState(StateEventArgs e)
        {
            EditState?.Invoke(this, e);
        }

        protected virtual void OnRemoveState(StateEventArgs e)
        {
            RemoveState?.Invoke(this, e);
        }

        private IContainer components = null;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelFileName;
        private TreeView treeView;
        private SplitContainer splitContainerEditFormula;
        private TextBox textEditFormula;
        private TextBox textEditFormulaChiaro;

        /// <summary>
        /// Disposes designer components only during an explicit Dispose, not from the finalizer
        /// path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 30-pixel file-name row above a split container holding the raw box on
        /// the left and the natural box on the right, with the tree view placed outside the table
        /// and hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelFileName = new System.Windows.Forms.Label();
            this.treeView = new System.Windows.Forms.TreeView();
            this.splitContainerEditFormula = new System.Windows.Forms.SplitContainer();
            this.textEditFormula = new System.Windows.Forms.TextBox();
            this.textEditFormulaChiaro = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerEditFormula)).BeginInit();
            this.splitContainerEditFormula.Panel1.SuspendLayout();
            this.splitContainerEditFormula.Panel2.SuspendLayout();
            this.splitContainerEditFormula.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = ".cid files|*.cid|.icd files|*.icd|.iid files|*.iid|All files|*.*";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = ".cid files|*.cid|All files|*.*";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.splitContainerEditFormula, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelFileName, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(666, 461);
            this.tableLayoutPanel1.TabIndex = 12;
            // 
            // labelFileName
            // 
            this.labelFileName.AutoSize = true;
            this.labelFileName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelFileName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFileName.Location = new System.Drawing.Point(3, 0);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(660, 30);
            this.labelFileName.TabIndex = 0;
            this.labelFileName.Text = "File name:";
            this.labelFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // treeView
            // 
            this.treeView.Location = new System.Drawing.Point(42, 15);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(121, 97);
            this.treeView.TabIndex = 13;
            this.treeView.Visible = false;
            // 
            // splitContainerEditFormula
            // 
            this.splitContainerEditFormula.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerEditFormula.Location = new System.Drawing.Point(3, 33);
            this.splitContainerEditFormula.Name = "splitContainerEditFormula";
            // 
            // splitContainerEditFormula.Panel1
            // 
            this.splitContainerEditFormula.Panel1.Controls.Add(this.textEditFormula);
            // 
            // splitContainerEditFormula.Panel2
            // 
            this.splitContainerEditFormula.Panel2.Controls.Add(this.textEditFormulaChiaro);
            this.splitContainerEditFormula.Size = new System.Drawing.Size(660, 425);
            this.splitContainerEditFormula.SplitterDistance = 304;
            this.splitContainerEditFormula.TabIndex = 1;
            // 
            // textEditFormula
            // 
            this.textEditFormula.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textEditFormula.Location = new System.Drawing.Point(0, 0);
            this.textEditFormula.Multiline = true;
            this.textEditFormula.Name = "textEditFormula";
            this.textEditFormula.ReadOnly = true;
            this.textEditFormula.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textEditFormula.Size = new System.Drawing.Size(304, 425);
            this.textEditFormula.TabIndex = 7;
            this.textEditFormula.Visible = false;
            this.textEditFormula.WordWrap = false;
            // 
            // textEditFormulaChiaro
            // 
            this.textEditFormulaChiaro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textEditFormulaChiaro.Location = new System.Drawing.Point(0, 0);
            this.textEditFormulaChiaro.Multiline = true;
            this.textEditFormulaChiaro.Name = "textEditFormulaChiaro";
            this.textEditFormulaChiaro.ReadOnly = true;
            this.textEditFormulaChiaro.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textEditFormulaChiaro.Size = new System.Drawing.Size(352, 425);
            this.textEditFormulaChiaro.TabIndex = 8;
            this.textEditFormulaChiaro.WordWrap = false;
            // 
            // iec61850viewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.treeView);
            this.Name = "iec61850viewer";
            this.Size = new System.Drawing.Size(666, 461);
            this.Resize += new System.EventHandler(this.iec61850viewer_Resize_1);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.splitContainerEditFormula.Panel1.ResumeLayout(false);
            this.splitContainerEditFormula.Panel1.PerformLayout();
            this.splitContainerEditFormula.Panel2.ResumeLayout(false);
            this.splitContainerEditFormula.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerEditFormula)).EndInit();
            this.splitContainerEditFormula.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Carries one flag that tells event handlers whether a menu action should be enabled.
    /// </summary>
    public class StateEventArgs : EventArgs
    {
        public bool State { get; set; }

        public StateEventArgs(bool state)
        {
            State = state;
        }
    }
}
