/*
 * Registers an IED object type with the PCM host. It describes the object (caption, icon, accepted
 * parents, tools) and hands out per-object brokers for CDS, parameter, transaction and SCL data.
 * It also declares one IEC61850 protocol with an Ethernet port. Initialize supplies the kernel,
 * which the write verbs later need: they export SCL to a temp file and pass that file and the IP
 * address to an external tool whose path comes from the registry. Creating an object in the After
 * hook phase opens a configuration wizard, and a cancel or failure deletes the new object. After
 * Dispose, many members throw ObjectDisposedException.
 */
using DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.PST;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.SCL;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData.CRW;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData.SCL;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.Communication.ICommunicationManager;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.SCLHandlerCommon;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack
{
    public class EMax2ConnPack :
    IPCMObjectType_v3,
    IPCMDocumentViewer,
    IPCMStructureHooks,
    IPCMCommunicationMode_v2,
    IPCMTransactionDispatcherBroker,
    IPCMParameterTypeDataBroker_v2,
    IPCMParameterDispatcherBrokerWithIedNso,
    IPCMCDSTypeDataBroker_v2,
    IPCMConfigurationWizardBroker,
    ISCLDispatcherBrokerWithIEDNso,
    ISCLCapabilityTypeDataBroker
    {
        internal const string NAME = "EMax2_IED";
        private const int ICON_DIMENSION = 16;
        /// <summary>
        /// Returned both by the ObjectTools property and by GetObjectTools for every node.
        /// </summary>
        private static readonly string[] OBJECT_TOOLS = new string[] { PCMTool.SCL, PCMTool.IEDUM };
        /// <summary>
        /// Accepted parent when the object is placed in the communication structure.
        /// GetAcceptedParentsByType selects this array or the next one by structure type.
        /// </summary>
        private static readonly DataStructureObjectType[] COMMUNICATION_PARENTS_BY_TYPE = new DataStructureObjectType[]
        {
       DataStructureObjectType.PCMStructure_Communication_Protocol_H
        };

        private static readonly DataStructureObjectType[] PCMSTRUCTURE_PARENTS_BY_TYPE = new DataStructureObjectType[]
        {
            DataStructureObjectType.PCMStructure
        };
        /// <summary>
        /// Returned for any structure type. ParentControlByNameEnabled reports false, while
        /// type-based control is reported as enabled.
        /// </summary>
        private static readonly string[] PARENTS_BY_NAME = new string[]
        {
            PCMObjectType.IEC61850SubNetwork,
            PCMObjectType.Bay,
            PCMObjectType.IEDGroup
        };


        /// <summary>
        /// Set only by Initialize. WriteToIedCustomLogic uses it to look up the SCL handler, so the
        /// verbs depend on Initialize having run first.
        /// </summary>
        private IPCMKernel _kernel;
        private bool _disposed;

        /// <summary>
        /// Filled once by the constructor and returned as the same instance by GetVerbs for every
        /// node.
        /// </summary>
        private PCMVerbCollection _verbs = new PCMVerbCollection();


        /// <summary>
        /// The icon file is read on first access only. ToBitmap makes a copy, so the Icon can be
        /// disposed at once. If loading fails, the error is logged and a blank 16x16 bitmap is
        /// returned, so Icon never yields null.
        /// </summary>
        private readonly Lazy<Image> _icon = new Lazy<Image>(() =>
        {
            try
            {
                using (var icon = new Icon(
                    PCMUtils.GetFileLocation("emax2.ico"),
                    ICON_DIMENSION,
                    ICON_DIMENSION
                ))
                    return icon.ToBitmap();
            }
            catch (Exception ex)
            {
                PCMUtils.LogError(ex, Resources.ErrorFailToCreateObjectType);

                return new Bitmap(ICON_DIMENSION, ICON_DIMENSION);
            }
        });



        #region IPCMObjectType_v3 Members

        /// <summary>
        /// Both verbs lead to WriteToIedCustomLogic and differ only in the flag, which selects a
        /// .cid or an .iid export.
        /// </summary>
        public EMax2ConnPack()
        {
            _verbs.Add(new PCMVerb_v2(Resources.WriteWithCustomLogic, WriteWithCustomLogic_Click));
            _verbs.Add(new PCMVerb_v2(Resources.WriteWithoutCustomLogic, WriteWithoutCustomLogic_Click));
        }

        ~EMax2ConnPack()
        {
        }

        public string Caption
        {
            get { return "Ekip Com IEC61850"; }
        }

        public string[] DataServers
        {
            get { return Enumerable.Empty<string>().ToArray(); }
        }

        public string Description
        {
            get { return Resources.ObjectTypeDescription; }
        }

        public string Group
        {
            get { return Resources.ObjectTypeGroup; }
        }

        public Image Icon
        {
            get { return _icon.Value; }
        }

        public string Name
        {
            get { return NAME; }
        }

        public string[] ObjectTools
        {
            get { return OBJECT_TOOLS; }
        }

        public DataStructureObjectType Type
        {
            get { return DataStructureObjectType.EMax2_IED; }
        }

        public bool Visible
        {
            get { return true; }
        }

        public bool ParentControlByNameEnabled
        {
            get { return false; }
        }

        public string[] GetAcceptedParentsByName(DataStructureType dst)
        {
            ThrowIfDisposed();
            return PARENTS_BY_NAME;
        }

        public bool ParentControlByTypeEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Any structure type other than the two handled here gets an empty array, not null.
        /// </summary>
        public DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst)
        {
            ThrowIfDisposed();
            if (dst == DataStructureType.PCMStructureCommunication)
            {
                return COMMUNICATION_PARENTS_BY_TYPE;
            }
            if (dst == DataStructureType.PCMStructure)
            {
                return PCMSTRUCTURE_PARENTS_BY_TYPE;
            }
            return Enumerable.Empty<DataStructureObjectType>().ToArray();
        }

        public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
        {
            return PCMObjectType.IED;
        }

        public string[] GetObjectTools(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            return ObjectTools;
        }

        public object GetProperties(IPCMNavigatorStructureObject nso)
        {
            ThrowIfDisposed();
            // This public overload returns a fresh empty object. The explicit
            // IPCMObjectType.GetProperties below returns this instance's property descriptors
            // instead, so the result depends on which interface the caller uses.
            return new object();
        }

        /// <summary>
        /// This method does not check for disposal and keeps handing out the shared verb
        /// collection.
        /// </summary>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            return _verbs;
        }

        public void Initialize(IPCMKernel kernel)
        {
            // A null kernel is rejected before the disposal check, and _kernel is left unchanged.
            Utils.ThrowIfNull(kernel);
            ThrowIfDisposed("Tried to initialize ExampleObjectType after disposal.");
            _kernel = kernel;
        }

        PropertyDescriptorCollection IPCMObjectType.GetProperties(IPCMNavigatorStructureObject iedNso)
        {
            ThrowIfDisposed();
            // Passing true skips any custom type descriptor and reflects this class's public
            // properties directly.
            return TypeDescriptor.GetProperties(this, true);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The flag makes repeated calls do nothing. Checking IsValueCreated avoids loading the
        /// icon file just to dispose it.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;


            if (_icon.IsValueCreated)
            {
                _icon.Value.Dispose();
            }
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("ExampleObjectType");
            }
        }

        private void ThrowIfDisposed(string format, params object[] args)
        {
            Utils.ThrowIfNull(format);
            // Every format argument must be non-null, even when the object is not disposed.
            Utils.ThrowIfAnyNull(args);
            if (_disposed)
            {
                throw new ObjectDisposedException("ExampleObjectType", Utils.SafeFormat(format, args));
            }
        }

        #endregion

        #region IPCMStructureHooks Members

        public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
        {
            ThrowIfDisposed();
        }

        public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            ThrowIfDisposed();

        }

        public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            ThrowIfDisposed();
            // The wizard opens only once the object has been created (After phase) and only when
            // the user settings enable wizards. The other hook phases do nothing.
            if (phase == HookPhase.After && PCMUtils.GetUMS(newNso.Kernel).ShowWizards)
            {
                _createConfigurationWizard(newNso);
            }

        }

        public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            ThrowIfDisposed();
        }

        public void ObjectInsert(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject targetParentNso, IPCMNavigatorStructureObject insertNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            ThrowIfDisposed();
        }

        public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            ThrowIfDisposed();
        }

        public void PropertyChange(string propertyTableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {
            ThrowIfDisposed();
        }

        #endregion

        #region Overriding Methods

        public override string ToString()
        {
            if (_disposed)
            {
                return NAME + " (disposed)";
            }
            return NAME;
        }

        #endregion

        #region IPCMConfigurationWizardBroker Members

        public IPCMConfigurationWizard GetConfigurationWizard()
        {
            return Wizard.Create();
        }

        /// <summary>
        /// The new object's survival depends on the wizard: only a DialogResult.OK keeps it.
        /// </summary>
        private static void _createConfigurationWizard(IPCMNavigatorStructureObject iedNso)
        {
            PCMConfigurationWizard wizard = new PCMConfigurationWizard(iedNso)
            {
                MinimizeBox = false,
                MaximizeBox = false,
                StartPosition = FormStartPosition.CenterParent,
                Icon = new Icon(PCMUtils.GetFileLocation("PCM.ico"), ICON_DIMENSION, ICON_DIMENSION),
                ShowIcon = false
            };

            // The form needs a window handle before BeginInvoke can post to its message queue. The
            // dialog then shows later, so ObjectCreate returns before the user sees the wizard.
            Utils.ForceHandleCreation(wizard);
            wizard.BeginInvoke(new Action(() =>
            {
                bool okay = false;
                try
                {
                    DialogResult result = wizard.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        okay = true;
                    }
                }
                catch (Exception ex)
                {
                    PCMUtils.LogError(iedNso, ex, Resources.ErrorFailToRunWizard);
                }
                finally
                {
                    // Any result other than OK, and any exception while the dialog runs, removes
                    // the newly created object.
                    if (!okay)
                    {
                        _tryDeleteObject(iedNso);
                    }
                    wizard.Dispose();
                    // Form disposal does not release the icon it was given.
                    wizard.Icon.Dispose();
                }
            }));

        }

        /// <summary>
        /// Runs from a finally block, so deletion errors are logged with the caption, or "(null)",
        /// instead of being rethrown.
        /// </summary>
        private static void _tryDeleteObject(IPCMNavigatorStructureObject iedNso)
        {
            try
            {
                PCMUtils.DeleteObject(iedNso);
            }
            catch (Exception ex)
            {
                string name = (iedNso == null) ? "(null)" : iedNso.Caption;
                PCMUtils.LogError(ex, Resources.ErrorFailToDeleteNso, name);
            }
        }

        #endregion

        #region IPCMCDSTypeDataBroker_v2 Members

        public IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject iedNso)
        {
            // Each call builds a new CDSTypeData bound to the given node, together with a wizard
            // progress reporter.
            return new CDSTypeData(iedNso, Wizard.Progress<CDSTypeData>());
        }

        /// <summary>
        /// Nothing is cached per node, so there is nothing to release here or in the parameter
        /// broker below.
        /// </summary>
        void IPCMCDSTypeDataBroker_v2.ReleaseMemory(IPCMNavigatorStructureObject iedNso)
        {
        }

        #endregion

        #region IPCMParameterTypeDataBroker_v2 Members

        public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
        {
            return PSTMenu.GetMenu(nso);
        }

        public IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso)
        {
            return PSTTypeData.GetParameters(nso);
        }

        void IPCMParameterTypeDataBroker_v2.ReleaseMemory(IPCMNavigatorStructureObject iedNso)
        {
        }

        #endregion

        #region IPCMParameterDispatcherBrokerWithIedNso Members

        public IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject iedNso)
        {
            return new PSTDispatcher(iedNso);
        }


        #endregion

        #region IPCMCommunicationMode_v2 Members

        /// <summary>
        /// The definition is rebuilt on each read. The default IP is taken from the
        /// IPAddressDefault entry of this assembly's appSettings. Value is read directly from that
        /// entry, so the key must be present in the config file.
        /// </summary>
        public PCMProtocolDefinition_v2[] SupportedProtocols
        {
            get
            {
                var ethPortDef = new PCMIEC61850CommunicationPortDefinition_v2("Ethernet Port",
           false,
           AppSettings.Instance.GetAppSettings.Settings["IPAddressDefault"].Value,
           true,
           "Ethernet port",
           true,
           PCMProperty.IP);
                var supportedProtocol = new PCMProtocolDefinition_v2(
                    "IEC61850",
                    0x200,
                    "PARAM",
                    FileTransferType.None,
                    ParameterAccessType.Parameter,
                    new PCMCommunicationPortDefinition_v2[]
                    {
             ethPortDef
                    },
                    true,
                    0
                );

                return new PCMProtocolDefinition_v2[]
                {
            supportedProtocol
                };
            }
        }

        public ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject iedNso)
        {
            // The same interface version is reported for every node.
            return ParameterTypeDataInterfaceVersion.PCM600_V2_10_0;
        }

        #endregion

        #region IPCMTransactionDispatcherBroker Members

        public ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject iedNso)
        {
            return new TransactionDispatcher(iedNso);
        }

        #endregion

        #region ISCLDispatcherBrokerWithIEDNso Members

        public ISCLDispatcher GetDispatcher(IPCMNavigatorStructureObject nsoIED)
        {
            return new SCLDispatcher(nsoIED);

        }

        #endregion

        #region ISCLCapabilityTypeDataBroker Members

        public ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso)
        {
            return SCLCapabilityTypeData.Instance;
        }

        #endregion

        private void WriteWithCustomLogic_Click(Object sender, PCMVerbEventArgs e)
        {
            WriteToIedCustomLogic(true, e);
        }

        private void WriteWithoutCustomLogic_Click(Object sender, PCMVerbEventArgs e)
        {
            WriteToIedCustomLogic(false, e);
        }

        /// <summary>
        /// Reads the node's IP address and technical key, and exports the node as SCL into the temp
        /// directory. It then starts the tool whose path is stored in the registry, passing the
        /// file and the address, and waits for the tool to exit. Lookup and launch failures are
        /// logged, not thrown.
        /// </summary>
        private void WriteToIedCustomLogic(bool withCustomLogic, PCMVerbEventArgs e)
        {
            string ipAddress = PCMUtils.GetDSOProperty<string>(e.Nso, PCMProperty.IP);
            string path = System.IO.Path.GetTempPath();
            string scltKey = PCMUtils.GetDSOProperty<string>(e.Nso, PCMProperty.TechnicalKey);
            string sclFile = "";

            if (withCustomLogic)
            {
                // GetTempPath ends with a separator, so key "ABC" with temp dir "C:\Temp\" gives
                // "C:\Temp\ABC_.cid". The other branch gives "C:\Temp\ABC_.iid".
                sclFile = path + scltKey + "_.cid";
            }
            else
            {
                sclFile = path + scltKey + "_.iid";
            }

            // The export runs before the registry lookup, so the file is written even when the
            // tool cannot be found.
            IPCMSCLHandler_v11 sclImportExport =
                PCMUtils.GetServiceTool<IPCMSCLHandler_v11>(_kernel, PCMUtils.SCLHandlerID);
            sclImportExport.ExportSCL(
            e.Nso,
            sclFile,
            new SCLExportOptions(
               SCLObjectNaming.IEC61850,
               false,
               false)
               );

            string regKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\DRAVEVIO\\Products\\IEC61850";
            // Registry.GetValue returns null both when the key is missing and, with this default,
            // when the Path value is missing. Either case is logged and the method stops.
            string regVal = (string)Microsoft.Win32.Registry.GetValue(regKey, "Path", null);
            if (regVal == null)
            {
                PCMUtils.LogError(Resources.LogErrorCantFindLogicTool, regKey);
                return;
            }

            try
            {
                string safeIpAddress = (ipAddress ?? "").Replace("\"", "");
                using Process puttool = Process.Start(regVal, "\"" + sclFile + "\" \"" + safeIpAddress + "\"");
                // Blocks the caller until the tool exits, so the info entry is logged only after
                // the tool has finished.
                puttool.WaitForExit();
                PCMUtils.LogInfo(Resources.LogInfoLaunchingLogicTool, Path.GetFileName(regVal), Path.GetFileName(sclFile));

            }
            catch (Exception ex)
            {

                PCMUtils.LogError(ex, Resources.LogErrorCantLaunchLogicTool, regVal);
                return;
            }

        }
        #region IPCMDocumentViewer Members

        /// <summary>
        /// Each call builds a new collection of two manual links, both located under
        /// PCMUtils.ManualLocationPath.
        /// </summary>
        public PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso)
        {
            return new PCMDocumentVerbCollection
            {
                new PCMDocumentVerb(
                   Resources.OperatingInstructions,
                PCMUtils.ManualLocationPath + "1SDH001330R0002.pdf"),


                new PCMDocumentVerb(
                   Resources.CommSystemInterface,
                PCMUtils.ManualLocationPath + "1SDH001140R000_B0700.pdf")
            };
        }

        #endregion


    }

}
