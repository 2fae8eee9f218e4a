/*
 * Maps an XML product file through XmlSerializer. Configuration and Function elements repeat
 * directly under their parent, with no wrapping list element. Names, descriptions and instance
 * counts are read as attributes. The constructors create the lists, so an element with no children
 * deserializes to an empty list rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard
{
    [XmlRoot]
    public class Product
    {
        public Product()
        {
            this.Configurations = new List<Configuration>();
        }

        [XmlElement("Configuration")]
        public List<Configuration> Configurations { get; set; }
    }

    [XmlRoot]
    public class Configuration
    {
        public Configuration()
        {
            this.Functions = new List<FunctionBlock>();
        }

        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Description { get; set; }

        [XmlElement("Function")]
        public List<FunctionBlock> Functions { get; set; }
    }

    [XmlRoot]
    public class FunctionBlock
    {
        public FunctionBlock()
        {
        }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public int Instances { get; set; }
    }

}
