/*
 * Copies ParameterAccess and ListElement into new instances built from their fields. A
 * ParameterAccess counts as valid only when it is present and its access is not NoAccess.
 */
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.PST
{
    internal static class PSTExtensions
    {
        public static ParameterAccess Clone(this ParameterAccess obj)
        {
            return new ParameterAccess(obj.Category, obj.Access, obj.Visible);
        }

        public static bool IsValid(this ParameterAccess obj)
        {
            // Null is treated as invalid instead of throwing.
            if (obj == null) { return false; }
            return obj.Access != IEDAccess.NoAccess;
        }

        public static ListElement Clone(this ListElement obj)
        {
            return new ListElement(obj.Name, obj.Value);
        }
    }
}
