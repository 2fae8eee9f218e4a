/*
 * Declares what a configuration wizard view must offer. It exposes the IED navigator object and
 * raises lifecycle events from Loading through Exited. It also raises events when the IEC 61850
 * version, the mode and the communication are configured. It accepts a version list and a selected
 * version, shows the IP address and IED name, and runs an action behind a progress dialog.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData;

using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    public interface IWizardView
    {
        IPCMNavigatorStructureObject IEDNso { get; }

        event EventHandler Loading;
        event EventHandler Loaded;
        event EventHandler<WizardExitingEventArgs> Exiting;
        event EventHandler Exited;

        void UpdateIEC61850VersionSelected(string version);
        void InitializeIEC61850Versions(IEnumerable<string> versions);
        event EventHandler<IEC61850VersionConfiguredEventArgs> IEC61850VersionConfigured;
        event EventHandler<ModeConfiguredEventArgs> ModeConfigured;
        event EventHandler<CommunicationConfiguredEventArgs> CommunicationConfigured;

        void UpdateIPAddressInfo(string ipAddr);
        void UpdateIEDNameInfo(string iedName);
        void ShowProgressDialog(string initialMessage, Action action);
    }
}
