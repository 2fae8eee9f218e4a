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
        Version ProductVersion { get; }
        string ProductFamilyCode { get; }
        IPCMNavigator Navigator { get; }
        object GetServiceTool(string name);
    }

    public interface IPCMNavigator
    {
        IPCMNavigatorStructure GetStructure(DataStructureType structure);
    }

    public interface IPCMNavigatorStructure
    {
        IPCMNavigatorStructureObject GetObject(Guid guid);
        void DeleteObject(IPCMNavigatorStructureObject nso);
    }

    /// <summary>A property of an object's property table: its name, type, category and description.</summary>
    public class PropertySpec
    {
        public string Name { get; private set; }
        public Type Type { get; private set; }
        public string Category { get; private set; }
        public string Description { get; private set; }

        public PropertySpec(string name, Type type, string category, string description)
        {
            Name = name;
            Type = type;
            Category = category;
            Description = description;
        }
    }

    public interface IPCMDataStructureObject
    {
        DataStructureObjectType DataStructureObjectType { get; }
        bool HasProperty(string name);
        void CreatePropertySpec(PropertySpec spec, string propertyTable);
        object GetPropertyValue(string name);
        void SetPropertyValue(string name, object value);
    }

    public interface IPCMObjectType
    {
        string Name { get; }
        DataStructureObjectType Type { get; }
        System.ComponentModel.PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMNavigatorStructureObject
    {
        string Caption { get; }
        Guid GuidValue { get; }
        bool IsDisposed { get; }
        IPCMKernel Kernel { get; }
        IPCMDataStructureObject Dso { get; }
        IPCMObjectType PCMObjectType { get; }
        IPCMNavigatorStructureObject GetParent();
        IPCMNavigatorStructureObject[] GetAllNodesOnObject();
    }

    public enum PCMToolType { SingleTool, MultiTool }

    public enum PCMToolView { Project, Tool, Both }

    public class PCMVerbEventArgs : EventArgs
    {
        public IPCMNavigatorStructureObject Nso { get; private set; }

        public PCMVerbEventArgs(IPCMNavigatorStructureObject nso)
        {
            Nso = nso;
        }
    }

    /// <summary>A context-menu entry: its caption and what it does on an object.</summary>
    public class PCMVerb_v2
    {
        public string Caption { get; private set; }
        public EventHandler<PCMVerbEventArgs> Handler { get; private set; }

        public PCMVerb_v2(string caption, EventHandler<PCMVerbEventArgs> handler)
        {
            Caption = caption;
            Handler = handler;
        }

        /// <summary>What the host does when the user picks the verb on an object.</summary>
        public void Invoke(IPCMNavigatorStructureObject nso)
        {
            Handler(this, new PCMVerbEventArgs(nso));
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
