// Stand-in for the PCM host SDK (DRAVEVIO.PCM.Data.EnumTypes): the data structure and object type
// numbers the host gives its navigator objects, as far as the plug-in and the tool name them.
namespace DRAVEVIO.PCM.Data.EnumTypes
{
    public enum DataStructureObjectType
    {
        PCMStructure = 1,
        IED = 100,
        ModuleResourceIED = 101,
        CdsIedObject = 200,
        EMax = CdsIedObject,
    }

    public enum DataStructureType
    {
        PCMStructure = 1,
        PCMStructureCommunication = 2,
        Product = 3,
        IEDECS = 4,
    }
}
