/*
 * Holds tool identifier strings; most values differ from the constant names, for example SCL holds
 * "CMTFor61850".
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    internal static class PCMTool
    {
        public const string PST = "PST";
        public const string ACT = "ACTMain";
        public const string SCL = "CMTFor61850";
        public const string DHT = "DRHToolPCM600";
        public const string IEDUM = "IedUmConfigurationTool";
    }
}
