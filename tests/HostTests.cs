/*
 * Joins the plug-in to the host example and checks what the host sees. This covers the device
 * type's names, accepted parents, tools, port, SCL editions and document verbs. It also covers the
 * two write verbs that export the device's file and launch the logic tool, the SCL dispatcher
 * reading and writing files in the module's folder, and the tool opened on a device. Start
 * installs the tool path, creates a Host on a fresh temp folder and adds one device, which each
 * test then reaches as host.Device.
 */
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using HostExample;
using IEC61850_Standalone;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The plug-in as the host joins it (through the host example): the device type, the
/// write-to-IED verbs, the SCL dispatcher against the module's stand-in, the tool on a device.
/// </summary>
public class HostTests
{
    /// <summary>
    /// Folder where the module keeps device.cid and device.iid; the MODULE_DIR variable overrides
    /// the default.
    /// </summary>
    private static readonly string ModuleFolder = Environment.GetEnvironmentVariable("MODULE_DIR") ?? "/tmp/module";

    /// <summary>
    /// logicTool is the program the write verbs launch; null means the tool's own assembly. The
    /// Host's folder is new per call and ends in a directory separator.
    /// </summary>
    internal static Host Start(string logicTool = null)
    {
        Host.Install(logicTool ?? typeof(iec61850).Assembly.Location);
        Host host = new Host(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar);
        host.AddDevice("127.0.0.1", "E1");
        return host;
    }

    [Fact]
    public void P1_DeviceTypeAnswersTheHost()
    {
        Host host = Start();
        IPCMObjectType_v3 type = host.ObjectType;
        Assert.Equal("Ekip Com IEC61850", type.Caption);
        Assert.Equal("EMax2_IED", type.Name);
        // The type is accepted only under a communication protocol, and under no product.
        Assert.Equal(new[] { DataStructureObjectType.PCMStructure_Communication_Protocol_H }, type.GetAcceptedParentsByType(DataStructureType.PCMStructureCommunication));
        Assert.Empty(type.GetAcceptedParentsByType(DataStructureType.Product));
        Assert.Equal(new[] { "CMTFor61850", "IedUmConfigurationTool" }, type.GetObjectTools(host.Device));
        PCMCommunicationPortDefinition_v2 port = ((IPCMCommunicationMode_v2)type).SupportedProtocols.Single().Ports.Single();
        Assert.Equal("127.0.0.1", port.DefaultAddress);
        // SCL editions 1 and 2 are offered.
        Assert.Equal(new[] { "1", "2" }, ((ISCLCapabilityTypeDataBroker)type).GetSCLCapabiltyTypeData(host.Device).GetSupportedSCLEditions(host.Device));
        Assert.True(((IPCMTransactionDispatcherBroker)type).GetTransactionDispatcher(host.Device).Commit(host.Device));
        // Every document verb points at a PDF.
        Assert.All(((IPCMDocumentViewer)type).GetDocumentVerbs(host.Device), v => Assert.EndsWith(".pdf", v.Path));
        Assert.Equal(16, type.Icon.Width);
    }

    [Fact]
    public void P3_WriteVerbsExportTheDeviceAndStartTheLogicTool()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string recorder = Path.Combine(folder, "record.sh");
        // The script writes each argument it gets on its own line into args.txt beside itself,
        // showing how a verb called the logic tool.
        File.WriteAllText(recorder, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
        // The script must be executable for a verb to run it.
        Syscall("chmod", "+x " + recorder);
        Host host = Start(recorder);
        host.Import(Ui.Copy("Formulas.cid"));

        PCMVerbCollection verbs = host.ObjectType.GetVerbs(host.Device);
        Assert.Equal(new[] { "Write to IED via CMT (including Logic Setup Tool) ...", "Write to IED via CMT (excluding Logic Setup Tool) ..." }, verbs.Select(v => v.Caption));
        verbs[0].Invoke(host.Device);
        // The first verb exports the device to the temp folder as its name plus "_.cid", then
        // passes that path and the device address.
        string exported = Path.GetTempPath() + "E1_.cid";
        Assert.Equal(new[] { exported, "127.0.0.1" }, File.ReadAllLines(Path.Combine(folder, "args.txt")));
        // The exported file equals the imported one, character for character.
        Assert.Equal(File.ReadAllText(Ui.Copy("Formulas.cid")), File.ReadAllText(exported));
        verbs[1].Invoke(host.Device);
        // The second verb exports an .iid instead.
        Assert.Equal(Path.GetTempPath() + "E1_.iid", File.ReadAllLines(Path.Combine(folder, "args.txt"))[0]);

        // args.txt is deleted first, so its absence afterwards proves the tool was not started.
        File.Delete(Path.Combine(folder, "args.txt"));
        // With the Path value gone from the product's registry key, the verb launches nothing.
        Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DRAVEVIO\Products\IEC61850", true).DeleteValue("Path");
        verbs[0].Invoke(host.Device);
        Assert.False(File.Exists(Path.Combine(folder, "args.txt")));
    }

    private static void Syscall(string program, string arguments)
    {
        // Waits for chmod to finish before the verb runs the script.
        System.Diagnostics.Process.Start(program, arguments).WaitForExit();
    }

    [Fact]
    public void P4_SclDispatcherReadsTheModulesCidAfterTheOtherAttemptsAndWritesIt()
    {
        Host host = Start();
        ISCLDispatcher dispatcher = ((ISCLDispatcherBrokerWithIEDNso)host.ObjectType).GetDispatcher(host.Device);
        File.Delete(Path.Combine(ModuleFolder, "device.iid"));
        File.Delete(Path.Combine(ModuleFolder, "device.cid"));
        // With neither file in the module folder, the read gives null.
        Assert.Null(dispatcher.ReadIEDSCL(host.Device));

        dispatcher.WriteIEDSCL(host.Device, new FileInfo(Ui.Copy("Formulas.cid")));
        // The write lands as device.cid, byte for byte.
        Assert.Equal(File.ReadAllBytes(Ui.Copy("Formulas.cid")), File.ReadAllBytes(Path.Combine(ModuleFolder, "device.cid")));
        FileInfo read = dispatcher.ReadIEDSCL(host.Device);
        Assert.Equal(".cid", read.Extension);
        Assert.Equal(File.ReadAllBytes(Ui.Copy("Formulas.cid")), File.ReadAllBytes(read.FullName));

        File.Copy(Ui.Copy("Single.iid"), Path.Combine(ModuleFolder, "device.iid"));
        // With both files present, the read returns the .iid, so .iid is tried before .cid.
        read = dispatcher.ReadIEDSCL(host.Device);
        Assert.Equal(".iid", read.Extension);
        Assert.Equal(File.ReadAllBytes(Ui.Copy("Single.iid")), File.ReadAllBytes(read.FullName));

        // The module cannot store the file: the write fails and says so.
        string deviceCid = Path.Combine(ModuleFolder, "device.cid");
        File.Delete(deviceCid);
        // A directory under the file's name means the module cannot store the file.
        Directory.CreateDirectory(deviceCid);
        // finally removes the directory even if the assert fails, so the folder stays usable for
        // later tests.
        try { Assert.ThrowsAny<Exception>(() => dispatcher.WriteIEDSCL(host.Device, new FileInfo(Ui.Copy("Formulas.cid")))); }
        finally { Directory.Delete(deviceCid); }
    }

    [Fact]
    public void T9_HostOpensTheToolOnTheDevicesFile()
    {
        Host host = Start();
        host.Import(Ui.Copy("Formulas.cid"));
        iec61850 tool = host.OpenTool();
        tool.Show();
        // The expected path uses a backslash, so the disk check swaps it for '/' on this platform.
        string exported = host.Kernel.PCMDataLocation + "EMax2\\E1.cid";
        Assert.Equal(exported, Ui.Viewer(tool).Filename);
        Assert.True(File.Exists(exported.Replace('\\', '/')));
        Assert.Contains("( LI000 AND LNI001 ) -> (Temporary 1)", Ui.Readable(tool).Lines);
        // The tool opened from the host has the same ten-item first menu as the standalone window.
        Assert.Equal(10, tool.Menu.MenuItems[0].MenuItems.Count);
        tool.Close();
    }
}
