// Stand-in for the PCM host SDK (DRAVEVIO.PCM.*): the types the connectivity package names, with
// the members it calls or implements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.Data
{
    public enum ConfigurationDataType { ServerAssociation }
}

namespace DRAVEVIO.PCM.Communication.ICommunicationManager
{
    public interface ICommunicationManager { }
    public enum FileTransferType { None }
    public enum ParameterAccessType { Parameter }
}


namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum HookPhase { Before, After }

    public static class DSOTypes
    {
        public const DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType IED_DEVICE_DEF = DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.CdsIedObject;
    }

    /// <summary>A device type the host can place in its structures.</summary>
    public interface IPCMObjectType_v3 : IPCMObjectType
    {
        string Caption { get; }
        string Description { get; }
        string Group { get; }
        Image Icon { get; }
        string[] ObjectTools { get; }
        bool Visible { get; }
        string[] GetAcceptedParentsByName(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst);
        DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType[] GetAcceptedParentsByType(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst);
        string[] GetObjectTools(IPCMNavigatorStructureObject nso);
        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
        void Initialize(IPCMKernel kernel);
    }

    public interface IPCMDocumentViewer
    {
        PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMStructureHooks
    {
        void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
    }

    public interface IPCMConfigurationWizard
    {
        void SetTargetObject(IPCMNavigatorStructureObject iedNso);
        void SetWizardControl(IPCMConfigurationWizardControl pcmWizardControl);
        WizardPage[] GetWizardPages();
    }

    public interface IPCMConfigurationWizardControl
    {
        bool AssignDefaultButton { get; set; }
        Status ShowBackButton { get; set; }
        Status ShowNextButton { get; set; }
        Status ShowFinishButton { get; set; }
        Status ShowCancelButton { get; set; }
        Image Picture { get; set; }
        string Title { get; set; }
        event EventHandler FinishClick;
        event EventHandler CancelClick;
    }

    public interface IPCMConfigurationWizardBroker
    {
        IPCMConfigurationWizard GetConfigurationWizard();
    }

    public interface IPCMUserManagement_v3
    {
        bool ShowWizards { get; }
    }

    public interface IPCMTemplateHandler { }

    public interface IWorksheet { }

    public interface IConnectableObject
    {
        IEnumerable<object> GetSourceObjects();
    }

    /// <summary>A manual the host offers on an object: its caption and its file.</summary>
    public class PCMDocumentVerb
    {
        public string Caption { get; private set; }
        public string Path { get; private set; }

        public PCMDocumentVerb(string caption, string path)
        {
            Caption = caption;
            Path = path;
        }
    }

    public class PCMDocumentVerbCollection : List<PCMDocumentVerb> { }

    /// <summary>A message for the host's output window; making it posts it, here to the console.</summary>
    public class PCMToolMessage
    {
        public PCMToolMessage(string message, Category category) : this(message, category, null, null)
        {
        }

        public PCMToolMessage(string message, Category category, object source, string objectCaption)
        {
            Console.WriteLine("[{0}] {1}{2}", category, objectCaption == null ? "" : objectCaption + ": ", message);
        }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces { public interface IPCMSCLDataServer_v4 { } }

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    using DRAVEVIO.PCM.Communication.ICommunicationManager;

    public interface IPCMCommunicationMode_v2
    {
        PCMProtocolDefinition_v2[] SupportedProtocols { get; }
    }

    public class PCMCommunicationPortDefinition_v2
    {
        public string Name { get; private set; }
        public string DefaultAddress { get; private set; }
        public string Description { get; private set; }
        public string AddressProperty { get; private set; }

        public PCMCommunicationPortDefinition_v2(string name, bool isSerial, string defaultAddress, bool isDefault, string description, bool visible, string addressProperty)
        {
            Name = name;
            DefaultAddress = defaultAddress;
            Description = description;
            AddressProperty = addressProperty;
        }
    }

    public class PCMIEC61850CommunicationPortDefinition_v2 : PCMCommunicationPortDefinition_v2
    {
        public PCMIEC61850CommunicationPortDefinition_v2(string name, bool isSerial, string defaultAddress, bool isDefault, string description, bool visible, string addressProperty)
            : base(name, isSerial, defaultAddress, isDefault, description, visible, addressProperty)
        {
        }
    }

    public class PCMProtocolDefinition_v2
    {
        public string Name { get; private set; }
        public PCMCommunicationPortDefinition_v2[] Ports { get; private set; }

        public PCMProtocolDefinition_v2(string name, int id, string parameterSet, FileTransferType fileTransfer, ParameterAccessType parameterAccess,
            PCMCommunicationPortDefinition_v2[] ports, bool isDefault, int timeout)
        {
            Name = name;
            Ports = ports;
        }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    public enum IEDSCLFileType { Unknown, ICD, CID, IID }
    public enum ServerClientCapability { None }

    public interface ISCLDispatcher
    {
        event SCLTransmissionStatusEventHandler OnSCLTransmissionProgress;
        IEDSCLFileType GetFileType();
        System.IO.FileInfo ReadIEDSCL(IPCMNavigatorStructureObject nso);
        void WriteIEDSCL(IPCMNavigatorStructureObject nso, System.IO.FileInfo sclFile);
    }

    public interface ISCLCapabilityTypeData
    {
        List<string> GetSupportedSCLEditions(IPCMNavigatorStructureObject iedNso);
    }

    public interface ISCLDispatcherBrokerWithIEDNso
    {
        ISCLDispatcher GetDispatcher(IPCMNavigatorStructureObject nsoIED);
    }

    public interface ISCLCapabilityTypeDataBroker
    {
        ISCLCapabilityTypeData GetSCLCapabiltyTypeData(IPCMNavigatorStructureObject nso);
    }

    public class SCLTransmissionStatusEventArgs : EventArgs { }
    public delegate void SCLTransmissionStatusEventHandler(object sender, SCLTransmissionStatusEventArgs e);
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
    public enum Direction { Input, Output, InputOutput }
    public enum LogicType { None }
    public enum PCMDataVisibility { Visible, Hidden }

    public interface IPCMCDSTypeData
    {
        bool InitializeTypeData(IPCMNavigatorStructureObject iedNso);
        Hashtable FunctionBlockTypes { get; }
        Hashtable HardwareModuleTypes { get; }
        Hashtable HousingTypes { get; }
        IIEDType IEDTypeDescriptor { get; }
        ITypeEnumList DeviceTypeEnums { get; }
        ITypeEnumList HousingTypeEnums { get; }
        ITypeEnumList ConnectionTypeEnums { get; }
    }

    public interface IPCMCDSTypeData_v4 : IPCMCDSTypeData { }

    public interface IPCMCDSTypeDataBroker_v2
    {
        IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject iedNso);
        void ReleaseMemory(IPCMNavigatorStructureObject iedNso);
    }

    public interface IIEDType : ICDSTypeDescriptor { }

    public interface ISignalType
    {
        Direction Direction { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
    /// <summary>The host's configuration data server: the IED objects of device objects.</summary>
    public interface IPCMConfigurationDataServer_v3
    {
        ICDSObject LookupCDSObject(IPCMNavigatorStructureObject iedNso, Guid guid);
        IIED GetRootIEDObject(IPCMNavigatorStructureObject iedNso);
        void Store(IPCMNavigatorStructureObject iedNso, object options);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
    public interface ITypeEnumList
    {
        EnumElement[] Enums { get; }
    }

    public class EnumElement
    {
        public Guid Id { get; private set; }
        public int Index { get; private set; }
        public string Value { get; private set; }

        public EnumElement(Guid id, int index, string value)
        {
            Id = id;
            Index = index;
            Value = value;
        }
    }

    public interface ICDSTypeDescriptor
    {
        Guid TypeObjectId { get; }
        string Name { get; }
        string InternalTypeName { get; }
        IPCMCDSTypeData TypeData { get; }
    }

    public interface IFBCreationRule
    {
        int MaxNumberOfInstances { get; }
        PIDFnInstance[] GetPIDInstanceList();
    }

    public interface IHardwareModuleType : ICDSTypeDescriptor { }
    public interface IHousingType : ICDSTypeDescriptor { }

    public interface IFunctionBlockType : ICDSTypeDescriptor
    {
        string CategoryName { get; }
        int MaxNumberOfInstances { get; }
        IFBCreationRule[] GetCreationRules();
    }

    public class PIDFnInstance
    {
        public int InstanceNumber { get; private set; }

        public PIDFnInstance(int instanceNumber, int pidIndex, bool isFixed)
        {
            InstanceNumber = instanceNumber;
        }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData
{
    public interface ICDSObject
    {
        string Name { get; }
        string Description { get; }
        ICDSTypeDescriptor GetTypeDescriptor();
    }

    public interface IIED : ICDSObject
    {
        IApplication[] Applications { get; }
        IHousing CreateHousing(IHousingType type);
        IApplication CreateApplication(Guid guid);
    }

    public interface IHousing : ICDSObject
    {
        ICDSObject CreateHardwareModule(IHardwareModuleType type);
    }

    public interface IApplication : ICDSObject
    {
        DateTime CreationTimestamp { get; set; }
        IIED IED { get; }
        ITask[] Tasks { get; }
        ITask CreateTask(string name);
    }

    public interface ITask : ICDSObject
    {
        double CycleTimeMs { get; set; }
        IProgramOrganizationalUnit[] POUs { get; }
        IProgramOrganizationalUnit CreatePOU(string name);
    }

    public interface IProgramOrganizationalUnit : ICDSObject
    {
        IFunctionBlock[] FunctionBlocks { get; }
        IFunctionBlock CreateFunctionBlock(IFunctionBlockType type);
    }

    public interface IFunctionBlock : ICDSObject
    {
        int InstanceNumber { get; set; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces
{
    public enum IEC61850DataType { None }
    public enum ACTSymbolStandard { IEC, ANSI }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    public enum Category { Debug, Info, Warning, Error }
    public enum ParameterCategory { BasicSetting, DelayTime, LibraryFunction }
    public enum IEDAccess { NA, NoAccess, RO, RW }
    public enum ParameterFunction { pfNone }
    public enum ParameterMultiplier { None }
    public enum ParameterType { ptInt32, ptUInt32, ptSingleChoice, ptVisString32, ptDate }
    public enum ParameterTypeDataInterfaceVersion { PCM600_V2_10_0, LatestVersion = PCM600_V2_10_0 }
    public enum PresentationFormat { None }
    public enum UnitConversionType { None }
    public static class ParameterDataServerObjectType
    {
        public const DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType DeviceFunction = DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.DeviceFunction;
    }

    public class ListElement
    {
        public string Name { get; private set; }
        public long Value { get; private set; }

        public ListElement(string name, long value)
        {
            Name = name;
            Value = value;
        }
    }

    public class ParameterAccess
    {
        public ParameterCategory Category { get; private set; }
        public IEDAccess Access { get; private set; }
        public bool Visible { get; private set; }

        public ParameterAccess(ParameterCategory category, IEDAccess iedAccess, bool visibleInPST)
        {
            Category = category;
            Access = iedAccess;
            Visible = visibleInPST;
        }
    }

    public interface IParameter { }

    public interface IParameterMenu : IParameter
    {
        string Name { get; }
        string Caption { get; }
        string LinkedParameter { get; }
        IParameterMenu[] Menus { get; }
    }

    public interface IParameterTypeData : IParameter
    {
        string Caption { get; }
        string NativeName { get; }
        string Format { get; }
    }

    public interface IParameterTypeData_v11 : IParameterTypeData { }
    public interface IParameterTypeData_v12 : IParameterTypeData_v11 { }
    public interface IParameterTypeData_v13 : IParameterTypeData_v12 { }
    public interface IParameterTypeData_v14 : IParameterTypeData_v13 { }
    public interface IParameterTypeData_v15 : IParameterTypeData_v14 { }
    public interface IParameterDataServer_v4 { }

    public interface IPCMParameterTypeDataBroker_v2
    {
        IParameterMenu GetMenu(IPCMNavigatorStructureObject nso);
        IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);
        void ReleaseMemory(IPCMNavigatorStructureObject iedNso);
    }

    public delegate void TypeDataEventHandler(object sender, EventArgs e);
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
    public enum IPCMParameterDispatcherInterfaceVersion { V0400_11 }
    /// <summary>Reads and writes a device's parameters in sessions, reporting through its events.</summary>
    public interface IPCMParameterDispatcher
    {
        event ParameterJobReadyEventHandler ParameterJobReadyEvent;
        event ParameterJobStatusEventHandler ParameterJobStatusEvent;
        void BeginSession(IPCMNavigatorStructureObject iedNso);
        void StartParameterReadJob(PCMParameterDescription[] descriptions, ParameterJobControl jobControl, IEditedParameter[] parameters);
        void StartParameterWriteJob(PCMParameterDescription[] descriptions, ParameterJobControl jobControl, IEditedParameter[] parameters);
        void StopParameterJob();
        void EndSession();
    }

    public interface IPCMParameterDispatcher_v14 : IPCMParameterDispatcher { }

    public interface IEditedParameter
    {
        IParameterTypeData TypeData { get; }
    }

    /// <summary>The host's edited parameter: the parameter's type data as the host holds it.</summary>
    public class PCMEditedParameter : IEditedParameter
    {
        public PCMEditedParameter(IParameterTypeData typeData)
        {
            TypeData = typeData;
        }

        public IParameterTypeData TypeData { get; private set; }
    }

    public interface IPCMParameterDispatcherBrokerWithIedNso
    {
        IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject iedNso);
    }

    /// <summary>One parameter of a read or write job: the value read, or the value to write.</summary>
    public class PCMParameterDescription
    {
        public object Value { get; set; }
    }

    public class ParameterJobControl { }

    /// <summary>The job is over: every parameter done, or stopped when cancelled is true.</summary>
    public delegate void ParameterJobReadyEventHandler(IPCMParameterDispatcher dispatcher, bool cancelled);

    /// <summary>One parameter of the job is done: its description, its index and the job's size.</summary>
    public delegate void ParameterJobStatusEventHandler(IPCMParameterDispatcher dispatcher, PCMParameterDescription description, int index, int count);

    public delegate void SettingGroupSelectionEventHandler();
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.CRW
{
    using DRAVEVIO.PCM.Data;

    public interface ITransactionDispatcher
    {
        ConfigurationDataType[] BeginReadTransaction(IPCMNavigatorStructureObject iedNso);
        ConfigurationDataType[] BeginWriteTransaction(IPCMNavigatorStructureObject iedNso);
        bool CancelTransaction(IPCMNavigatorStructureObject iedNso);
        bool Commit(IPCMNavigatorStructureObject iedNso);
        void JobReady(IPCMNavigatorStructureObject iedNso);
    }

    public interface IPCMTransactionDispatcherBroker
    {
        ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject iedNso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM
{
    public interface IIEDUMServiceTool_v2 { }
}

