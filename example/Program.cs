using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using IEC61850_Standalone;

namespace HostExample
{
    /// <summary>
    /// usage: HostExample.exe [import FILE] type | write-logic | write-plain | read-scl | write-scl FILE | tool | params
    ///        HostExample.exe create
    /// The device is "E1" at 127.0.0.1, where the module's stand-in answers.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Application.Run in the tool command needs the main thread to be in a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Host.Install(typeof(iec61850).Assembly.Location);
            // Path.Combine gives the pcmdata folder without a trailing separator, so one is
            // appended and the host gets a path that ends in a separator.
            Host host = new Host(Path.Combine(Path.GetTempPath(), "pcmdata") + Path.DirectorySeparatorChar);
            // "create" is tested before AddDevice, so that path never gets device E1 and works
            // only on the device the wizard makes.
            if (args.Length > 0 && args[0] == "create")
            {
                Create(host);
                return 0;
            }
            IPCMNavigatorStructureObject device = host.AddDevice("127.0.0.1", "E1");
            int next = 0;
            // The import prefix needs its FILE argument, so args { "import" } alone is not an
            // import. It leaves next at 0 and runs command "import", which ends as an unknown
            // command. For args { "import", "a.scl", "read-scl" }, the file is imported, next
            // becomes 2 and command is "read-scl".
            if (args.Length > 1 && args[0] == "import")
            {
                host.Import(args[1]);
                next = 2;
            }
            string command = args.Length > next ? args[next] : "type";
            IPCMObjectType_v3 type = host.ObjectType;
            switch (command)
            {
                case "type":
                    PrintType(type, device);
                    break;
                case "write-logic":
                case "write-plain":
                    // Picks a verb by position: 0 for write-logic, 1 for write-plain. This relies
                    // on the order GetVerbs returns and throws if fewer than two verbs come back.
                    type.GetVerbs(device)[command == "write-logic" ? 0 : 1].Invoke(device);
                    break;
                case "read-scl":
                    // ReadIEDSCL reports failure by returning null rather than throwing, hence the
                    // null test below.
                    FileInfo read = ((ISCLDispatcherBrokerWithIEDNso)type).GetDispatcher(device).ReadIEDSCL(device);
                    Console.WriteLine(read == null ? "read failed" : "read " + read.FullName + " (" + read.Length + " bytes)");
                    break;
                // The file to write is the argument right after the command, at args[next + 1], so
                // it must be present.
                case "write-scl":
                    ((ISCLDispatcherBrokerWithIEDNso)type).GetDispatcher(device).WriteIEDSCL(device, new FileInfo(args[next + 1]));
                    break;
                case "params":
                    PrintParameters(host);
                    break;
                case "tool":
                    // Application.Run blocks until the tool form closes, and only then does Main
                    // return 0.
                    Application.Run(host.OpenTool());
                    break;
                default:
                    Console.WriteLine("unknown command " + command);
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// For function objects FB1, Appl FB1 and Appl FB2: their parameters, their menu, and a
        /// read job and a write job through the parameter dispatcher.
        /// </summary>
        private static void PrintParameters(Host host)
        {
            // The base SynchronizationContext posts callbacks to the thread pool. Anything that
            // posts through SynchronizationContext.Current therefore runs off this thread, and so
            // can still run while this thread blocks in WaitOne below.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
            IPCMParameterTypeDataBroker_v2 parameters = (IPCMParameterTypeDataBroker_v2)host.ObjectType;
            // The device-level menu is tested for null here, but function menus are passed
            // straight to PrintMenu, which reads menu.Caption.
            Console.WriteLine("device " + host.Device.Caption + ": " + parameters.GetParameters(host.Device).Length + " parameters, menu " + (parameters.GetMenu(host.Device) == null ? "none" : "some"));
            foreach (string name in new[] { "FB1", "Appl FB1", "Appl FB2" })
            {
                IPCMNavigatorStructureObject function = host.AddFunction(name);
                IParameterTypeData[] definitions = parameters.GetParameters(function);
                Console.WriteLine(name + ":");
                foreach (IParameterTypeData definition in definitions)
                    Console.WriteLine("  parameter " + definition.NativeName + " (" + definition.Caption + ")");
                PrintMenu(parameters.GetMenu(function), "  ");

                // A new dispatcher is fetched for each function, and for the device rather than
                // the function, so the handlers below are attached once per dispatcher.
                IPCMParameterDispatcher dispatcher = ((IPCMParameterDispatcherBrokerWithIedNso)host.ObjectType).GetParameterDispatcher(host.Device);
                System.Threading.ManualResetEvent ready = new System.Threading.ManualResetEvent(false);
                // The job's index is used to look up definitions. This holds because values and
                // edited are built from definitions in the same order. For index 0 of 3 it prints
                // "job 1/3" with the first definition's NativeName.
                dispatcher.ParameterJobStatusEvent += (d, description, index, count) => Console.WriteLine("  job " + (index + 1) + "/" + count + ": " + definitions[index].NativeName + " = " + description.Value);
                // Setting the event is what releases the WaitOne calls below, whether the job
                // finished or was stopped.
                dispatcher.ParameterJobReadyEvent += (d, cancelled) => { Console.WriteLine("  job ready" + (cancelled ? " (stopped)" : "")); ready.Set(); };
                // One empty description per definition, parallel to definitions and edited.
                PCMParameterDescription[] values = definitions.Select(d => new PCMParameterDescription()).ToArray();
                IEditedParameter[] edited = definitions.Select(d => (IEditedParameter)new PCMEditedParameter(d)).ToArray();
                // Both jobs run inside one session, from BeginSession to the EndSession at the end
                // of the loop body.
                dispatcher.BeginSession(host.Device);
                dispatcher.StartParameterReadJob(values, new ParameterJobControl(), edited);
                ready.WaitOne();
                // A ManualResetEvent stays signalled once set. Without Reset, the second WaitOne
                // would return at once, before the write job is ready.
                ready.Reset();
                // The write job reuses the same values array that was handed to the read job.
                dispatcher.StartParameterWriteJob(values, new ParameterJobControl(), edited);
                ready.WaitOne();
                dispatcher.EndSession();
            }
        }

        /// <summary>A new device through the wizard, then what it holds; nothing when the wizard was cancelled.</summary>
        private static void Create(Host host)
        {
            IPCMNavigatorStructureObject device = host.CreateDevice("IED1");
            // IsDisposed marks a device that has been removed from the navigator tree, which is
            // the wizard-cancelled case.
            if (device.IsDisposed)
            {
                Console.WriteLine("cancelled: the device is gone from the tree");
                return;
            }
            // PropertyNames is reached through the concrete class. A property that was created but
            // never set prints with an empty value, since GetPropertyValue then gives null.
            foreach (string name in ((PCMDataStructureObject)device.Dso).PropertyNames)
            {
                object value = device.Dso.GetPropertyValue(name);
                // Byte-array values are shown as UTF-8 text, and every other value through its
                // ToString.
                Console.WriteLine(name + ": " + (value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value) : value));
            }
            Console.WriteLine("SclVersion: " + host.Root.Dso.GetPropertyValue("SclVersion"));
            IIED ied = host.Cds.GetRootIEDObject(device);
            // AllObjects lists the IED first, then each child followed by its own subtree, so the
            // output is in tree order.
            foreach (CDSObject item in ((CDSObject)ied).AllObjects())
                Console.WriteLine("CDS " + item.GetType().Name + ": " + item.Name);
            IPCMCDSTypeData typeData = ied.GetTypeDescriptor().TypeData;
            Console.WriteLine("device types: " + string.Join(", ", typeData.DeviceTypeEnums.Enums.Select(e => e.Value)));
            Console.WriteLine("housing types: " + string.Join(", ", typeData.HousingTypeEnums.Enums.Select(e => e.Value)));
            Console.WriteLine("connection types: " + string.Join(", ", typeData.ConnectionTypeEnums.Enums.Select(e => e.Value)));
            Console.WriteLine("function block types: " + typeData.FunctionBlockTypes.Count);
        }

        private static void PrintMenu(IParameterMenu menu, string indent)
        {
            // The linked parameter, when there is one, is appended after " -> ".
            Console.WriteLine(indent + "menu " + menu.Caption + (menu.LinkedParameter == null ? "" : " -> " + menu.LinkedParameter));
            // Each level adds two spaces. A menu "Main" with child "Sub", called with indent "  ",
            // prints "  menu Main" and then "    menu Sub".
            foreach (IParameterMenu child in menu.Menus)
                PrintMenu(child, indent + "  ");
        }

        private static void PrintType(IPCMObjectType_v3 type, IPCMNavigatorStructureObject device)
        {
            Console.WriteLine("caption: " + type.Caption);
            Console.WriteLine("name: " + type.Name);
            Console.WriteLine("description: " + type.Description);
            Console.WriteLine("group: " + type.Group);
            Console.WriteLine("icon: " + type.Icon.Width + "x" + type.Icon.Height);
            // Lists, for each of the three structures, the parent types under which this type's
            // objects are accepted.
            foreach (DataStructureType structure in new[] { DataStructureType.PCMStructure, DataStructureType.PCMStructureCommunication, DataStructureType.Product })
                Console.WriteLine("parents in " + structure + ": " + string.Join(", ", type.GetAcceptedParentsByType(structure)));
            Console.WriteLine("object tools: " + string.Join(", ", type.GetObjectTools(device)));
            // One line per port of each protocol, each with its default address.
            foreach (PCMProtocolDefinition_v2 protocol in ((IPCMCommunicationMode_v2)type).SupportedProtocols)
                foreach (PCMCommunicationPortDefinition_v2 port in protocol.Ports)
                    Console.WriteLine("protocol " + protocol.Name + ": " + port.Name + ", default " + port.AddressProperty + " " + port.DefaultAddress);
            ISCLCapabilityTypeData capability = ((ISCLCapabilityTypeDataBroker)type).GetSCLCapabiltyTypeData(device);
            Console.WriteLine("SCL editions: " + string.Join(", ", capability.GetSupportedSCLEditions(device)));
            ITransactionDispatcher transactions = ((IPCMTransactionDispatcherBroker)type).GetTransactionDispatcher(device);
            // String concatenation is evaluated left to right. The dispatcher is therefore called
            // in this order: begin read, begin write, commit, cancel.
            Console.WriteLine("read transaction: " + string.Join(", ", transactions.BeginReadTransaction(device)) + "; write transaction: "
                + string.Join(", ", transactions.BeginWriteTransaction(device)) + "; commit: " + transactions.Commit(device) + "; cancel: " + transactions.CancelTransaction(device));
            foreach (PCMDocumentVerb verb in ((IPCMDocumentViewer)type).GetDocumentVerbs(device))
                Console.WriteLine("document: " + verb.Caption + " -> " + verb.Path);
            // This is the verb order that write-logic and write-plain rely on when they pick index
            // 0 or 1.
            foreach (PCMVerb_v2 verb in type.GetVerbs(device))
                Console.WriteLine("verb: " + verb.Caption);
        }
    }
}
