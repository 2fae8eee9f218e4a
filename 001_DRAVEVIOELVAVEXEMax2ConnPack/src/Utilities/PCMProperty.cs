/*
 * Holds property key strings; several values differ from their constant names, such as
 * TechnicalKey holding "SCLTechnicalKey", so match on the values.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    internal static class PCMProperty
    {
        public const string IP = "IP";
        public const string GATEWAY = "IP-GATEWAY";
        public const string SCLVersion = "SclVersion";
        public const string TechnicalKey = "SCLTechnicalKey";
        public const string FunctionId = "FunctionID";
        public const string Manufacturer = "SCLManufacturer";
    }
}
