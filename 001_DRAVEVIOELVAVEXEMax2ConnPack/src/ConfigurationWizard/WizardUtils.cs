/*
 * Static helpers for the configuration wizard. Extension methods save and load a WizardState on an
 * IED navigator object, and another moves focus to a named button in a wizard dialog. Two mappings
 * convert between IEC 61850 editions and the strings shown to users. The save and load methods
 * first check that the object is an IED device.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using System;
using Crownwood.DotNetMagic.Forms;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    internal static class WizardUtils
    {
        private const string NEXT_BUTTON_NAME   = "_buttonNext";
        private const string BACK_BUTTON_NAME   = "_buttonBack";
        private const string CANCEL_BUTTON_NAME = "_buttonCancel";
        private const string FINISH_BUTTON_NAME = "_buttonFinish";
        private const string CLOSE_BUTTON_NAME  = "_buttonClose";

        private const string IEC61850_EDITION_1       = "Edition 1";
        private const string IEC61850_EDITION_2       = "Edition 2";
        private const string IEC61850_EDITION_UNKNOWN = "Unknown";

        /// <summary>
        /// Rejects a null object, and any object whose DSO type is not IED_DEVICE_DEF, naming the
        /// object's caption in the ArgumentException.
        /// </summary>
        private static void _checkNsoArg(IPCMNavigatorStructureObject iedNso)
        {
            Utils.ThrowIfNull(iedNso, nameof(iedNso));
            if (iedNso.GetDSOType() != DSOTypes.IED_DEVICE_DEF)
            {
                throw Utils.Make<ArgumentException>("The given NSO '{0}' is not an IED NSO.", iedNso.Caption);
            }
        }

        public static void SetWizardStateToPDS(this IPCMNavigatorStructureObject iedNso, WizardState state)
        {
            Utils.ThrowIfNull(state, nameof(state));
            _checkNsoArg(iedNso);

            // The key must match the one read in GetWizardStateFromPDS.
            iedNso.SetCustomTypeDSOProperty(WizardProperty.State, state);
        }

        public static WizardState GetWizardStateFromPDS(this IPCMNavigatorStructureObject iedNso)
        {
            _checkNsoArg(iedNso);

            // Returns whatever GetCustomTypeDSOProperty yields for the key; no default is built
            // here.
            return iedNso.GetCustomTypeDSOProperty<WizardState>(WizardProperty.State);
        }

        public static void SetActiveButton(this WizardDialog wizard, PCMWizardButton button)
        {
            Utils.ThrowIfNull(wizard, nameof(wizard));
            // Buttons are matched by control name. SingleOrDefault throws if two buttons share the
            // name, and for None the name searched for is null.
            var activeButton = wizard.GetAll<Button>().SingleOrDefault(b => b.Name == _convertToButtonName(button));

            // When no button matches, focus and AcceptButton stay as they were.
            if (activeButton != null)
            {
                wizard.ActiveControl = activeButton;
                // Setting AcceptButton makes the Enter key press this button, as well as giving it
                // focus.
                wizard.AcceptButton  = activeButton;
            }
        }

        private static string _convertToButtonName(PCMWizardButton button)
        {
            switch (button)
            {
            case PCMWizardButton.None:   return null;
            case PCMWizardButton.Next:   return NEXT_BUTTON_NAME;
            case PCMWizardButton.Back:   return BACK_BUTTON_NAME;
            case PCMWizardButton.Cancel: return CANCEL_BUTTON_NAME;
            case PCMWizardButton.Finish: return FINISH_BUTTON_NAME;
            case PCMWizardButton.Close:  return CLOSE_BUTTON_NAME;
            // Values outside the enum's named members throw rather than map to a name.
            default:                     throw new ArgumentOutOfRangeException(nameof(button));
            }
        }

        public static IEC61850Version ConvertToIEC61850Version(string version)
        {
            // The match is exact and case-sensitive, so "edition 1" or null both give Unknown.
            switch (version)
            {
            case IEC61850_EDITION_1: return IEC61850Version.Edition1;
            case IEC61850_EDITION_2: return IEC61850Version.Edition2;
            default: return IEC61850Version.Unknown;
            }
        }

        public static string ConvertToString(IEC61850Version version)
        {
            switch (version)
            {
            case IEC61850Version.Edition1: return IEC61850_EDITION_1;
            case IEC61850Version.Edition2: return IEC61850_EDITION_2;
            default:                       return IEC61850_EDITION_UNKNOWN;
            }
        }
    }
}
