// Stand-in for the PCM host's configuration data server (part of the host program, not rebuilt):
// each device object has one IED object, typed by the CDS type data its object type gives; the
// IED holds housings and applications, an application its tasks, a task its program units, a
// program unit its function blocks. Store records that the IED was stored.
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
    public class PCMConfigurationDataServer : IPCMConfigurationDataServer_v3
    {
        private readonly Dictionary<Guid, CDSIED> _ieds = new Dictionary<Guid, CDSIED>();

        public int StoreCount { get; private set; }

        /// <summary>The device's IED object, made on first use from its object type's CDS type data.</summary>
        public IIED GetRootIEDObject(IPCMNavigatorStructureObject iedNso)
        {
            CDSIED ied;
            if (!_ieds.TryGetValue(iedNso.GuidValue, out ied))
            {
                IPCMCDSTypeData typeData = ((IPCMCDSTypeDataBroker_v2)iedNso.PCMObjectType).GetCDSTypeData(iedNso);
                typeData.InitializeTypeData(iedNso);
                _ieds[iedNso.GuidValue] = ied = new CDSIED(iedNso.Caption, typeData.IEDTypeDescriptor);
            }
            return ied;
        }

        public ICDSObject LookupCDSObject(IPCMNavigatorStructureObject iedNso, Guid guid)
        {
            return ((CDSObject)GetRootIEDObject(iedNso)).AllObjects().FirstOrDefault(o => o.Id == guid);
        }

        public void Store(IPCMNavigatorStructureObject iedNso, object options)
        {
            StoreCount++;
        }
    }

    public class CDSObject : ICDSObject
    {
        private readonly ICDSTypeDescriptor _type;
        protected readonly List<CDSObject> Children = new List<CDSObject>();

        public CDSObject(string name, ICDSTypeDescriptor type, Guid id)
        {
            Name = name;
            Description = name;
            _type = type;
            Id = id;
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public ICDSTypeDescriptor GetTypeDescriptor()
        {
            return _type;
        }

        public IEnumerable<CDSObject> AllObjects()
        {
            return new[] { this }.Concat(Children.SelectMany(c => c.AllObjects()));
        }

        protected T Add<T>(T child) where T : CDSObject
        {
            Children.Add(child);
            return child;
        }
    }

    public class CDSIED : CDSObject, IIED
    {
        public CDSIED(string name, ICDSTypeDescriptor type) : base(name, type, Guid.NewGuid()) { }

        public IHousing[] Housings { get { return Children.OfType<IHousing>().ToArray(); } }
        public IApplication[] Applications { get { return Children.OfType<IApplication>().ToArray(); } }

        public IHousing CreateHousing(IHousingType type)
        {
            return Add(new CDSHousing(type));
        }

        public IApplication CreateApplication(Guid guid)
        {
            return Add(new CDSApplication(this, guid));
        }
    }

    public class CDSHousing : CDSObject, IHousing
    {
        public CDSHousing(IHousingType type) : base(type.Name, type, Guid.NewGuid()) { }

        public ICDSObject CreateHardwareModule(IHardwareModuleType type)
        {
            return Add(new CDSObject(type.Name, type, Guid.NewGuid()));
        }
    }

    public class CDSApplication : CDSObject, IApplication
    {
        public CDSApplication(IIED ied, Guid id) : base("Application", null, id)
        {
            IED = ied;
        }

        public DateTime CreationTimestamp { get; set; }
        public IIED IED { get; private set; }
        public ITask[] Tasks { get { return Children.OfType<ITask>().ToArray(); } }

        public ITask CreateTask(string name)
        {
            return Add(new CDSTask(name));
        }
    }

    public class CDSTask : CDSObject, ITask
    {
        public CDSTask(string name) : base(name, null, Guid.NewGuid()) { }

        public double CycleTimeMs { get; set; }
        public IProgramOrganizationalUnit[] POUs { get { return Children.OfType<IProgramOrganizationalUnit>().ToArray(); } }

        public IProgramOrganizationalUnit CreatePOU(string name)
        {
            return Add(new CDSProgramOrganizationalUnit(name));
        }
    }

    public class CDSProgramOrganizationalUnit : CDSObject, IProgramOrganizationalUnit
    {
        public CDSProgramOrganizationalUnit(string name) : base(name, null, Guid.NewGuid()) { }

        public IFunctionBlock[] FunctionBlocks { get { return Children.OfType<IFunctionBlock>().ToArray(); } }

        public IFunctionBlock CreateFunctionBlock(IFunctionBlockType type)
        {
            return Add(new CDSFunctionBlock(type.Name, type, Guid.NewGuid()));
        }

        /// <summary>What the host does for a function object placed under the device: its function block, by the object's id.</summary>
        public IFunctionBlock AddFunctionBlock(string name, Guid id)
        {
            return Add(new CDSFunctionBlock(name, null, id));
        }
    }

    public class CDSFunctionBlock : CDSObject, IFunctionBlock
    {
        public CDSFunctionBlock(string name, ICDSTypeDescriptor type, Guid id) : base(name, type, id) { }

        public int InstanceNumber { get; set; }
    }
}
