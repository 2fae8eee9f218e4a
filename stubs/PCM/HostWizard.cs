// Stand-in for the PCM host's new-device wizard (part of the host program, not rebuilt): the
// wizard dialog that shows a device type's wizard pages with Back, Next, Finish and Cancel, the
// communication pages where the user types the device's IP address and technical key, and the
// progress dialog.
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    public class PCMConfigurationWizard : Crownwood.DotNetMagic.Forms.WizardDialog, IPCMConfigurationWizardControl
    {
        private readonly Button _back = new Button { Name = "_buttonBack", Text = "< Back" };
        private readonly Button _next = new Button { Name = "_buttonNext", Text = "Next >" };
        private readonly Button _finish = new Button { Name = "_buttonFinish", Text = "Finish" };
        private readonly Button _cancel = new Button { Name = "_buttonCancel", Text = "Cancel" };
        private readonly Label _title = new Label { Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold) };
        private readonly PictureBox _picture = new PictureBox { Dock = DockStyle.Right, Width = 60, SizeMode = PictureBoxSizeMode.CenterImage };

        /// <summary>Gets the device type's wizard and shows its pages for the device.</summary>
        public PCMConfigurationWizard(IPCMNavigatorStructureObject iedNso)
        {
            Text = iedNso.Caption;
            wizardControl.HeaderPanel.Controls.Add(_title);
            wizardControl.HeaderPanel.Controls.Add(_picture);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
            buttons.Controls.AddRange(new Control[] { _cancel, _finish, _next, _back });
            wizardControl.TrailerPanel.Controls.Add(buttons);
            _back.Click += (s, e) => wizardControl.SelectedIndex--;
            _next.Click += (s, e) => wizardControl.SelectedIndex++;
            _finish.Click += (s, e) => { FinishClick?.Invoke(this, e); Close(); };
            _cancel.Click += (s, e) => { CancelClick?.Invoke(this, e); Close(); };

            IPCMConfigurationWizard wizard = ((IPCMConfigurationWizardBroker)iedNso.PCMObjectType).GetConfigurationWizard();
            wizard.SetTargetObject(iedNso);
            wizard.SetWizardControl(this);
            WizardPage[] pages = wizard.GetWizardPages();
            wizardControl.WizardPages.Clear();
            wizardControl.WizardPages.AddRange(pages);
            wizardControl.SelectedIndex = 0;
        }

        public WizardControl Control { get { return wizardControl; } }
        public bool AssignDefaultButton { get; set; }
        public Status ShowBackButton { get { return _status(_back); } set { _back.Visible = value != Status.No; } }
        public Status ShowNextButton { get { return _status(_next); } set { _next.Visible = value != Status.No; } }
        public Status ShowFinishButton { get { return _status(_finish); } set { _finish.Visible = value != Status.No; } }
        public Status ShowCancelButton { get { return _status(_cancel); } set { _cancel.Visible = value != Status.No; } }
        public Image Picture { get { return _picture.Image; } set { _picture.Image = value; } }
        public string Title { get { return _title.Text; } set { _title.Text = value; } }

        public event EventHandler FinishClick;
        public event EventHandler CancelClick;

        private static Status _status(Button button)
        {
            return button.Visible ? Status.Yes : Status.No;
        }
    }
}

namespace DRAVEVIO.PCM.Communication
{
    /// <summary>The host's communication page: the device's IP address and technical key, written to the device when the page is left.</summary>
    public class CommunicationConfigWizard : IDisposable
    {
        private IPCMNavigatorStructureObject _iedNso;
        private WizardPage[] _pages;
        private TextBox _ipAddress;
        private TextBox _technicalKey;

        public bool IsDisposed { get; private set; }

        public void SetTargetObject(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        public void SetWizardControl(IPCMConfigurationWizardControl control)
        {
        }

        public WizardPage[] GetWizardPages()
        {
            if (_pages == null)
            {
                WizardPage page = new WizardPage { Name = "_communicationPage", Text = "Communication" };
                _ipAddress = new TextBox { Name = "_ipAddress", Location = new Point(180, 22), Width = 200, Text = _read("IP") ?? _defaultAddress() };
                _technicalKey = new TextBox { Name = "_technicalKey", Location = new Point(180, 52), Width = 200, Text = _read("SCLTechnicalKey") ?? _iedNso.Caption };
                page.Controls.Add(new Label { Text = "IP address:", Location = new Point(20, 24), Width = 150 });
                page.Controls.Add(_ipAddress);
                page.Controls.Add(new Label { Text = "Technical key:", Location = new Point(20, 54), Width = 150 });
                page.Controls.Add(_technicalKey);
                page.Leave += (s, e) => { _write("IP", _ipAddress.Text); _write("SCLTechnicalKey", _technicalKey.Text); };
                _pages = new[] { page };
            }
            return _pages;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        private string _read(string name)
        {
            return _iedNso.Dso.HasProperty(name) ? (string)_iedNso.Dso.GetPropertyValue(name) : null;
        }

        /// <summary>The address the device type's first communication port gives by default.</summary>
        private string _defaultAddress()
        {
            var mode = _iedNso.PCMObjectType as DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2;
            return mode == null ? "" : mode.SupportedProtocols[0].Ports[0].DefaultAddress;
        }

        private void _write(string name, string value)
        {
            if (!_iedNso.Dso.HasProperty(name))
                _iedNso.Dso.CreatePropertySpec(new PropertySpec(name, typeof(string), "Communication", null), "General");
            _iedNso.Dso.SetPropertyValue(name, value);
        }
    }
}

namespace DRAVEVIO.PCM.PCMUILibrary
{
    public enum CommonIconType { Running }
    public delegate void OperationStoppedEventHandler(ProgressDialog senderDialog);

    /// <summary>The host's progress dialog: a description, a value, a title and a Stop button.</summary>
    public class ProgressDialog : Form
    {
        private readonly Label _description = new Label { Location = new Point(12, 12), Size = new Size(360, 20) };
        private readonly ProgressBar _progress = new ProgressBar { Location = new Point(12, 40), Size = new Size(360, 20) };
        private readonly Button _stop = new Button { Name = "_buttonStop", Location = new Point(297, 70), Text = "Stop" };

        public ProgressDialog()
        {
            ClientSize = new Size(384, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.Add(_description);
            Controls.Add(_progress);
            Controls.Add(_stop);
            _stop.Click += (s, e) => OperationStopped?.Invoke(this);
        }

        public string Description { get { return _description.Text; } set { _description.Text = value; } }
        public int CurrentValue { get { return _progress.Value; } set { _progress.Value = Math.Max(0, Math.Min(100, value)); } }
        public string Title { get { return Text; } set { Text = value; } }
        public string StopButtonLabel { get { return _stop.Text; } set { _stop.Text = value; } }
        public CommonIconType Picture { get; set; }
        public bool ProgressInformationVisible { get { return _progress.Visible; } set { _progress.Visible = value; } }
        public event OperationStoppedEventHandler OperationStopped;
    }
}
