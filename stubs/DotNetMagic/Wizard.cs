// Stand-in for Crownwood DotNetMagic (commercial, not served): the wizard dialog, control and
// pages as far as the plug-in's wizard and the host's wizard dialog use them. A page is a panel;
// the control shows its selected page between a header and a trailer panel.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
    public enum Status
    {
        Default,
        Yes,
        No,
    }

    public class WizardPage : Panel
    {
        public bool FullPage { get; set; }
        public bool Selected { get; set; }
        public string Title { get; set; }
        public Color InactiveBackColor { get; set; }
        public Color InactiveTextBackColor { get; set; }
        public Color InactiveTextColor { get; set; }
        public Color SelectBackColor { get; set; }
        public Color SelectTextBackColor { get; set; }
        public Color SelectTextColor { get; set; }

        internal void RaiseEnter() { OnEnter(System.EventArgs.Empty); }

        internal void RaiseLeave() { OnLeave(System.EventArgs.Empty); }
    }

    public class WizardControl : Panel
    {
        private int _selectedIndex = -1;

        public Panel HeaderPanel { get; } = new Panel { Dock = DockStyle.Top, Height = 60 };
        public Panel TrailerPanel { get; } = new Panel { Dock = DockStyle.Bottom, Height = 48 };
        public Image Picture { get; set; }
        public List<WizardPage> WizardPages { get; } = new List<WizardPage>();

        /// <summary>
        /// Shows the page at the index in place of the one shown: the page left raises Leave, the
        /// page shown raises Enter.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                WizardPage left = _selectedIndex >= 0 && _selectedIndex < WizardPages.Count ? WizardPages[_selectedIndex] : null;
                if (left != null)
                    left.RaiseLeave();
                _selectedIndex = value;
                Controls.Clear();
                Controls.Add(HeaderPanel);
                Controls.Add(TrailerPanel);
                if (value >= 0 && value < WizardPages.Count)
                {
                    WizardPages[value].Dock = DockStyle.Fill;
                    Controls.Add(WizardPages[value]);
                    WizardPages[value].BringToFront();
                    WizardPages[value].RaiseEnter();
                }
            }
        }
    }
}

namespace Crownwood.DotNetMagic.Forms
{
    public class WizardDialog : Form
    {
        protected WizardControl wizardControl;

        public WizardDialog()
        {
            wizardControl = new WizardControl { Dock = DockStyle.Fill };
            Controls.Add(wizardControl);
        }
    }
}
