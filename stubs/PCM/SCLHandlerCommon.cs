// Stand-in for the PCM host SDK (DRAVEVIO.PCM.SCLHandlerCommon): the options of the host's SCL
// export.
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.SCLHandlerCommon
{
    public enum SCLObjectNaming
    {
        ElementName,
        Caption,
        IEC61850,
    }

    public enum enumImportType { New, Update }
    public enum enumTechKeyDesignation { UseLNodeName, UseIEDName }
    public enum enumObjectTypeHandling { FixedObjectType, Automatic }
    public enum enumPCMVersion { v1_0 }

    public class SCLImportOptions
    {
        public enumImportType ImportType { get; private set; }

        public SCLImportOptions(enumImportType importType, enumTechKeyDesignation techKeyDesignation, enumObjectTypeHandling objectTypeHandling,
            string objectType, bool importCommunication, bool importDataFlow, enumPCMVersion pcmVersion, bool silent)
        {
            ImportType = importType;
        }
    }

    /// <summary>The host's SCL import and export of a device object.</summary>
    public interface IPCMSCLHandler_v11
    {
        void ImportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLImportOptions options);
        void ExportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLExportOptions options);
    }

    public class SCLExportOptions
    {
        public SCLObjectNaming Naming { get; private set; }
        public bool ExportPrivateData { get; private set; }
        public bool ExportCommunication { get; private set; }

        public SCLExportOptions(SCLObjectNaming naming, bool exportPrivateData, bool exportCommunication)
        {
            Naming = naming;
            ExportPrivateData = exportPrivateData;
            ExportCommunication = exportCommunication;
        }
    }
}
