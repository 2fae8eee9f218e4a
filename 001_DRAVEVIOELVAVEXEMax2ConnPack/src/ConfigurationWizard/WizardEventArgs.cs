/*
 * Carries the results of the configuration wizard steps to event handlers: the IEC 61850 version,
 * the mode, whether the wizard was cancelled, and the communication settings. Constructors that
 * take strings reject null values, so handlers can read these properties without null checks.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using System;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    public class IEC61850VersionConfiguredEventArgs : EventArgs
    {
        public IEC61850VersionConfiguredEventArgs(string version)
        {
            Utils.ThrowIfNull(version, "version");
            IEC61850Version = version;
        }

        public string IEC61850Version { get; private set; }
    }

    public class ModeConfiguredEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other event argument types, the mode value is stored without any check.
        /// </summary>
        public ModeConfiguredEventArgs(ModeConfig mode)
        {
            Mode = mode;
        }

        public ModeConfig Mode { get; private set; }
    }

    public class WizardExitingEventArgs : EventArgs
    {
        public WizardExitingEventArgs(bool cancelled)
        {
            IsCancelled = cancelled;
        }

        public bool IsCancelled { get; private set; }
    }

    public class CommunicationConfiguredEventArgs : EventArgs
    {
        /// <summary>
        /// Both strings are checked for null first. The address must also pass
        /// Utils.IsValidIPAddress, otherwise an ArgumentException naming the address is thrown and
        /// no object is created.
        /// </summary>
        public CommunicationConfiguredEventArgs(string iedName, string ipAddr)
        {
            Utils.ThrowIfNull(iedName, "iedName");
            Utils.ThrowIfNull(ipAddr, "ipAddr");

            if (!Utils.IsValidIPAddress(ipAddr))
            {
                throw Utils.Make<ArgumentException>("The given IP address '{0}' is invalid.", ipAddr);
            }

            IEDName = iedName;
            IPAddress = ipAddr;
        }

        public string IEDName { get; private set; }
        public string IPAddress { get; private set; }
    }
}
