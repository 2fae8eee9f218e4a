// Stand-in for IPAddressControlLib.IPAddressControl (not served): an IP address entry box, here a
// plain text box with the members the dialog's designer sets.
using System.Windows.Forms;

namespace IPAddressControlLib
{
    public class IPAddressControl : TextBox
    {
        public bool AllowInternalTab { get; set; }
        public bool AutoHeight { get; set; } = true;
    }
}
