// Stand-in for the PCM host SDK (DRAVEVIO.PCM.WinFormsUI): the host's document form, the base of
// every tool window the host docks. Here it is a plain Windows Forms form.
using System.Windows.Forms;

namespace DRAVEVIO.PCM.WinFormsUI
{
    public class Content : Form
    {
    }
}
