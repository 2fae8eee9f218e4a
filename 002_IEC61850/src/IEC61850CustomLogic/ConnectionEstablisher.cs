using DRAVEVIO.PCM.WinFormsUI;
using Globals;
using IdentityManagement;
using IEC61850_CustomLogic.Properties;
using Microsoft.IEC61850.GOOSE;
using Microsoft.IEC61850.MMS;
using Microsoft.IEC61850.Server;

namespace IEC61850CustomLogic
{
    public class ConnectionEstablisher
    {
        /// <summary>
        /// Placeholder text shown where no value is available.
        /// </summary>
        public const string NO_DATA = "N/A";
    }
}
