// Stand-in for the PCM host SDK (DRAVEVIO.PCM.Data.EnumTypes): the data structure and object type
// numbers the host gives its navigator objects, as far as the plug-in and the tool name them.
namespace DRAVEVIO.PCM.Data.EnumTypes
{
    public enum DataStructureObjectType
    {
        PCMStructure = 1,
        PCMStructure_Communication_Protocol_H = 2,
        IED = 100,
        ModuleResourceIED = 101,
        DeviceFunction = 406,
        // The device object: the plug-in's own type, the CDS IED object and the IED device
        // definition are one.
        CdsIedObject = 500,
        EMax2_IED = CdsIedObject,
    }

    public enum DataStructureType
    {
        PCMStructure = 1,
        PCMStructureCommunication = 2,
        Product = 3,
        IEDECS = 4,
    }
}
