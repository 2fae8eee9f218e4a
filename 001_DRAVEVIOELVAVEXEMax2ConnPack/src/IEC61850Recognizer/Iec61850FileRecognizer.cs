/*
 * Classifies an IEC 61850 SCL file as CID, ICD or IID from its IED elements.
 */
using System.Linq;
using System.Xml.Linq;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.IEC61850Recognizer
{
    public class Iec61850FileRecognizer
    {
        public Iec61850FileType RecognizeType(string fileName)
        {
            XElement doc                   = XElement.Load(fileName);
            var      xmlns                 = (string) doc.Attribute("xmlns");
            // Element names are looked up in the root's default namespace, written as
            // "{namespace}IED".
            var      xmlnsString           = "{" + xmlns + "}";
            int      iedElementsCount = doc.Elements(xmlnsString + "IED").Count();

            // Only direct IED children of the root are counted; two or more make the file a CID.
            if (iedElementsCount > 1)
            {
                return Iec61850FileType.CID;
            }

            bool hasSubscriptions = false;
            // An Inputs element anywhere under any IED also means CID; both loops stop at the
            // first one found.
            foreach (var iedElement in doc.Descendants(xmlnsString + "IED"))
            {
                foreach (var inputsElement in iedElement.Descendants(xmlnsString + "Inputs")) 
                { 
                    hasSubscriptions = true; 
                    break; 
                }
                if (hasSubscriptions) { break; }
            }

            if (hasSubscriptions) 
            {
                return Iec61850FileType.CID;
            }

            // A single IED whose name becomes TEMPLATE when upper-cased, such as "Template", makes
            // an ICD. Everything else is an IID, including a file with no IED children.
            if (iedElementsCount == 1 && doc.Elements(xmlnsString + "IED").FirstOrDefault().Attribute("name").Value.ToUpper() == "TEMPLATE")
                return Iec61850FileType.ICD;
            else
                return Iec61850FileType.IID;

        }
    }
}
