/*
 * Extends the cancellable base with the IED navigator object, an optional progress sink and a
 * lazily resolved IEC 61850 version.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;
using System;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData
{
    internal abstract class CancellableTypeDataWithIEDNso : CancellableTypeData
    {
        readonly IProgress<int> _progress;
        readonly Lazy<IEC61850Version> _version;

        protected CancellableTypeDataWithIEDNso(IPCMNavigatorStructureObject iedNso, IProgress<int> progress = null)
			: base()
        {
	        Utils.ThrowIfNull(iedNso, nameof(iedNso));
			IEDNso = iedNso;
            _progress = progress;
            // Resolved on first access and then cached. The version read from the IED object is
            // used first; only when it is Unknown is the wizard state stored in the PDS consulted,
            // and that may itself yield Unknown.
            _version = new Lazy<IEC61850Version>(() =>
            {
                IEC61850Version version = PCMUtils.GetIEC61850Version(IEDNso);
                return version != IEC61850Version.Unknown ? version : _getWizardIEC61850Version();
            });
        }

        IEC61850Version _getWizardIEC61850Version()
        {
            WizardState state = WizardUtils.GetWizardStateFromPDS(IEDNso);
            // A missing wizard state counts as Unknown.
            return state == null ? IEC61850Version.Unknown : state.IEC61850Version;
        }

        protected IPCMNavigatorStructureObject IEDNso { get; private set; }

        protected IEC61850Version IEC61850Version { get { return _version.Value; } }

        protected void ReportProgress(int progress)
        {
            // Reporting does nothing when no reporter was given.
            if (_progress != null)
                _progress.Report(progress);
        }

        public void ThrowIfUnknownIEC61850Version()
        {
            // Reading the property forces the lazy lookup, so callers can fail before doing work
            // that depends on the version.
            if (IEC61850Version == IEC61850Version.Unknown)
                throw new Exception("Unknown IEC 61850 version.");
        }

        public override string ToString()
        {
            // Falls back to the default type name when the caption is null.
            return IEDNso.Caption ?? base.ToString();
        }
    }
}
