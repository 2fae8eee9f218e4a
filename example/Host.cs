using System;
using System.IO;
using System.Reflection;
using DRAVEVIO.PCM.Data.EnumTypes;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.SCLHandlerCommon;
using IEC61850_Standalone;
using Microsoft.Win32;

namespace HostExample
{
    /// <summary>
    /// The host's part, as the PCM host does it: installs the registry values, loads the plug-in
    /// from its package, builds a project with a subnetwork and one device of the plug-in's type.
    /// </summary>
    public class Host
    {
        public const string LogicToolKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\DRAVEVIO\Products\IEC61850";
        private const string ConnPackKey = @"SOFTWARE\DRAVEVIO\Products\SA Connectivity Packages\EMax2";

        public PCMKernel Kernel { get; } = new PCMKernel();
        public PCMConfigurationDataServer Cds { get; } = new PCMConfigurationDataServer();
        public PCMNavigatorStructure Product { get; }
        public PCMNavigatorStructureObject Root { get; }
        public PCMNavigatorStructureObject Subnetwork { get; }
        public IPCMObjectType_v3 ObjectType { get; }
        public PCMNavigatorStructureObject Device { get; private set; }

        public static string PackageFolder
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../001_DRAVEVIOELVAVEXEMax2ConnPack/pack/bin")); }
        }

        /// <summary>What the installer writes: the logic tool's path, the package's folder and its manuals.</summary>
        public static void Install(string logicTool)
        {
            Registry.SetValue(LogicToolKey, "Path", logicTool);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Path.Combine(ConnPackKey, "1.0")))
            {
                key.SetValue("Path", PackageFolder);
                key.SetValue("ManualLocation", Path.GetFullPath(Path.Combine(PackageFolder, "../Manuals")) + Path.DirectorySeparatorChar);
            }
        }

        public Host(string dataLocation)
        {
            Kernel.PCMDataLocation = dataLocation;
            Kernel.AddServiceTool("SCLHandler", new PCMSCLHandler());
            Kernel.AddServiceTool("UMS", new PCMUserManagement());
            Kernel.AddServiceTool("ConfigurationDataServer", Cds);
            Product = (PCMNavigatorStructure)Kernel.Navigator.GetStructure(DataStructureType.Product);
            Root = Product.Add(Kernel, null, "Project", new PCMHostObjectType("Project", DataStructureObjectType.PCMStructure));
            Subnetwork = Product.Add(Kernel, Root, "IEC61850 Subnetwork", new PCMHostObjectType("IEC61850 Subnetwork", DataStructureObjectType.PCMStructure_Communication_Protocol_H));

            Assembly plugIn = Assembly.LoadFrom(Path.Combine(PackageFolder, "DRAVEVIO.ELVAVEX.EMax2ConnPack.dll"));
            ObjectType = (IPCMObjectType_v3)Activator.CreateInstance(plugIn.GetType("DRAVEVIO.ELVAVEX.EMax2ConnPack.EMax2ConnPack"));
            ObjectType.Initialize(Kernel);
        }

        /// <summary>A configured device of the plug-in's type under the subnetwork, with its address and key, in an Edition 2 project.</summary>
        public PCMNavigatorStructureObject AddDevice(string ip, string technicalKey)
        {
            SetProperty(Root, "SclVersion", "2007B");
            Device = Product.Add(Kernel, Subnetwork, technicalKey, ObjectType);
            SetProperty(Device, "IP", ip);
            SetProperty(Device, "SCLTechnicalKey", technicalKey);
            return Device;
        }

        /// <summary>
        /// What the host does when the user creates a device: the new object under the
        /// subnetwork, then the object type's create hook, whose wizard the message loop runs.
        /// </summary>
        public PCMNavigatorStructureObject CreateDevice(string caption)
        {
            Device = Product.Add(Kernel, Subnetwork, caption, ObjectType);
            ((IPCMStructureHooks)ObjectType).ObjectCreate(Subnetwork, Device, HookPhase.After);
            for (int i = 0; i < 10; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return Device;
        }

        /// <summary>
        /// A function object under the device, with its function block in the device's IED (the
        /// IED gets an application, task and program unit first if it has none).
        /// </summary>
        public PCMNavigatorStructureObject AddFunction(string name)
        {
            PCMNavigatorStructureObject function = Product.Add(Kernel, Device, name, new PCMHostObjectType("Function", DataStructureObjectType.DeviceFunction));
            IIED ied = Cds.GetRootIEDObject(Device);
            IApplication application = ied.Applications.FirstOrDefault() ?? ied.CreateApplication(Guid.NewGuid());
            ITask task = application.Tasks.FirstOrDefault() ?? application.CreateTask("Task");
            IProgramOrganizationalUnit pou = task.POUs.FirstOrDefault() ?? task.CreatePOU("POU");
            ((CDSProgramOrganizationalUnit)pou).AddFunctionBlock(name, function.GuidValue);
            return function;
        }

        /// <summary>What the host's SCL import does with a file chosen for the device.</summary>
        public void Import(string sclFile)
        {
            ((IPCMSCLHandler_v11)Kernel.GetServiceTool("SCLHandler")).ImportSCL(Device, sclFile, null);
        }

        /// <summary>The Custom Logic program opened by the host as a tool on the device.</summary>
        public iec61850 OpenTool()
        {
            iec61850 tool = new iec61850();
            tool.Initialize(Device);
            return tool;
        }

        public static void SetProperty(IPCMNavigatorStructureObject nso, string name, string value)
        {
            if (!nso.Dso.HasProperty(name))
                nso.Dso.CreatePropertySpec(new PropertySpec(name, typeof(string), "General", null), "General");
            nso.Dso.SetPropertyValue(name, value);
        }
    }
}
