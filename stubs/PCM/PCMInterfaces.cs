// Stand-in for the PCM host SDK (DRAVEVIO.PCM.PCMInterfaces): the host's kernel, navigator
// objects and tool contract, with the members the plug-in and the Custom Logic tool use.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.SCLHandlerCommon;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public interface IPCMKernel
    {
        string PCMDataLocation { get; }
        object GetServiceTool(string name);
    }

    public interface IPCMDataStructureObject
    {
        DataStructureObjectType DataStructureObjectType { get; }
        object GetPropertyValue(string name);
    }

    public interface IPCMObjectType
    {
        string Name { get; }
    }

    public interface IPCMNavigatorStructureObject
    {
        IPCMKernel Kernel { get; }
        IPCMDataStructureObject Dso { get; }
        IPCMObjectType PCMObjectType { get; }
    }

    public interface IPCMSCLHandler_v11
    {
        void ExportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLExportOptions options);
    }

    public enum PCMToolType { SingleTool, MultiTool }

    public enum PCMToolView { Project, Tool, Both }

    public delegate void PCMVerbHandler(IPCMNavigatorStructureObject nso);

    /// <summary>A context-menu entry: its caption and what it does on an object.</summary>
    public class PCMVerb_v2
    {
        public string Caption { get; private set; }
        public PCMVerbHandler Handler { get; private set; }

        public PCMVerb_v2(string caption, PCMVerbHandler handler)
        {
            Caption = caption;
            Handler = handler;
        }

        public void Invoke(IPCMNavigatorStructureObject nso)
        {
            Handler(nso);
        }
    }

    public class PCMVerbCollection : List<PCMVerb_v2>
    {
    }

    public interface IPCMTool
    {
        string Name { get; }
        string Caption { get; }
        string Group { get; }
        PCMToolType Type { get; }
        PCMToolView View { get; }
        bool SupportsSimpleMode { get; }
        DataStructureObjectType[] ObjectTypeTypes { get; }
        DataStructureType[] ObjectToolStructures { get; }
        void Initialize(IPCMNavigatorStructureObject selectedObject);
        void Exit();
        bool GetLaunchPermission(IPCMNavigatorStructureObject selectedObject);
        List<PCMVerb_v2> GetAllVerbs();
        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMTool_v4 : IPCMTool
    {
        bool IsExclusive { get; }
        object GetToolProperties(IPCMNavigatorStructureObject selectedObject);
    }
}
