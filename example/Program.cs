using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using IEC61850_Standalone;

namespace HostExample
{
    /// <summary>
    /// usage: HostExample.exe [import FILE] type | write-logic | write-plain | read-scl | write-scl FILE | tool | params
    /// The device is "E1" at 127.0.0.1, where the module's stand-in answers.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            Host.Install(typeof(iec61850).Assembly.Location);
            Host host = new Host(Path.Combine(Path.GetTempPath(), "pcmdata") + Path.DirectorySeparatorChar);
            IPCMNavigatorStructureObject device = host.AddDevice("127.0.0.1", "E1");
            int next = 0;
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
                    type.GetVerbs(device)[command == "write-logic" ? 0 : 1].Invoke(device);
                    break;
                case "read-scl":
                    FileInfo read = ((ISCLDispatcherBrokerWithIEDNso)type).GetDispatcher(device).ReadIEDSCL(device);
                    Console.WriteLine(read == null ? "read failed" : "read " + read.FullName + " (" + read.Length + " bytes)");
                    break;
                case "write-scl":
                    ((ISCLDispatcherBrokerWithIEDNso)type).GetDispatcher(device).WriteIEDSCL(device, new FileInfo(args[next + 1]));
                    break;
                case "params":
                    PrintParameters(host);
                    break;
                case "tool":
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
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
            IPCMParameterTypeDataBroker_v2 parameters = (IPCMParameterTypeDataBroker_v2)host.ObjectType;
            Console.WriteLine("device " + host.Device.Caption + ": " + parameters.GetParameters(host.Device).Length + " parameters, menu " + (parameters.GetMenu(host.Device) == null ? "none" : "some"));
            foreach (string name in new[] { "FB1", "Appl FB1", "Appl FB2" })
            {
                IPCMNavigatorStructureObject function = host.AddFunction(name);
                IParameterTypeData[] definitions = parameters.GetParameters(function);
                Console.WriteLine(name + ":");
                foreach (IParameterTypeData definition in definitions)
                    Console.WriteLine("  parameter " + definition.NativeName + " (" + definition.Caption + ")");
                PrintMenu(parameters.GetMenu(function), "  ");

                IPCMParameterDispatcher dispatcher = ((IPCMParameterDispatcherBrokerWithIedNso)host.ObjectType).GetParameterDispatcher(host.Device);
                System.Threading.ManualResetEvent ready = new System.Threading.ManualResetEvent(false);
                dispatcher.ParameterJobStatusEvent += (d, description, index, count) => Console.WriteLine("  job " + (index + 1) + "/" + count + ": " + definitions[index].NativeName + " = " + description.Value);
                dispatcher.ParameterJobReadyEvent += (d, cancelled) => { Console.WriteLine("  job ready" + (cancelled ? " (stopped)" : "")); ready.Set(); };
                PCMParameterDescription[] values = definitions.Select(d => new PCMParameterDescription()).ToArray();
                IEditedParameter[] edited = definitions.Select(d => (IEditedParameter)new PCMEditedParameter(d)).ToArray();
                dispatcher.BeginSession(host.Device);
                dispatcher.StartParameterReadJob(values, new ParameterJobControl(), edited);
                ready.WaitOne();
                ready.Reset();
                dispatcher.StartParameterWriteJob(values, new ParameterJobControl(), edited);
                ready.WaitOne();
                dispatcher.EndSession();
            }
        }

        private static void PrintMenu(IParameterMenu menu, string indent)
        {
            Console.WriteLine(indent + "menu " + menu.Caption + (menu.LinkedParameter == null ? "" : " -> " + menu.LinkedParameter));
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
            foreach (DataStructureType structure in new[] { DataStructureType.PCMStructure, DataStructureType.PCMStructureCommunication, DataStructureType.Product })
                Console.WriteLine("parents in " + structure + ": " + string.Join(", ", type.GetAcceptedParentsByType(structure)));
            Console.WriteLine("object tools: " + string.Join(", ", type.GetObjectTools(device)));
            foreach (PCMProtocolDefinition_v2 protocol in ((IPCMCommunicationMode_v2)type).SupportedProtocols)
                foreach (PCMCommunicationPortDefinition_v2 port in protocol.Ports)
                    Console.WriteLine("protocol " + protocol.Name + ": " + port.Name + ", default " + port.AddressProperty + " " + port.DefaultAddress);
            ISCLCapabilityTypeData capability = ((ISCLCapabilityTypeDataBroker)type).GetSCLCapabiltyTypeData(device);
            Console.WriteLine("SCL editions: " + string.Join(", ", capability.GetSupportedSCLEditions(device)));
            ITransactionDispatcher transactions = ((IPCMTransactionDispatcherBroker)type).GetTransactionDispatcher(device);
            Console.WriteLine("read transaction: " + string.Join(", ", transactions.BeginReadTransaction(device)) + "; write transaction: "
                + string.Join(", ", transactions.BeginWriteTransaction(device)) + "; commit: " + transactions.Commit(device) + "; cancel: " + transactions.CancelTransaction(device));
            foreach (PCMDocumentVerb verb in ((IPCMDocumentViewer)type).GetDocumentVerbs(device))
                Console.WriteLine("document: " + verb.Caption + " -> " + verb.Path);
            foreach (PCMVerb_v2 verb in type.GetVerbs(device))
                Console.WriteLine("verb: " + verb.Caption);
        }
    }
}
