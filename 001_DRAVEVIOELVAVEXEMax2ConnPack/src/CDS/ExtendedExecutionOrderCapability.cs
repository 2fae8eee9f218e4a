/*
 * Holds one integer capability constant, None, whose value is zero.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    public static class ExtendedExecutionOrderCapability
    {
        public const int None = 0;
    }
}
