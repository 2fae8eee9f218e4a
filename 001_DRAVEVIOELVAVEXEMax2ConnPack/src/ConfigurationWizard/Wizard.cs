/*
 * Hosts a configuration wizard inside a PCM wizard dialog. The caller sets the target object and
 * the host control, then calls GetWizardPages. That call builds the page sequence: intro page, the
 * pages of a CommunicationConfigWizard, an IEC 61850 version page and a finish page. It also
 * creates the presenter. Page Enter/Leave handlers switch the host's buttons and raise events
 * carrying the chosen mode, communication data and version. The presenter answers through the
 * IWizardView update methods. On Finish, offline mode imports an ICD file picked by edition, then
 * the version is stored on the target object and Exiting is raised. Static members expose the most
 * recently constructed instance's context, token, status sink and progress reporters to other
 * code.
 */
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using CwF = Crownwood.DotNetMagic.Forms;
using SCLHandlerCommon = DRAVEVIO.PCM.SCLHandlerCommon;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Forms;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    /// <summary>
    /// Acts both as the page provider the PCM host asks for pages and as the view driven by
    /// WizardPresenter; the host dialog, not this form, is what the user sees.
    /// </summary>
    public sealed class Wizard : CwF.WizardDialog, IPCMConfigurationWizard, IWizardView
    {
        #region constants

        /// <summary>
        /// Applied to the host dialog in SetWizardControl, not to this form.
        /// </summary>
        private readonly System.Drawing.Size DIALOG_SIZE = new System.Drawing.Size(450, 385);

        #endregion

        #region private data members

        private WizardPresenter<Wizard>                 _presenter;         // wizard presenter
        private IPCMConfigurationWizardControl          _pcmWizardControl;  // internal PCM wizard control
        private WizardDialog                            _pcmWizardDialog;   // internal PCM wizard dialog
        /// <summary>
        /// Supplies the communication pages inserted between the intro and version pages; disposed
        /// together with this wizard.
        /// </summary>
        private readonly CommunicationConfigWizard      _communicationWizard;
        /// <summary>
        /// Cancelled by Cancel, by Dispose and by the progress dialog it is handed to; its token is
        /// published through the static Token property.
        /// </summary>
        private readonly CancellationTokenSource        _cancellationSource;
        /// <summary>
        /// Static multicast sink behind UpdateStatus; ShowProgressDialog subscribes this instance
        /// and Dispose unsubscribes it, so status text reaches whichever dialog is subscribed.
        /// </summary>
        private static StatusUpdateDelegate             _updateStatus;
        /// <summary>
        /// Static so Progress&lt;T&gt; can reach the live instance; the constructor points it at
        /// the newest instance, and Dispose clears it.
        /// </summary>
        private static Func<Type, IProgress<int>>       _getProgress;
        private bool                                    _disposed = false;  // has instance been disposed?
        /// <summary>
        /// Set from the progress dialog's result and turned into the host dialog's DialogResult
        /// when the host closes; stays false if no progress dialog ran.
        /// </summary>
        private bool                                    _wizardResult;      // wizard result
        private IProgressDialog                         _dialog;

        #endregion

        #region designer fields

        private System.ComponentModel.IContainer components = null;
        private WizardPage _introPage;
        private System.Windows.Forms.Label _introLabel;
        private WizardPage _iec61850SelectionPage;
        private System.Windows.Forms.ComboBox _iec61850VersionSelectionComboBox;
        private System.Windows.Forms.Label _iec61850VersionSelectionLabel;
        private WizardPage _finishPage;
        private System.Windows.Forms.Label _iec61850VersionInfoField;
        private System.Windows.Forms.Label _iec61850VersionInfoLabel;
        private System.Windows.Forms.Label _ipAddressField;
        private System.Windows.Forms.Label _ipAddressLabel;
        private System.Windows.Forms.Label _technicalKeyField;
        private System.Windows.Forms.Label _technicalKeyLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton _modeOldConfig;
        private System.Windows.Forms.RadioButton _modeOffline;

        #endregion

        #region events

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event EventHandler Loading = delegate { };
        public event EventHandler Loaded = delegate { };
        public event EventHandler<WizardExitingEventArgs> Exiting = delegate { };
        public event EventHandler Exited = delegate { };
        public event EventHandler<IEC61850VersionConfiguredEventArgs> IEC61850VersionConfigured = delegate { };
        public event EventHandler<CommunicationConfiguredEventArgs> CommunicationConfigured = delegate { };
        public event EventHandler<ModeConfiguredEventArgs> ModeConfigured = delegate { };

        #endregion

        #region constructor(s)

        /// <summary>
        /// Reached only through Create. It overwrites the static UIContext, Token and progress
        /// accessor, so a second instance takes them over from the first.
        /// </summary>
        private Wizard()
        {
            InitializeComponent();
            _communicationWizard = new CommunicationConfigWizard();
            _cancellationSource = new CancellationTokenSource();
            UIContext = new PCMSynchronizationContext();
            Token = _cancellationSource.Token;
            _getProgress = _getProgressInstance;
        }

        #endregion

        #region overrides

        /// <summary>
        /// The _disposed guard makes repeated calls harmless; this matters because the host's
        /// Disposed event also routes here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Cancelled before anything is released so work observing Token stops first; the
                // source itself is disposed only at the end of this block.
                _cancellationSource.Cancel();

                if (components != null)
                {
                    components.Dispose();
                }

                // Detaches the page handlers added in GetWizardPages before the communication
                // wizard is disposed.
                _disposeCommunicationPages();

                _disposePCMControls();

                if (_dialog != null)
                {
                    // Removes this instance from the static status sink; otherwise the static
                    // delegate would keep calling into a disposed wizard.
                    _updateStatus -= _updateDialogStatus;
                    _dialog = null;
                }

                if (_iec61850SelectionPage != null)
                {
                    _iec61850SelectionPage.Enter -= _iec61850SelectionPageEntered;
                    _iec61850SelectionPage.Leave -= _iec61850SelectionPageLeft;
                }

                if (_presenter != null)
                {
                    _presenter.Dispose();
                    _presenter = null;
                }

                // Static accessors are reset so code calling Progress<T> or Token after disposal
                // gets null rather than dead objects.
                _cancellationSource.Dispose();
                Token = null;
                UIContext = null;
                IEDNso = null;
                _getProgress = null;
            }

            // set flag to disposed
            _disposed = true;

            // call base class implementation
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only unhooks and drops references; the host control and dialog belong to the PCM host
        /// and are not disposed here.
        /// </summary>
        private void _disposePCMControls()
        {
            if (_pcmWizardControl != null)
            {
                _pcmWizardControl.FinishClick -= _finishButtonClick;
                _pcmWizardControl.CancelClick -= _cancelButtonClick;
                _pcmWizardControl = null;
            }

            if (_pcmWizardDialog != null)
            {
                _pcmWizardDialog.FormClosed -= _pcmWizardDialog_FormClosed;
                _pcmWizardDialog.Disposed -= _pcmWizardDialog_Disposed;
                _pcmWizardDialog = null;
            }
        }

        /// <summary>
        /// Skipped when the communication wizard was already disposed, so its pages are not queried
        /// after disposal.
        /// </summary>
        private void _disposeCommunicationPages()
        {
            if (!_communicationWizard.IsDisposed)
            {
                foreach (var comcfgPage in _communicationWizard.GetWizardPages())
                {
                    var page = comcfgPage as Control;
                    page.Enter -= communicationPageEntered;
                    page.Leave -= communicationPageLeft;
                }

                _communicationWizard.Dispose();
            }
        }

        #endregion

        #region exceptions

        private void _throwIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Wizard");
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Replaces the designer's three pages with the full sequence. Example: two communication
        /// pages give intro, c0, c1, version page, finish = 5 pages. The presenter is created here,
        /// so Loaded fires only after all handlers are attached.
        /// </summary>
        public WizardPage[] GetWizardPages()
        {
            _throwIfDisposed();
            var pages = new List<WizardPage>();
            pages.Add(_introPage);
            var communicationPages = _communicationWizard.GetWizardPages();

            for (int i = 0; i < communicationPages.Length; ++i)
            {
                var page = communicationPages[i];
                pages.Add(page);
                page.Enter += communicationPageEntered;
                // Every communication page reports the mode on Enter, but only the last one gets
                // Leave, so CommunicationConfigured is raised once after the final communication
                // page.
                if (i == communicationPages.Length - 1)
                {
                    page.Leave += communicationPageLeft;
                }
            }

            pages.Add(_iec61850SelectionPage);
            _iec61850SelectionPage.Enter += _iec61850SelectionPageEntered;
            _iec61850SelectionPage.Leave += _iec61850SelectionPageLeft;

            pages.Add(_finishPage);
            // Cleared first so the designer-added pages are not duplicated.
            wizardControl.WizardPages.Clear();
            wizardControl.WizardPages.AddRange(pages.ToArray());
            wizardControl.SelectedIndex = 0;

            _presenter = new WizardPresenter<Wizard>(this);
            Loaded(this, EventArgs.Empty);

            return pages.ToArray();
        }

        /// <summary>
        /// Must run before any page is entered: the page handlers and _finalize read and write
        /// properties on IEDNso.
        /// </summary>
        public void SetTargetObject(IPCMNavigatorStructureObject iedNso)
        {
            _throwIfDisposed();

            IEDNso = iedNso;
            _communicationWizard.SetTargetObject(iedNso);
        }

        /// <summary>
        /// Raises Loading before wiring anything. The control passed in must also be a
        /// WizardDialog, or the cast below throws InvalidCastException.
        /// </summary>
        public void SetWizardControl(IPCMConfigurationWizardControl pcmWizardControl)
        {
            _throwIfDisposed();

            Loading(this, EventArgs.Empty);
            _pcmWizardControl = pcmWizardControl;
            _communicationWizard.SetWizardControl(pcmWizardControl);
            _pcmWizardDialog = (WizardDialog)pcmWizardControl;

            // Back and Finish stay hidden until a page handler enables them.
            _pcmWizardControl.AssignDefaultButton = false;
            _pcmWizardControl.ShowFinishButton = Status.No;
            _pcmWizardControl.ShowBackButton = Status.No;

            // The icon file is loaded from disk each time; a missing file makes the Bitmap
            // constructor throw.
            var iconLocation = PCMUtils.GetFileLocation("emax2.ico");
            _pcmWizardControl.Picture = new Bitmap(iconLocation);
            _pcmWizardControl.Title = Resources.WizardTitle;

            _pcmWizardDialog.Size = DIALOG_SIZE;
            _pcmWizardControl.FinishClick += _finishButtonClick;
            _pcmWizardControl.CancelClick += _cancelButtonClick;
            _introPage.Enter += _introPageEntered;
            _pcmWizardDialog.FormClosed += _pcmWizardDialog_FormClosed;
            _pcmWizardDialog.Disposed += _pcmWizardDialog_Disposed;

            WizardUtils.SetActiveButton(_pcmWizardDialog, PCMWizardButton.Next);
        }

        /// <summary>
        /// Back is hidden because the intro is the first page.
        /// </summary>
        private void _introPageEntered(object sender, EventArgs e)
        {
            _pcmWizardControl.ShowBackButton = Status.No;
            _pcmWizardControl.ShowFinishButton = Status.No;
            _pcmWizardControl.ShowCancelButton = Status.Yes;
            _pcmWizardControl.ShowNextButton = Status.Yes;
            WizardUtils.SetActiveButton(_pcmWizardDialog, PCMWizardButton.Next);
        }

        /// <summary>
        /// Recomputed on every entry, so returning to the intro and switching the radio button
        /// updates the mode.
        /// </summary>
        private void communicationPageEntered(object sender, EventArgs e)
        {
            var mode = _modeOffline.Checked ? ModeConfig.Offline : ModeConfig.OldConfig;
            ModeConfigured(this, new ModeConfiguredEventArgs(mode));

            _pcmWizardControl.ShowFinishButton = Status.No;
            _pcmWizardControl.ShowBackButton = Status.Yes;
            _pcmWizardControl.ShowNextButton = Status.Yes;
            _pcmWizardControl.ShowCancelButton = Status.Yes;

            // Writes the configured default gateway and manufacturer to the target object on each
            // entry, overwriting whatever values it held.
            PCMUtils.SetDSOProperty<string>(IEDNso, PCMProperty.GATEWAY, AppSettings.Instance.GetAppSettings.Settings["DefaultGateway"].Value);
            PCMUtils.SetDSOProperty<string>(IEDNso, PCMProperty.Manufacturer, AppSettings.Instance.GetAppSettings.Settings["Manufacturer"].Value);
        }

        /// <summary>
        /// Reads what the communication pages stored on the target object and hands it on, letting
        /// the presenter fill the finish page's IP and name fields.
        /// </summary>
        private void communicationPageLeft(object sender, EventArgs e)
        {
            string ipAddress = PCMUtils.GetDSOProperty<string>(IEDNso, PCMProperty.IP);
            string technicalKey = PCMUtils.GetDSOProperty<string>(IEDNso, PCMProperty.TechnicalKey);
            CommunicationConfigured(this, new CommunicationConfiguredEventArgs(technicalKey, ipAddress));
        }

        private void _iec61850SelectionPageEntered(object sender, EventArgs e)
        {
            _pcmWizardControl.ShowBackButton = Status.Yes;
            _pcmWizardControl.ShowFinishButton = Status.No;
            _pcmWizardControl.ShowCancelButton = Status.Yes;
            _pcmWizardControl.ShowNextButton = Status.Yes;
        }

        /// <summary>
        /// Relies on the combo box having a selection; InitializeIEC61850Versions selects index 0
        /// whenever it loads a non-empty list.
        /// </summary>
        private void _iec61850SelectionPageLeft(object sender, EventArgs e)
        {
            var version = _iec61850VersionSelectionComboBox.SelectedItem.ToString();
            IEC61850VersionConfigured(this, new IEC61850VersionConfiguredEventArgs(version));
        }

        /// <summary>
        /// Wired in InitializeComponent rather than in GetWizardPages. It swaps Next for Finish and
        /// makes Finish the active button.
        /// </summary>
        private void _finishPageEntered(object sender, EventArgs e)
        {
            _pcmWizardControl.ShowNextButton = Status.No;
            _pcmWizardControl.ShowFinishButton = Status.Yes;
            _pcmWizardControl.ShowBackButton = Status.Yes;
            _pcmWizardControl.ShowCancelButton = Status.Yes;

            WizardUtils.SetActiveButton(_pcmWizardDialog, PCMWizardButton.Finish);
        }

        /// <summary>
        /// Cancels the shared token before raising Exiting(true), so cancellation is visible to
        /// listeners when they handle the event.
        /// </summary>
        private void _cancelButtonClick(object sender, EventArgs e)
        {
            _cancellationSource.Cancel();
            Exiting(this, new WizardExitingEventArgs(true));
        }

        /// <summary>
        /// Any failure in _finalize disposes the wizard and rethrows with the original stack, so
        /// the host still sees the exception.
        /// </summary>
        private void _finishButtonClick(object sender, EventArgs e)
        {
            try
            {
                _finalize();
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Translates the stored progress result into the host's DialogResult just before Exited is
        /// raised.
        /// </summary>
        private void _pcmWizardDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            _pcmWizardDialog.DialogResult = _wizardResult ? DialogResult.OK : DialogResult.Cancel;
            Exited(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ties this wizard's lifetime to the host dialog's.
        /// </summary>
        private void _pcmWizardDialog_Disposed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Drops a trailing "bin" of any letter case. Example: "C:\Pack\bin" gives "C:\Pack\",
        /// while "C:\Pack\bin\" is returned unchanged. Paths shorter than three characters make
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private string _cutBinPath(string path)
        {
            var testPath = path.Substring(path.Length - 3).ToUpper();
            if (testPath == "BIN")
            {
                return path.Substring(0, path.Length - 3);
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// The IP is read before the import and written back after it, so the address entered on
        /// the communication pages is what remains on the target object.
        /// </summary>
        private void _finalize()
        {
            string ipAddress = PCMUtils.GetDSOProperty<string>(IEDNso, PCMProperty.IP);

            var iec61850Version = WizardUtils.ConvertToIEC61850Version(_iec61850VersionSelectionComboBox.SelectedItem.ToString());
            // If the kernel or the SCL handler service is unavailable, the import is silently
            // skipped, but the version is still stored and Exiting(false) still raised.
            if (_modeOffline.Checked)
            {
                SCLHandlerCommon.IPCMSCLHandler_v11 handler = null;
                var kernel = IEDNso.Kernel;
                if (kernel != null)
                {
                    handler = PCMUtils.GetServiceTool<SCLHandlerCommon.IPCMSCLHandler_v11>(kernel, PCMUtils.SCLHandlerID);
                }
                if (handler != null)
                {
                    // get ICDs path
                    var icdFolderName = AppSettings.Instance.GetAppSettings.Settings["ICDsFolder"].Value;
                    var connPackPath = PCMUtils.ConnPackPath;
                    var fullConnPackPath = _cutBinPath(connPackPath);
                    // Builds the folder from the trimmed package path. Example: "D:\CP\bin" with
                    // ICDsFolder "ICD" gives "D:\CP\ICD\", later extended with the edition
                    // subfolder and file name.
                    var fullIcdFolder = fullConnPackPath + icdFolderName + "\\";

                    var icdFileName = "";
                    var icdSubFolder = "";
                    // Any version other than Edition1 uses the Edition2 folder and file settings.
                    if (iec61850Version == IEC61850Version.Edition1)
                    {
                        icdSubFolder = AppSettings.Instance.GetAppSettings.Settings["ICDEdition1Folder"].Value;
                        icdFileName = AppSettings.Instance.GetAppSettings.Settings["ICDEdition1Filename"].Value;
                    }
                    else
                    {
                        icdSubFolder = AppSettings.Instance.GetAppSettings.Settings["ICDEdition2Folder"].Value;
                        icdFileName = AppSettings.Instance.GetAppSettings.Settings["ICDEdition2Filename"].Value;
                    }

                    handler.ImportSCL(IEDNso, fullIcdFolder + icdSubFolder + "\\" + icdFileName, new SCLHandlerCommon.SCLImportOptions(SCLHandlerCommon.enumImportType.New,
                        SCLHandlerCommon.enumTechKeyDesignation.UseLNodeName, SCLHandlerCommon.enumObjectTypeHandling.FixedObjectType, String.Empty, true, false, SCLHandlerCommon.enumPCMVersion.v1_0, false));

                    PCMUtils.SetDSOProperty<string>(IEDNso, PCMProperty.IP, ipAddress);
                }
            }

            PCMUtils.SetIEC61850Version(IEDNso, iec61850Version);
            Exiting(this, new WizardExitingEventArgs(false));
        }

        /// <summary>
        /// Formats with String.Format and writes to the dialog only when a dialog exists and the
        /// text is non-empty.
        /// </summary>
        private void _updateDialogStatus(string format, params object[] args)
        {
            var status = String.Format(format, args);
            if (_dialog != null 
                && !String.IsNullOrEmpty(status))
            {
                _dialog.Status = status;
            }
        }

        private delegate void StatusUpdateDelegate(string format, params object[] args);

        #endregion

        #region interface implementation

        #region properties

        public IPCMNavigatorStructureObject IEDNso { get; private set; }

        #endregion

        /// <summary>
        /// An unknown version is logged and ignored, leaving the current selection. A known one is
        /// selected and mirrored into the finish page's version field.
        /// </summary>
        public void UpdateIEC61850VersionSelected(string version)
        {
            version.ThrowIfNull("version");
            if (!_iec61850VersionSelectionComboBox.Items.Contains(version))
            {
                PCMUtils.LogError("Updating IEC 61850 version failed. Undefined version '{0}'.", version);
                return;
            }

            var index = _iec61850VersionSelectionComboBox.Items.IndexOf(version);
            _iec61850VersionSelectionComboBox.SelectedIndex = index;
            _iec61850VersionInfoField.Text = version;
        }

        /// <summary>
        /// Shown on the finish page; null throws.
        /// </summary>
        public void UpdateIPAddressInfo(string ipAddr)
        {
            ipAddr.ThrowIfNull("ipAddr");
            _ipAddressField.Text = ipAddr;
        }

        /// <summary>
        /// The IED name is displayed in the technical-key field of the finish page.
        /// </summary>
        public void UpdateIEDNameInfo(string iedName)
        {
            iedName.ThrowIfNull("iedName");
            _technicalKeyField.Text = iedName;
        }

        /// <summary>
        /// Null entries are dropped. If nothing remains, the error is logged and the combo box
        /// keeps its previous items. With exactly one version the box is disabled and its value
        /// goes straight to the finish page.
        /// </summary>
        public void InitializeIEC61850Versions(IEnumerable<string> iec61850versions)
        {
            iec61850versions.ThrowIfNull("iec61850versions");

            var versions = iec61850versions.WhereNotNull().ToList();
            if (versions.IsEmpty())
            {
                PCMUtils.LogError(IEDNso, "No IEC 61850 versions defined.");
                return;
            }

            _iec61850VersionSelectionComboBox.Items.Clear();
            var items = versions.Cast<object>().ToArray();
            _iec61850VersionSelectionComboBox.Items.AddRange(items);
            _iec61850VersionSelectionComboBox.SelectedIndex = 0;
            _iec61850VersionSelectionComboBox.Enabled = items.Length > 1;

            if (!_iec61850VersionSelectionComboBox.Enabled)
            {
                _iec61850VersionInfoField.Text = _iec61850VersionSelectionComboBox.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Blocks until the modal dialog closes. The action runs under the shared cancellation
        /// source, and UpdateStatus calls made meanwhile reach this dialog through the static sink.
        /// </summary>
        public void ShowProgressDialog(string initialMessage, Action action)
        {
            initialMessage.ThrowIfNull("initialMessage");
            action.ThrowIfNull("action");
            _dialog = ProgressDialogFactory.Create(IEDNso, _cancellationSource, action);
            _dialog.ParentForm = (Form)_pcmWizardControl;
            _dialog.Title = "Caption";
            _dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _updateStatus += _updateDialogStatus;
            UpdateStatus(initialMessage);
            // The converted result decides the host's DialogResult later; a false result with an
            // exception is logged.
            _wizardResult = _dialog.ShowDialog().ConvertTo<bool>();
            if (!_wizardResult
                && _dialog.Exception != null)
            {
                PCMUtils.LogError(IEDNso, _dialog.Exception, "Failed to finalize configuration wizard.");
            }
        }

        #endregion

        #region factory

        /// <summary>
        /// The only way to construct a Wizard.
        /// </summary>
        public static Wizard Create()
        {
            return new Wizard();
        }

        #endregion

        #region static accessors

        /// <summary>
        /// Set by the newest constructor and nulled on Dispose.
        /// </summary>
        public static PCMSynchronizationContext UIContext { get; private set; }

        /// <summary>
        /// Nullable so it can be cleared on Dispose; callers get null once the wizard is disposed.
        /// </summary>
        public static CancellationToken? Token { get; private set; }

        /// <summary>
        /// Does nothing until ShowProgressDialog has subscribed a dialog.
        /// </summary>
        public static void UpdateStatus(string format, params object[] args)
        {
            if (_updateStatus != null)
            {
                _updateStatus(format, args);
            }
        }

        /// <summary>
        /// Only CDS.CDSTypeData and Wizard map to progress reporters; any other type, or no open
        /// dialog, yields null.
        /// </summary>
        private IProgress<int> _getProgressInstance(Type dispatcher)
        {
            if (_dialog == null)
            {
                return null;
            }

            if (dispatcher == typeof(CDS.CDSTypeData))
            {
                return _dialog.GetProgress<CDS.CDSTypeData>();
            }
            else if (dispatcher == typeof(Wizard))
            {
                return _dialog.GetProgress<Wizard>();
            }
            return null;
        }

        /// <summary>
        /// Returns null when no wizard is alive or no progress dialog has been shown.
        /// </summary>
        public static IProgress<int> Progress<TDispatcher>()
        {
            if (_getProgress == null)
            {
                return null;
            }
            return _getProgress(typeof(TDispatcher));
        }

        #endregion

        #region designer

        /// <summary>
        /// Designer-generated layout; the offline radio button starts checked, so the mode defaults
        /// to Offline until the user changes it.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Wizard));
            _introPage = new WizardPage();
            groupBox1 = new System.Windows.Forms.GroupBox();
            _modeOldConfig = new System.Windows.Forms.RadioButton();
            _modeOffline = new System.Windows.Forms.RadioButton();
            _introLabel = new System.Windows.Forms.Label();
            _finishPage = new WizardPage();
            _technicalKeyField = new System.Windows.Forms.Label();
            _technicalKeyLabel = new System.Windows.Forms.Label();
            _iec61850VersionInfoField = new System.Windows.Forms.Label();
            _iec61850VersionInfoLabel = new System.Windows.Forms.Label();
            _ipAddressField = new System.Windows.Forms.Label();
            _ipAddressLabel = new System.Windows.Forms.Label();
            _iec61850SelectionPage = new WizardPage();
            _iec61850VersionSelectionComboBox = new System.Windows.Forms.ComboBox();
            _iec61850VersionSelectionLabel = new System.Windows.Forms.Label();
            _introPage.SuspendLayout();
            groupBox1.SuspendLayout();
            _finishPage.SuspendLayout();
            _iec61850SelectionPage.SuspendLayout();
            SuspendLayout();
            // 
            // wizardControl
            // 
            wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            wizardControl.HeaderPanel.Dock = (DockStyle)resources.GetObject("wizardControl.HeaderPanel.Dock");
            wizardControl.HeaderPanel.Location = (System.Drawing.Point)resources.GetObject("wizardControl.HeaderPanel.Location");
            wizardControl.HeaderPanel.Margin = (Padding)resources.GetObject("wizardControl.HeaderPanel.Margin");
            wizardControl.HeaderPanel.Name = "_panelTop";
            wizardControl.HeaderPanel.Size = (System.Drawing.Size)resources.GetObject("wizardControl.HeaderPanel.Size");
            wizardControl.HeaderPanel.TabIndex = (int)resources.GetObject("wizardControl.HeaderPanel.TabIndex");
            resources.ApplyResources(wizardControl, "wizardControl");
            wizardControl.Picture = (Image)resources.GetObject("wizardControl.Picture");
            wizardControl.SelectedIndex = 0;
            wizardControl.TrailerPanel.Dock = (DockStyle)resources.GetObject("wizardControl.TrailerPanel.Dock");
            wizardControl.TrailerPanel.Location = (System.Drawing.Point)resources.GetObject("wizardControl.TrailerPanel.Location");
            wizardControl.TrailerPanel.Margin = (Padding)resources.GetObject("wizardControl.TrailerPanel.Margin");
            wizardControl.TrailerPanel.Name = "_panelBottom";
            wizardControl.TrailerPanel.Size = (System.Drawing.Size)resources.GetObject("wizardControl.TrailerPanel.Size");
            wizardControl.TrailerPanel.TabIndex = (int)resources.GetObject("wizardControl.TrailerPanel.TabIndex");
            wizardControl.WizardPages.AddRange(new WizardPage[] { _introPage, _iec61850SelectionPage, _finishPage });
            // 
            // _introPage
            // 
            resources.ApplyResources(_introPage, "_introPage");
            _introPage.Controls.Add(groupBox1);
            _introPage.Controls.Add(_introLabel);
            _introPage.FullPage = false;
            _introPage.InactiveBackColor = Color.Empty;
            _introPage.InactiveTextBackColor = Color.Empty;
            _introPage.InactiveTextColor = Color.Empty;
            _introPage.Name = "_introPage";
            _introPage.SelectBackColor = Color.Empty;
            _introPage.SelectTextBackColor = Color.Empty;
            _introPage.SelectTextColor = Color.Empty;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(_modeOldConfig);
            groupBox1.Controls.Add(_modeOffline);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // _modeOldConfig
            // 
            resources.ApplyResources(_modeOldConfig, "_modeOldConfig");
            _modeOldConfig.Name = "_modeOldConfig";
            _modeOldConfig.UseVisualStyleBackColor = true;
            // 
            // _modeOffline
            // 
            resources.ApplyResources(_modeOffline, "_modeOffline");
            _modeOffline.Checked = true;
            _modeOffline.Name = "_modeOffline";
            _modeOffline.TabStop = true;
            _modeOffline.UseVisualStyleBackColor = true;
            // 
            // _introLabel
            // 
            resources.ApplyResources(_introLabel, "_introLabel");
            _introLabel.Name = "_introLabel";
            // 
            // _finishPage
            // 
            resources.ApplyResources(_finishPage, "_finishPage");
            _finishPage.Controls.Add(_technicalKeyField);
            _finishPage.Controls.Add(_technicalKeyLabel);
            _finishPage.Controls.Add(_iec61850VersionInfoField);
            _finishPage.Controls.Add(_iec61850VersionInfoLabel);
            _finishPage.Controls.Add(_ipAddressField);
            _finishPage.Controls.Add(_ipAddressLabel);
            _finishPage.FullPage = false;
            _finishPage.InactiveBackColor = Color.Empty;
            _finishPage.InactiveTextBackColor = Color.Empty;
            _finishPage.InactiveTextColor = Color.Empty;
            _finishPage.Name = "_finishPage";
            _finishPage.SelectBackColor = Color.Empty;
            _finishPage.Selected = false;
            _finishPage.SelectTextBackColor = Color.Empty;
            _finishPage.SelectTextColor = Color.Empty;
            _finishPage.Enter += _finishPageEntered;
            // 
            // _technicalKeyField
            // 
            resources.ApplyResources(_technicalKeyField, "_technicalKeyField");
            _technicalKeyField.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _technicalKeyField.Name = "_technicalKeyField";
            // 
            // _technicalKeyLabel
            // 
            resources.ApplyResources(_technicalKeyLabel, "_technicalKeyLabel");
            _technicalKeyLabel.Name = "_technicalKeyLabel";
            // 
            // _iec61850VersionInfoField
            // 
            resources.ApplyResources(_iec61850VersionInfoField, "_iec61850VersionInfoField");
            _iec61850VersionInfoField.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _iec61850VersionInfoField.Name = "_iec61850VersionInfoField";
            // 
            // _iec61850VersionInfoLabel
            // 
            resources.ApplyResources(_iec61850VersionInfoLabel, "_iec61850VersionInfoLabel");
            _iec61850VersionInfoLabel.Name = "_iec61850VersionInfoLabel";
            // 
            // _ipAddressField
            // 
            resources.ApplyResources(_ipAddressField, "_ipAddressField");
            _ipAddressField.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _ipAddressField.Name = "_ipAddressField";
            // 
            // _ipAddressLabel
            // 
            resources.ApplyResources(_ipAddressLabel, "_ipAddressLabel");
            _ipAddressLabel.Name = "_ipAddressLabel";
            // 
            // _iec61850SelectionPage
            // 
            resources.ApplyResources(_iec61850SelectionPage, "_iec61850SelectionPage");
            _iec61850SelectionPage.Controls.Add(_iec61850VersionSelectionComboBox);
            _iec61850SelectionPage.Controls.Add(_iec61850VersionSelectionLabel);
            _iec61850SelectionPage.FullPage = false;
            _iec61850SelectionPage.InactiveBackColor = Color.Empty;
            _iec61850SelectionPage.InactiveTextBackColor = Color.Empty;
            _iec61850SelectionPage.InactiveTextColor = Color.Empty;
            _iec61850SelectionPage.Name = "_iec61850SelectionPage";
            _iec61850SelectionPage.SelectBackColor = Color.Empty;
            _iec61850SelectionPage.Selected = false;
            _iec61850SelectionPage.SelectTextBackColor = Color.Empty;
            _iec61850SelectionPage.SelectTextColor = Color.Empty;
            // 
            // _iec61850VersionSelectionComboBox
            // 
            _iec61850VersionSelectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _iec61850VersionSelectionComboBox.FormattingEnabled = true;
            resources.ApplyResources(_iec61850VersionSelectionComboBox, "_iec61850VersionSelectionComboBox");
            _iec61850VersionSelectionComboBox.Name = "_iec61850VersionSelectionComboBox";
            // 
            // _iec61850VersionSelectionLabel
            // 
            resources.ApplyResources(_iec61850VersionSelectionLabel, "_iec61850VersionSelectionLabel");
            _iec61850VersionSelectionLabel.Name = "_iec61850VersionSelectionLabel";
            // 
            // Wizard
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "Wizard";
            ShowIcon = false;
            _introPage.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            _finishPage.ResumeLayout(false);
            _finishPage.PerformLayout();
            _iec61850SelectionPage.ResumeLayout(false);
            _iec61850SelectionPage.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
