/*
 * Connects a wizard view to a WizardModel for the IED object that the view exposes. The
 * constructor subscribes to the view's four events, builds the model and fills the edition list.
 * Each event then copies the user's input into the model and echoes it back to the view. Choosing
 * an edition also rebuilds and stores the per-function instance counts. An exit that is not
 * cancelled runs IED initialization inside a progress dialog, and Dispose removes the same four
 * handlers.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using System;
using System.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    /// <summary>
    /// Presenter for IED configuration Mode
    /// </summary>
    /// <typeparam name="TWizardView">Type of View to interact with</typeparam>
    internal sealed class WizardPresenter<TWizardView> : IDisposable where TWizardView : class, IWizardView
    {
        /// <summary>
        /// Model
        /// </summary>
        private readonly WizardModel _model;

        /// <summary>
        /// Constructor with Dependency injection from PCM.
        /// </summary>
        /// <param name="view">View</param>
        public WizardPresenter(TWizardView view)
        {
            Utils.ThrowIfNull(view);
            WizardView = view;

            WizardView.CommunicationConfigured   += _communicationConfigured;
            WizardView.IEC61850VersionConfigured += _iec61850VersionConfigured;
            WizardView.ModeConfigured            += _modeConfigured;
            WizardView.Exiting                   += _exiting;

            // The model needs IEDNso from the view, so the view must already expose its IED object
            // when it is passed in.
            _model = new WizardModel(WizardView.IEDNso);

            _initializeView();
        }

        private void _initializeView()
        {
            // The strings come from WizardUtils.ConvertToString, so the ones the view sends back
            // map to the same editions in ConvertToIEC61850Version.
            var iec61850VersionStrings = _model.GetSupportedIEC61850Versions().Select(WizardUtils.ConvertToString);
            WizardView.InitializeIEC61850Versions(iec61850VersionStrings);
        }

        /// <summary>
        /// The view being presented
        /// </summary>
        public TWizardView WizardView { get; private set; }

        /// <inheritdoc />
        public void Dispose()
        {
            WizardView.Exiting                   -= _exiting;
            WizardView.IEC61850VersionConfigured -= _iec61850VersionConfigured;
            WizardView.CommunicationConfigured   -= _communicationConfigured;
            WizardView.ModeConfigured            -= _modeConfigured;
        }

        private void _iec61850VersionConfigured(object sender, IEC61850VersionConfiguredEventArgs args)
        {
            var version = args.IEC61850Version;
            // Any string other than "Edition 1" or "Edition 2" becomes Unknown; the setter stores
            // the state immediately.
            _model.IEC61850Version = WizardUtils.ConvertToIEC61850Version(version);

            WizardView.UpdateIEC61850VersionSelected(version);

            // This is lazy: GetFunctionBlockTypes only runs when StoreFunctionsData calls ToList.
            // Each function starts at its type's maximum count, so a type that allows 4 instances
            // gives NumberOfInstances 4.
            var functions = _model.GetFunctionBlockTypes().Select(fb => new FunctionInstanceData
            {
                Name              = fb.Name,
                NumberOfInstances = fb.MaxNumberOfInstances,
                Id                = fb.InternalTypeName
            });
            _model.StoreFunctionsData(functions);
        }

        private void _modeConfigured(object sender, ModeConfiguredEventArgs args)
        {
            _model.Mode = args.Mode;
        }

        private void _communicationConfigured(object sender, CommunicationConfiguredEventArgs args)
        {
            _model.IEDName   = args.IEDName;
            _model.IPAddress = args.IPAddress;

            WizardView.UpdateIEDNameInfo(args.IEDName);
            WizardView.UpdateIPAddressInfo(args.IPAddress);
        }

        private void _exiting(object sender, WizardExitingEventArgs eventArgs)
        {
            if (eventArgs.IsCancelled)
            {
                return;
            }

            // InitializeIED is passed to the dialog as the work to run rather than being called
            // here.
            WizardView.ShowProgressDialog("Initializing IED.", _model.InitializeIED);
        }
    }
}
