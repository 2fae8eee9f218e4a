// Stand-in for the PCM host SDK (DRAVEVIO.PCM.SCLHandlerCommon): the options of the host's SCL
// export.
namespace DRAVEVIO.PCM.SCLHandlerCommon
{
    public enum SCLObjectNaming
    {
        ElementName,
        Caption,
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
