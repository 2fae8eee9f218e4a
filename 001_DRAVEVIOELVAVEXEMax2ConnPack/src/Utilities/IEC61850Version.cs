/*
 * Names IEC 61850 editions, with Unknown as zero and the default.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    public enum IEC61850Version
    {
        Unknown,
        Edition1,
        Edition2
    }
}
