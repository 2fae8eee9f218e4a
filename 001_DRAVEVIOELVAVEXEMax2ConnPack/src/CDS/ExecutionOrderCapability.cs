/*
 * Holds one integer capability constant, Automatic, whose value is 4.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS
{
    public static class ExecutionOrderCapability
    {
        public const int Automatic = 4;
    }
}
