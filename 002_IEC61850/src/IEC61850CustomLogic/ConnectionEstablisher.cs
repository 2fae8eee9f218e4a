/*
 * Holds the shared constant NO_DATA, whose value is "N/A".
 */
using DRAVEVIO.PCM.WinFormsUI;
using Globals;
using IEC61850_CustomLogic.Properties;

namespace IEC61850CustomLogic
{
    public class ConnectionEstablisher
    {
        public const string NO_DATA = "N/A";
    }
}
