/*
 * A modal dialog that moves one file between this PC and a module over TFTP on port 69, in either
 * direction. The caller picks the direction and passes in a file name, a module IP address and the
 * index of a network adapter; the constructor fills and locks controls from these. The
 * read-or-write button checks the adapter, its local IP, the module IP and the file extension, in
 * that order, then runs one TFTPSession transfer while the form is locked and a progress bar
 * shows. The outcome lands in LastResult, filename_getput and, once the form closes, DialogResult.
 */
using Globals;
using IEC61850_CustomLogic.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using TFTPClient;

namespace Dialogs
{
	/// <summary>
	/// DOWNLOAD reads a file from the module and UPLOAD writes one to it; the value picks captions,
	/// file dialogs and the transfer call.
	/// </summary>
	public enum Direction : int {DOWNLOAD, UPLOAD}

    public partial class dlgTFTPClient : Form
    {
        private Direction getput;
        /// <summary>
        /// Set true only after a successful read; the FormClosed handler turns it into DialogResult
        /// OK, otherwise Cancel.
        /// </summary>
        private bool resdownload;
        /// <summary>
        /// Set false in the constructor; when true, a successful write closes the form.
        /// </summary>
        private bool automatic_mode;
        /// <summary>
        /// True while a transfer runs, so Escape cannot close the form mid-transfer.
        /// </summary>
        private bool dialog_disabled;

		public bool LastResult { get; set; }

        /// <summary>
        /// Holds the caller's file name at first; after a successful read it holds the local path
        /// the file was saved to.
        /// </summary>
        public string filename_getput = "";

        /// <summary>
        /// Starting folder of the save dialog for reads.
        /// </summary>
        public string PCM600EMax2DataFolder { get; set; } = "";

        public dlgTFTPClient(Direction direction, string filename, string ipaddress, bool launchedByPCM600, int nicindex)
        {
            getput = direction;
            filename_getput = filename;
            automatic_mode = false;
            InitializeComponent();
            populateControls();
            // Localize sets English caption and button texts, so it must run before the
            // direction-specific resource strings below, or it would overwrite them.
            Localize();
            txtRemoteAddress.Text = ipaddress;
            txtRemoteAddress.ReadOnly = launchedByPCM600;
            if (direction == Direction.UPLOAD)
            {
                txtFilename.ReadOnly = launchedByPCM600;
                btnFilename.Enabled = !launchedByPCM600;
            }
            // nicindex must be a valid index or -1, because setting SelectedIndex out of range
            // throws.
            if (cmbNetworkInterface.Items.Count > 0)
            {
                cmbNetworkInterface.SelectedIndex = nicindex;
            }

            if (getput == Direction.DOWNLOAD)
            {
                Text = Resources.FtpDialogReadCaption;
                btnUpload.Text = Resources.FtpDialogReadButton;
                // For a read, only the extension is kept, e.g. "config.cid" shows as "*.cid". The
                // user must then pick a concrete name, since the button handler rejects names that
                // still contain "*".
                txtFilename.Text = "*" + Path.GetExtension(filename_getput);
            }
            else
            {
                Text = Resources.FtpDialogWriteCaption;
                btnUpload.Text = Resources.FtpDialogWriteButton;
                txtFilename.Text = filename_getput;
            }
        }

        /// <summary>
        /// Adds one wrapped entry per adapter from NetworkUtils.GetAdapterList, so SelectedIndex
        /// lines up with that list's order.
        /// </summary>
        private void populateControls()
        {
            List<NetworkInterface> adapters = NetworkUtils.GetAdapterList();
            cmbNetworkInterface.Items.Clear();
            foreach (NetworkInterface adapter in adapters)
            {
                cmbNetworkInterface.Items.Add(new NetworkInterfaceWrapper(adapter));
            }
        }

        private void btnFilename_ButtonClick(object sender, EventArgs e)
        {
            if (getput == Direction.DOWNLOAD)
            {
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.InitialDirectory = PCM600EMax2DataFolder;
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    txtFilename.Text = saveDialog.FileName;
                }
            }
            else
            {
                OpenFileDialog openDialog = new OpenFileDialog();
                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    txtFilename.Text = openDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Passing false locks every input, hides the window's control box, resets and shows the
        /// progress bar, and blocks Escape; passing true reverses each of these settings.
        /// </summary>
        private void EnableDialog(bool value)
        {
            dialog_disabled = !value;
            btnUpload.Enabled = value;
            cmbNetworkInterface.Enabled = value;
            txtRemoteAddress.ReadOnly = !value;
            txtPort.ReadOnly = !value;
            txtFilename.ReadOnly = !value;
            btnFilename.Enabled = value;
            progressBarControl1.Value = 0;
            progressBarControl1.Visible = !value;
            ControlBox = value;
        }

        private static string AppCaption
        {
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        private static void ShowWarning(string message)
        {
            MessageBox.Show(message, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Returns at the first failed check with a warning, before any transfer or locking
        /// happens.
        /// </summary>
        private async void btnUpload_Click(object sender, EventArgs e)
        {
            if (nic == null)
            {
                ShowWarning(Resources.NetworkInterfaceUndefined);
                return;
            }
            if (localAddress == null)
            {
                ShowWarning(Resources.NetworkInterfaceIpUndefined);
                return;
            }
            if (remoteAddress == null)
            {
                ShowWarning(Resources.InvalidIpAddress);
                return;
            }
            // A name with no extension, e.g. "config", stops both reads and writes here.
            if (Path.GetExtension(filename).Length == 0)
            {
                ShowWarning(Resources.FileExtensionNotDefined);
                return;
            }

            try
            {
                if (getput == Direction.DOWNLOAD)
                {
                    resdownload = false;
                    // Only the file name part is checked, so "*.cid" is refused while a folder
                    // path holding "*" is not.
                    if (Path.GetFileName(filename).Contains("*"))
                    {
                        ShowWarning(Resources.FilenameNotUnique);
                        return;
                    }
                    TFTPSession session = new TFTPSession();
                    session.Timeout = 10;
                    Progress<int> progress = new Progress<int>(reportProgress);
                    EnableDialog(false);
                    // Requests the remote file "*" plus the local extension, e.g. "*.cid" for
                    // "C:\data\x.cid", and stores it under the local name.
                    bool result = await session.GetAsync(filename, "*" + Path.GetExtension(filename), localAddress, remoteAddress, progress);
                    EnableDialog(true);
                    MessageBox.Show(result ? string.Format(Resources.ReadFromIEDCompleted, filename) : Resources.ReadFromIEDFailed,
                        AppCaption, MessageBoxButtons.OK, result ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
                    LastResult = result;
                    if (result)
                    {
                        resdownload = true;
                        // Lets the caller read the chosen save path after the dialog closes.
                        filename_getput = filename;
                    }
                }
                else
                {
                    if (!File.Exists(filename))
                    {
                        ShowWarning(Resources.SelectedFileNotExists);
                        return;
                    }
                    TFTPSession session = new TFTPSession();
                    session.Timeout = 10;
                    Progress<int> progress = new Progress<int>(reportProgress);
                    EnableDialog(false);
                    bool result = await session.PutAsync(filename, localAddress, remoteAddress, progress);
                    EnableDialog(true);
                    LastResult = result;
                    MessageBox.Show(result ? string.Format(Resources.WriteToIedCompleted, filename) : Resources.WriteToIedFailed,
                        AppCaption, MessageBoxButtons.OK, result ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
                    // LastResult is already set here, so the check uses this write's outcome.
                    if (LastResult && automatic_mode)
                    {
                        Close();
                    }
                }
            }
            catch
            {
                // Unlocks the form before rethrowing, so a failed transfer does not leave it stuck
                // disabled.
                EnableDialog(true);
                throw;
            }
        }

        /// <summary>
        /// Values above 100 are clamped to 100, because a ProgressBar set past its Maximum throws.
        /// Values below zero are passed through unchanged.
        /// </summary>
        private void reportProgress(int percent)
        {
            if (percent > 100)
            {
                percent = 100;
            }
            progressBarControl1.Value = percent;
        }

        /// <summary>
        /// Read live from the text box, so each check and transfer uses whatever is typed at that
        /// moment.
        /// </summary>
        private string filename
        {
            get { return txtFilename.Text; }
        }

        private NetworkInterface nic
        {
            get
            {
                if (cmbNetworkInterface.SelectedItem == null)
                {
                    return null;
                }
                return ((NetworkInterfaceWrapper)cmbNetworkInterface.SelectedItem).Adapter;
            }
        }

        /// <summary>
        /// Null when no adapter is selected; otherwise the address NetworkUtils.GetIpAddress
        /// reports for it.
        /// </summary>
        private IPAddress localAddress
        {
            get
            {
                if (nic == null)
                {
                    return null;
                }
                return NetworkUtils.GetIpAddress(nic);
            }
        }

        /// <summary>
        /// Null whenever the text does not parse as an IP address, which the button handler reports
        /// as an invalid address.
        /// </summary>
        public IPAddress remoteAddress
        {
            get
            {
                IPAddress address;
                if (!IPAddress.TryParse(txtRemoteAddress.Text, out address))
                {
                    return null;
                }
                return address;
            }
        }

        /// <summary>
        /// The caller can keep this value and pass it back as nicindex next time to preselect the
        /// same adapter.
        /// </summary>
        public int NicIndex
        {
            get { return cmbNetworkInterface.SelectedIndex; }
        }

        public void Localize()
        {
            Text = "Upload file to module";
            btnUpload.Text = "Upload";
            label1.Text = "Network interface:";
            label2.Text = "Module ip address:";
            label3.Text = "Module port number:";
            label4.Text = "Filename:";
        }

        /// <summary>
        /// A completed write alone leaves DialogResult as Cancel; only a successful read yields OK.
        /// </summary>
        private void dlgTFTPClient_FormClosed(object sender, FormClosedEventArgs e)
        {
            DialogResult = resdownload ? DialogResult.OK : DialogResult.Cancel;
        }

        private void dlgTFTPClient_KeyDown(object sender, KeyEventArgs e)
        {
            if (!dialog_disabled && e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Pairs a NetworkInterface with display text, so the combo box shows each adapter's
        /// Description while the handlers get the adapter back.
        /// </summary>
        private class NetworkInterfaceWrapper
        {
            private NetworkInterface m_adapter;

            public NetworkInterfaceWrapper(NetworkInterface adapter)
            {
                m_adapter = adapter;
            }

            public NetworkInterface Adapter
            {
                get { return m_adapter; }
            }

            public override string ToString()
            {
                return m_adapter.Description;
            }
        }
	}
}
