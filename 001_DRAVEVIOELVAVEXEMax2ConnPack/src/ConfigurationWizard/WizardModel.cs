/*
 * Holds the wizard choices for one IED navigator object and raises PropertyChanged on every
 * property set. The IEC 61850 edition and the function list live in a WizardState that is written
 * to the object's PDS each time either one changes. The IP address, IED name and mode are kept
 * only in fields. Supported editions and function block types are read from the object on request,
 * and InitializeIED hands the final work to the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.SCL;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    internal class WizardModel : INotifyPropertyChanged
    {
        private readonly IPCMNavigatorStructureObject _iedNso;
        /// <summary>
        /// Created in the constructor and changed in place; each write to it is followed by
        /// _storeWizardState so the PDS copy keeps up with it.
        /// </summary>
        private readonly WizardState                  _state;
        private          string                       _ipAddr;
        private          string                       _iedName;

        private ModeConfig _mode;

        /// <summary>
        /// Starts with an empty handler so OnPropertyChanged can call Invoke without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, args) => {};

        public WizardModel(IPCMNavigatorStructureObject iedNso)
        {
            Utils.ThrowIfNull(iedNso, nameof(iedNso));

            _iedNso = iedNso;
            // The state is only built here, not stored; nothing reaches the PDS until the edition
            // or the function data is set.
            _state  = new WizardState
            {
                IEDVersion      = VersionInfo.VERSION,
                IEC61850Version = _iedNso.GetIEC61850Version()
            };
        }

        /// <summary>
        /// Gets or sets the IEC 61850 version set for given NSO
        /// </summary>
        public IEC61850Version IEC61850Version
        {
            get => _state.IEC61850Version;
            set
            {
                _state.IEC61850Version = value;
                _storeWizardState();

                OnPropertyChanged(nameof(IEC61850Version));
            }
        }

        public string IPAddress
        {
            get => _ipAddr;
            set
            {
                _ipAddr = value;
                OnPropertyChanged(nameof(IPAddress));
            }
        }

        public string IEDName
        {
            get => _iedName;
            set
            {
                _iedName = value;
                OnPropertyChanged(nameof(IEDName));
            }
        }

        public ModeConfig Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                OnPropertyChanged(nameof(Mode));
            }
        }

        private void OnPropertyChanged(string property)
        {
            Utils.ThrowIfNull(property, nameof(property));
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public IEnumerable<IEC61850Version> GetSupportedIEC61850Versions()
        {
            var version = _iedNso.GetIEC61850Version();
            // An object that already carries a known edition offers only that one edition; when it
            // reports Unknown, the choices come from the capability data for this object.
            return version != IEC61850Version.Unknown ? version.Yield() : SCLCapabilityTypeData.Instance.GetSupportedIEC61850Editions(_iedNso);
        }

        private void _storeWizardState()
        {
            _iedNso.SetWizardStateToPDS(_state);
        }

        public void InitializeIED()
        {
            // The status text and progress are set before InitIED is called, so they are shown for
            // the whole call.
            var progress = Wizard.Progress<Wizard>();

            Wizard.UpdateStatus("Creating configuration");
            progress.Report(100);
            _iedNso.InitIED();
        }

        public IEnumerable<PCM.PCMInterfaces.CDSInterfaces.TypeData.IFunctionBlockType> GetFunctionBlockTypes()
        {
            // Because this is an iterator, the type data is only built when the result is
            // enumerated, and it is built again on each enumeration.
            var cdsTypeData = new CDSTypeData(_iedNso, null);
            cdsTypeData.InitializeTypeData(_iedNso);

            foreach (DictionaryEntry de in cdsTypeData.FunctionBlockTypes)
            {
                // FunctionBlockTypes is a non-generic dictionary and each value is cast, so a
                // value of another type throws InvalidCastException.
                yield return (PCM.PCMInterfaces.CDSInterfaces.TypeData.IFunctionBlockType) de.Value;
            }
        }

        public void StoreFunctionsData(IEnumerable<FunctionInstanceData> functions)
        {
            // ToList enumerates the given sequence here, drops null entries and replaces any
            // earlier list.
            _state.FunctionsData = functions.WhereNotNull().ToList();
            _storeWizardState();
        }
    }
}
