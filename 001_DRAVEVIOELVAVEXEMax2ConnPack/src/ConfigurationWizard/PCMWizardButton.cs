/*
 * Lists wizard buttons by name, with None first and therefore the default.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    internal enum PCMWizardButton
    {
        None,
        Next,
        Back,
        Cancel,
        Close,
        Finish
    }
}
