/*
 * Holds one string constant, State, whose value is "WizardState".
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    internal static class WizardProperty
    {
        public const string State = "WizardState";
    }
}
