using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using DRAVEVIO.PCM.WinFormsUI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.SCLHandlerCommon;
using DRAVEVIO.PCM.Data.EnumTypes;

using IEC61850;
using IEC61850_CustomLogic.Properties;

namespace IEC61850_Standalone
{
    //
    // NOTE:  If you change the class name "iec61850" here, you must also update the reference to "iec61850" in External Tool.cs, in
    //        the InitializeTool() method.
    //
    public class iec61850 : Content, IPCMTool_v4
    {
        #region attributes
        // arguments, used for standalone version
        private string[] _args;

        private MainMenu m_tool_menu;
        private MenuItem m_tool_menu_iec61850;
        private MenuItem m_tool_menu_item_open_file;
        private MenuItem m_tool_menu_item_save_file;
        private MenuItem m_tool_menu_item_write_to_ied;
        private MenuItem m_tool_menu_item_read_from_ied;

        private MenuItem m_tool_menu_item_edit;
        private MenuItem m_tool_menu_item_remove;
        private MenuItem m_tool_menu_item_advanced_view;

        private ToolStrip m_tool_strip;
        private ToolStripItem m_tool_strip_item_separator1;
        private ToolStripItem m_tool_strip_item_remove;
        private ToolStripItem m_tool_strip_item_separator2;
        private ToolStripItem m_tool_strip_item_write_to_ied;
        private ToolStripItem m_tool_strip_item_read_from_ied;
        private ToolStripItem m_tool_strip_item_separator3;

        private IPCMKernel _kernel;
        private IPCMNavigatorStructureObject _nso;

        private IContainer components;
        private iec61850viewer iec61850viewer1;
        #endregion

        #region IPCMTool_v2 members

        private const string ToolName = "IEC61850 Custom Logic";
        /// <summary>
        /// IPCMTool_v2 implemented property used to assign the group in witch the
        /// "Tool" will appear.
        /// </summary>
        public string Group
        {
            // don't change this (until the toolname is changed in
            // the external_tool.cs class)
            get { return ToolName; }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to assign the name of the tool to
        /// an structure object
        /// In this example we assign the name of the tool to our singleTool
        /// </summary>
        public string Name2
        {
            // don't change this! (until the toolname is changed in
            // the external_tool.cs class)
            get { return ToolName; }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to define if the
        /// tool should show up when the Navigator is in simple mode
        /// In this example we want our tool to show up only in
        /// professional mode
        /// </summary>
        public bool SupportsSimpleMode
        {
            // don't change this
            get { return false; }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to assign the text to be
        /// displayed in NAT's Menu Bar if the "Documents" option is selected
        /// in the "Group" branch of the "Customize" tree in the
        /// Options to the "Tool"
        /// </summary>
        public string Caption
        {
            // this shows when choose from menu bar in one document mode only
            // don't change this
            get { return ToolName; }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to define if the
        /// tool should be a singleTool or multiTool
        /// In this example we want the tool to be a singleTool
        /// </summary>
        public PCMToolType Type
        {
            // don't change this
            get { return PCMToolType.SingleTool; }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to define where in
        /// "Projects" or "Tools" in NAI the tool should be shown
        /// In this example we want the tool to show in "Project" when the session is online,
        /// in "Tool" otherwise
        /// </summary>
        public PCMToolView View
        {
            // don't change this
            get { return PCMToolView.Both; }
        }

        /// <summary>
        /// Gets wheter to open the tool in an exclusive document, or in a pooled. If a new structure object is chosen
        /// while a tool with IsExclusive = true is active, the document is closed and opened again.
        /// Objects already open are activated.
        /// </summary>
        public bool IsExclusive
        {
            // Returning true makes the host close and reopen this document when another structure
            // object is chosen, so Initialize runs again per object rather than reusing the
            // previous one's state.
            get { return true; }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to assign the
        /// structureObjectTypes that the tool supports
        /// </summary>
        public DataStructureObjectType[] ObjectTypeTypes
        {
            get
            {
                // Only these two object types are offered to the host; a new array is built on
                // every read, so callers may modify it without affecting later reads.
                return new DataStructureObjectType[]
                {
                    DataStructureObjectType.IED,
                    DataStructureObjectType.ModuleResourceIED
                };
            }
        }

        /// <summary>
        /// IPCMTool_v2 implemented property used to assign the
        /// structureObjectClasses that the tool supports
        /// </summary>
        public DataStructureType[] ObjectToolStructures
        {
            get
            {
                // IEDECS data structure
                return new DataStructureType[]
                {
                    DataStructureType.IEDECS,
                };
            }
        }

        /// <summary>
        /// IPCMTool_v2 implemented method used when the tool is closed
        /// </summary>
        public void Exit()
        {
            _kernel = null;
            _nso = null;
        }

        /// <summary>
        /// IPCMTool_v2 implemented method used to return all possible verbs supported
        /// by tool defined in this class (Although it has no impementation in this
        /// example - you must still implement the method!)
        /// </summary>
        /// <returns><c>NULL</c>.</returns>
        public List<PCMVerb_v2> GetAllVerbs()
        {
            // Returning null rather than an empty list; callers of GetAllVerbs must tolerate null.
            return null;
        }

        /// <summary>
        /// IPCMTool_v2 implemented method used to determine if the actual tool should
        /// be launched when a structure object is double clicked or a verb is
        /// chosen from a context menu.
        /// In this example a check is if the object is of certain type - if not the
        /// return value will be false and the tool will only be launched when double
        /// clicked explicitly!
        /// </summary>
        /// <param name="selectedObject">NavigatorStructureObject object representing the selected structure object </param>
        /// <returns>Bool that tells the nai if the tool should
        /// be launched when a structure object is double clicked </returns>
        public bool GetLaunchPermission(IPCMNavigatorStructureObject selectedObject)
        {
            // Launch is permitted only when the selected object's type name matches the resource
            // string exactly, with an ordinal, case-sensitive comparison.
            return selectedObject.PCMObjectType.Name.Equals(Resources.Emax2ObjectType);
        }

        /// <summary>
        /// IPCMTool_v4 implemented method
        /// </summary>
        /// <param name="selectedObject"></param>
        /// <returns></returns>
        public object GetToolProperties(IPCMNavigatorStructureObject selectedObject)
        {
            // not implemented, return null
            return null;
        }

        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            // An empty collection, so no context-menu verbs are added for any object.
            PCMVerbCollection pvc = new PCMVerbCollection();
            return pvc;
        }

        /// <summary>
        /// Returns false instead of throwing on any failure, so Initialize can fall back to the
        /// temp folder.
        /// </summary>
        private bool CreatePath(string pathToBeCreated)
        {
            bool result = false;

            try
            {
                // CreateDirectory succeeds silently when the directory already exists, so calling
                // this on an existing path still returns true.
                System.IO.Directory.CreateDirectory(pathToBeCreated);
                result = true;
            }
            catch (Exception)
            {
                // Do nothing
            }
            return result;
        }

        /// <summary>
        /// Standard PCMTool initialize method (IPCMTool)
        /// In here you can initialize the any necessary data in your tool
        /// </summary>
        public void Initialize(IPCMNavigatorStructureObject selectedObject)
        {
            _kernel = selectedObject.Kernel;
            _nso = selectedObject;

            // The property value is cast directly; a non-string value throws InvalidCastException
            // before anything is exported.
            string ipAddress = (string)_nso.Dso.GetPropertyValue("IP");
            iec61850viewer1.IpAddress = ipAddress;

            string folder = "";
            string SCLTechnicalKey = (string)_nso.Dso.GetPropertyValue("SCLTechnicalKey");
            string fileName = "";
            bool createPathSuccedded = true;
            // Plain concatenation, so PCMDataLocation is expected to end with a path separator;
            // without one the folder name is glued onto its last segment.
            string PCMDataPath = _kernel.PCMDataLocation + "EMax2" + "\\";
            // The parent is created first only when missing; if that fails the EMax2 subfolder is
            // not attempted and the temp folder is used.
            if (!System.IO.Directory.Exists(_kernel.PCMDataLocation))
            {
                createPathSuccedded = CreatePath(_kernel.PCMDataLocation);
            }
            if (createPathSuccedded)
            {
                createPathSuccedded = CreatePath(PCMDataPath);
            }

            if (createPathSuccedded)
            {
                folder = PCMDataPath;
            }
            else
            {
                folder = System.IO.Path.GetTempPath();
            }
            // The technical key becomes the file name, e.g. key "AB1" in folder "C:\Data\EMax2\"
            // gives "C:\Data\EMax2\AB1.cid".
            fileName = folder + SCLTechnicalKey + ".cid";

            // The as-cast yields null when the service does not implement this interface version,
            // and the next line then throws NullReferenceException.
            IPCMSCLHandler_v11 sclhandler = _kernel.GetServiceTool("SCLHandler") as IPCMSCLHandler_v11;
            // The export must finish before the viewer is pointed at the file, because
            // openFileParse reads the file just written.
            sclhandler.ExportSCL(_nso,fileName, new SCLExportOptions(SCLObjectNaming.ElementName, false, false));

            iec61850viewer1.PCM600EMax2DataFolder = folder;
            iec61850viewer1.Filename = fileName;
            // Parse comes before save, so what is written back to disk is the viewer's parsed form
            // of the exported file.
            iec61850viewer1.openFileParse();
            iec61850viewer1.saveFileOnDisk();
        }

        private void menuOpen_Click(object sender, EventArgs e)
        {
            iec61850viewer1.OpenFileFromMenu();
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            iec61850viewer1.SaveFileFromMenu();
        }

        private void menuEdit_Click(object sender, EventArgs e)
        {
            iec61850viewer1.EditFromMenu();
        }

        private void menuRemove_Click(object sender, EventArgs e)
        {
            iec61850viewer1.RemoveFromMenu();
        }

        private void menuWriteToIED_Click(object sender, EventArgs e)
        {
            iec61850viewer1.UploadFromMenu();
        }

        private void menuReadFromIED_Click(object sender, EventArgs e)
        {
            iec61850viewer1.DownloadFromMenu();
        }

        private void menuAdvancedView_Click(object sender, EventArgs e)
        {
            // The check mark is toggled first and its new value passed on, so the menu state and
            // the viewer's view mode stay in step.
            m_tool_menu_item_advanced_view.Checked = !m_tool_menu_item_advanced_view.Checked;
            iec61850viewer1.AdvancedViewFromMenu(m_tool_menu_item_advanced_view.Checked);
        }

        private void InitMenuAndToolStrip()
        {
            m_tool_menu = new MainMenu();
            m_tool_menu_iec61850 = new MenuItem(Resources.ToolName);
            m_tool_menu_iec61850.MergeType = MenuMerge.Add;

            m_tool_menu_item_edit = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuEdit, menuEdit_Click);
            m_tool_menu_item_remove = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuRemove, menuRemove_Click);

            // A "-" caption makes MenuItem draw a separator line.
            m_tool_menu_iec61850.MenuItems.Add("-");

            m_tool_menu_item_write_to_ied = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuWrite, menuWriteToIED_Click);
            m_tool_menu_item_read_from_ied = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuRead, menuReadFromIED_Click);

            m_tool_menu_iec61850.MenuItems.Add("-");

            m_tool_menu_item_open_file = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuOpen, new EventHandler(menuOpen_Click));
            m_tool_menu_item_save_file = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuSave, new EventHandler(menuSave_Click));
            
            m_tool_menu_iec61850.MenuItems.Add("-");
            
            m_tool_menu_item_advanced_view = m_tool_menu_iec61850.MenuItems.Add(Resources.MenuAdvancedView, new EventHandler(menuAdvancedView_Click));

            // MergeOrder decides where this menu lands among the host's menus when the tool's menu
            // is merged into the main window.
            m_tool_menu_iec61850.MergeOrder = 3500;
            m_tool_menu.MenuItems.Add(m_tool_menu_iec61850);
            this.Menu = m_tool_menu;

            m_tool_strip = new ToolStrip();
            m_tool_strip_item_separator1 = m_tool_strip.Items.Add("-");
            m_tool_strip_item_remove = m_tool_strip.Items.Add(Resources.IconDelete.ToBitmap());
            m_tool_strip_item_remove.ToolTipText = Resources.ToolStripRemoveTooltip;
            m_tool_strip_item_remove.Click += new EventHandler(menuRemove_Click);
            m_tool_strip_item_separator2 = m_tool_strip.Items.Add("-");
            m_tool_strip_item_write_to_ied = m_tool_strip.Items.Add(Resources.Write_Configuration_to_IED.ToBitmap());
            m_tool_strip_item_write_to_ied.ToolTipText = Resources.ToolStripWriteTooltip;
            m_tool_strip_item_write_to_ied.Click += new EventHandler(menuWriteToIED_Click);
            m_tool_strip_item_read_from_ied = m_tool_strip.Items.Add(Resources.Read_Configuration_from_IED.ToBitmap());
            m_tool_strip_item_read_from_ied.ToolTipText = Resources.ToolStripReadTooltip;
            m_tool_strip_item_read_from_ied.Click += new EventHandler(menuReadFromIED_Click);
            m_tool_strip_item_separator3 = m_tool_strip.Items.Add("-");

            // Consecutive merge indices starting at 1600 keep the six items together and in this
            // order when merged into the host tool strip.
            int toolpanelItemIndex = 1600;
            m_tool_strip_item_separator1.MergeAction = MergeAction.Append;
            m_tool_strip_item_separator1.MergeIndex = toolpanelItemIndex++;

            m_tool_strip_item_remove.MergeAction = MergeAction.Append;
            m_tool_strip_item_remove.MergeIndex = toolpanelItemIndex++;

            m_tool_strip_item_separator2.MergeAction = MergeAction.Append;
            m_tool_strip_item_separator2.MergeIndex = toolpanelItemIndex++;

            m_tool_strip_item_write_to_ied.MergeAction = MergeAction.Append;
            m_tool_strip_item_write_to_ied.MergeIndex = toolpanelItemIndex++;

            m_tool_strip_item_read_from_ied.MergeAction = MergeAction.Append;
            m_tool_strip_item_read_from_ied.MergeIndex = toolpanelItemIndex++;

            m_tool_strip_item_separator3.MergeAction = MergeAction.Append;
            m_tool_strip_item_separator3.MergeIndex = toolpanelItemIndex++;

            // The tool strip is added as a control of this form so it can be merged into the host.
            this.Controls.Add(m_tool_strip);
        }
        #endregion

        /// <summary>
        /// Explicit implementation so IPCMTool.Name returns the form's Name rather than Name2.
        /// </summary>
        string IPCMTool.Name
        {
            get { return base.Name; }
        }

        /// <summary>
        /// Host constructor: menus and tool strip are built here, while the viewer's file and
        /// address come later from Initialize.
        /// </summary>
        public iec61850()
        {
            InitializeComponent();

            InitMenuAndToolStrip();
        }

        /// <summary>
        /// Standalone constructor: no menu or tool strip is built, and the viewer gets its file and
        /// address from the command line instead.
        /// </summary>
        public iec61850(string[] args)
        {
            _args = args;
            InitializeComponent();

            iec61850viewer1.ParentXTraForm = this;
            InitMenuAndToolStrip();
            // First argument is the file, second the device IP; passing an IP marks the run as
            // started by the host suite.
            iec61850viewer1.Filename = (args.Count() > 0 ? args[0] : "");
            iec61850viewer1.LaunchedByPCM600 = (args.Count() > 1);
            if (args.Count() > 1) { iec61850viewer1.IpAddress = args[1]; }
            if (args.Count() > 0)
            {
                FileType fileType = iec61850viewer1.GetFileType(iec61850viewer1.Filename);
                // Automatic mode is turned on only for an IID file, judged by the viewer's
                // GetFileType.
                iec61850viewer1.AutomaticMode = (fileType == FileType.IID);
            }
        }

        private void iec61850viewer1_ExitApp(object sender, EventArgs e)
        {
            Close();
        }

        private void iec61850_Shown(object sender, EventArgs e)
        {
            if (_args != null && _args.Length > 0)
                iec61850viewer1.openFileParse();
        }

        private void ResizeForm()
        {
        }

        private void iec61850_Resize(object sender, EventArgs e)
        {
            ResizeForm();
        }

        // resize via controls' dockstyle
        private void iec61850viewer1_Load(object sender, EventArgs e)
        {
        }

        private void iec61850viewer1_WriteState(object sender, StateEventArgs e)
        {
            // The menu entry and the tool-strip write button both follow WriteState.
            m_tool_menu_item_write_to_ied.Enabled = e.State;
            m_tool_strip_item_write_to_ied.Enabled = e.State;
        }

        private void iec61850viewer1_SaveState(object sender, StateEventArgs e)
        {
            m_tool_menu_item_save_file.Enabled = e.State;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing components here covers only container-held components; child controls such
            // as the viewer are disposed by the base Control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(iec61850));
            this.iec61850viewer1 = new iec61850viewer();
            this.SuspendLayout();
            // 
            // iec61850viewer1
            // 
            this.iec61850viewer1.AutomaticMode = false;
            this.iec61850viewer1.Dock = DockStyle.Fill;
            this.iec61850viewer1.Filename = null;
            this.iec61850viewer1.IpAddress = null;
            this.iec61850viewer1.LaunchedByPCM600 = false;
            this.iec61850viewer1.Location = new Point(0, 0);
            this.iec61850viewer1.Margin = new Padding(4);
            this.iec61850viewer1.Name = "iec61850viewer1";
            this.iec61850viewer1.NicIndex = -1;
            this.iec61850viewer1.ParentXTraForm = null;
            this.iec61850viewer1.Size = new Size(733, 486);
            this.iec61850viewer1.TabIndex = 5;
            this.iec61850viewer1.ExitApp += new EventHandler(this.iec61850viewer1_ExitApp);
            this.iec61850viewer1.SaveState += new EventHandler<StateEventArgs>(this.iec61850viewer1_SaveState);
            this.iec61850viewer1.WriteState += new EventHandler<StateEventArgs>(this.iec61850viewer1_WriteState);
            this.iec61850viewer1.Load += new EventHandler(this.iec61850viewer1_Load);
            // 
            // iec61850
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(733, 486);
            this.Controls.Add(this.iec61850viewer1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(749, 525);
            this.Name = "iec61850";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Tag = "";
            this.Text = "IEC61850";
            this.Shown += new EventHandler(this.iec61850_Shown);
            this.Resize += new EventHandler(this.iec61850_Resize);
            this.ResumeLayout(false);
        }
    }
}
