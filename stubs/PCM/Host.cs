// Stand-in for the PCM host (a whole engineering host program, not rebuilt): the services the
// plug-in and the Custom Logic tool run through. A kernel with named service tools, a navigator of
// structures holding objects in a tree, objects whose property tables keep typed values, an SCL
// handler that keeps a device's SCL, and the user settings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.SCLHandlerCommon;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public class PCMKernel : IPCMKernel
    {
        private readonly Dictionary<string, object> _serviceTools = new Dictionary<string, object>();
        private readonly PCMNavigator _navigator = new PCMNavigator();

        public string PCMDataLocation { get; set; }
        public Version ProductVersion { get; set; } = new Version(2, 7);
        public string ProductFamilyCode { get; set; } = "PCM600";
        public IPCMNavigator Navigator { get { return _navigator; } }

        public void AddServiceTool(string name, object tool)
        {
            _serviceTools[name] = tool;
        }

        public object GetServiceTool(string name)
        {
            object tool;
            return _serviceTools.TryGetValue(name, out tool) ? tool : null;
        }
    }

    public class PCMNavigator : IPCMNavigator
    {
        private readonly Dictionary<DataStructureType, PCMNavigatorStructure> _structures = new Dictionary<DataStructureType, PCMNavigatorStructure>();

        public IPCMNavigatorStructure GetStructure(DataStructureType structure)
        {
            PCMNavigatorStructure found;
            if (!_structures.TryGetValue(structure, out found))
                _structures[structure] = found = new PCMNavigatorStructure();
            return found;
        }
    }

    public class PCMNavigatorStructure : IPCMNavigatorStructure
    {
        private readonly List<PCMNavigatorStructureObject> _objects = new List<PCMNavigatorStructureObject>();

        public IEnumerable<PCMNavigatorStructureObject> Objects { get { return _objects; } }

        public PCMNavigatorStructureObject Add(IPCMKernel kernel, PCMNavigatorStructureObject parent, string caption, IPCMObjectType objectType)
        {
            PCMNavigatorStructureObject nso = new PCMNavigatorStructureObject(kernel, parent, caption, objectType);
            _objects.Add(nso);
            return nso;
        }

        public IPCMNavigatorStructureObject GetObject(Guid guid)
        {
            return _objects.FirstOrDefault(o => o.GuidValue == guid);
        }

        /// <summary>Removes the object and everything under it from the tree.</summary>
        public void DeleteObject(IPCMNavigatorStructureObject nso)
        {
            PCMNavigatorStructureObject target = (PCMNavigatorStructureObject)nso;
            foreach (PCMNavigatorStructureObject child in target.Children.ToList())
                DeleteObject(child);
            target.Remove();
            _objects.Remove(target);
        }
    }

    public class PCMNavigatorStructureObject : IPCMNavigatorStructureObject
    {
        private readonly PCMNavigatorStructureObject _parent;
        private readonly List<PCMNavigatorStructureObject> _children = new List<PCMNavigatorStructureObject>();

        public PCMNavigatorStructureObject(IPCMKernel kernel, PCMNavigatorStructureObject parent, string caption, IPCMObjectType objectType)
        {
            Kernel = kernel;
            _parent = parent;
            Caption = caption;
            PCMObjectType = objectType;
            GuidValue = Guid.NewGuid();
            Dso = new PCMDataStructureObject(objectType.Type);
            if (parent != null)
                parent._children.Add(this);
        }

        public string Caption { get; private set; }
        public Guid GuidValue { get; private set; }
        public bool IsDisposed { get; private set; }
        public IPCMKernel Kernel { get; private set; }
        public IPCMDataStructureObject Dso { get; private set; }
        public IPCMObjectType PCMObjectType { get; private set; }
        public IEnumerable<PCMNavigatorStructureObject> Children { get { return _children; } }

        public IPCMNavigatorStructureObject GetParent()
        {
            return _parent;
        }

        public IPCMNavigatorStructureObject[] GetAllNodesOnObject()
        {
            return _children.ToArray<IPCMNavigatorStructureObject>();
        }

        internal void Remove()
        {
            if (_parent != null)
                _parent._children.Remove(this);
            IsDisposed = true;
        }
    }

    /// <summary>An object's property tables: typed properties, each created before it is set.</summary>
    public class PCMDataStructureObject : IPCMDataStructureObject
    {
        private readonly Dictionary<string, PropertySpec> _specs = new Dictionary<string, PropertySpec>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public PCMDataStructureObject(DataStructureObjectType type)
        {
            DataStructureObjectType = type;
        }

        public DataStructureObjectType DataStructureObjectType { get; private set; }

        public IEnumerable<string> PropertyNames { get { return _specs.Keys; } }

        public bool HasProperty(string name)
        {
            return _specs.ContainsKey(name);
        }

        public void CreatePropertySpec(PropertySpec spec, string propertyTable)
        {
            _specs[spec.Name] = spec;
        }

        public object GetPropertyValue(string name)
        {
            object value;
            return _values.TryGetValue(name, out value) ? value : null;
        }

        public void SetPropertyValue(string name, object value)
        {
            PropertySpec spec;
            if (!_specs.TryGetValue(name, out spec))
                throw new ArgumentException("No property '" + name + "'.");
            if (value != null && !spec.Type.IsInstanceOfType(value))
                throw new ArgumentException("Property '" + name + "' holds " + spec.Type.Name + ".");
            _values[name] = value;
        }
    }

    /// <summary>An object type of the host's own, such as the project root or a subnetwork.</summary>
    public class PCMHostObjectType : IPCMObjectType
    {
        public PCMHostObjectType(string name, DataStructureObjectType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public DataStructureObjectType Type { get; private set; }

        public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso)
        {
            return TypeDescriptor.GetProperties(this, true);
        }
    }

    /// <summary>The host's SCL import and export: a device keeps the SCL last imported into it.</summary>
    public class PCMSCLHandler : IPCMSCLHandler_v11
    {
        private readonly Dictionary<Guid, string> _scl = new Dictionary<Guid, string>();

        public void ImportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLImportOptions options)
        {
            _scl[nso.GuidValue] = File.ReadAllText(fileName);
        }

        public void ExportSCL(IPCMNavigatorStructureObject nso, string fileName, SCLExportOptions options)
        {
            string scl;
            if (!_scl.TryGetValue(nso.GuidValue, out scl))
                throw new InvalidOperationException("No SCL was imported into '" + nso.Caption + "'.");
            File.WriteAllText(fileName, scl);
        }
    }

    public class PCMUserManagement : IPCMUserManagement_v3
    {
        public bool ShowWizards { get; set; } = true;
    }
}
