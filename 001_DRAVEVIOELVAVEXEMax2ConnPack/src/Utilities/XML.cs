/*
 * Holds the SCL namespace and two other XML namespaces as shared XNamespace values for LINQ-to-XML
 * element names.
 */
using System.Xml.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    internal static class XML
    {
        public static readonly XNamespace SCL_NS = "http://www.iec.ch/61850/2003/SCL";
        public static readonly XNamespace TACT_NS = "tACT.dravevio.com";
        public static readonly XNamespace COMMONSA_NS = "commonSA.dravevio.com";
    }
}
