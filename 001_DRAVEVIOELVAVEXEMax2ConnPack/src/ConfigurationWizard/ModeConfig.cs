/*
 * Lists the two wizard mode choices, Offline and OldConfig.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    public enum ModeConfig
    {
        Offline,
        OldConfig
    }
}
