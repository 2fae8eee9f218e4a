/*
 * Holds object type name strings from Substation down to IED, plus a subnetwork type whose value
 * contains a space, unlike its constant name.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    internal static class PCMObjectType
    {
        public const string Substation = "Substation";
        public const string VoltageLevel = "VoltageLevel";
        public const string Bay = "Bay";
        public const string IEDGroup = "IEDGroup";
        public const string IED = "IED";
        public const string IEC61850SubNetwork = "IEC61850 Subnetwork";
    }
}
