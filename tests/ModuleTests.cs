using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using Globals;
using TFTPClient;
using Xunit;

/// <summary>
/// Writing to and reading from the module over TFTP, as the transfer dialog calls the session,
/// against the module's stand-in (stubs/module/start) at 127.0.0.1.
/// </summary>
public class ModuleTests
{
    private static readonly string ModuleFolder = Environment.GetEnvironmentVariable("MODULE_DIR") ?? "/tmp/module";
    private static readonly IPAddress Module = IPAddress.Parse("127.0.0.1");

    /// <summary>The address of the first network card the dialog lists, as it binds to it.</summary>
    private static IPAddress Local()
    {
        NetworkInterface nic = NetworkUtils.GetAdapterList()[0];
        return NetworkUtils.GetIpAddress(nic);
    }

    private static TFTPSession Session()
    {
        return new TFTPSession { Timeout = 10 };
    }

    private static byte[] Content(int size)
    {
        byte[] data = new byte[size];
        new Random(size).NextBytes(data);
        return data;
    }

    [Fact]
    public void T7_WriteToIedLandsInTheModulesCidFile()
    {
        // Three full blocks and a short one; an exact multiple ends with an empty block.
        foreach (int size in new[] { 3 * 512 + 100, 2 * 512 })
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cid");
            File.WriteAllBytes(file, Content(size));
            Assert.True(Session().PutAsync(file, Local(), Module, new Progress<int>()).Result);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(ModuleFolder, "device.cid")));
        }
    }

    [Fact]
    public void T8_ReadFromIedFetchesTheModulesCidFile_AKindItDoesNotHoldFails()
    {
        byte[] device = Content(5 * 512 + 7);
        File.WriteAllBytes(Path.Combine(ModuleFolder, "device.cid"), device);
        string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cid");
        Assert.True(Session().GetAsync(local, "*.cid", Local(), Module, new Progress<int>()).Result);
        Assert.Equal(device, File.ReadAllBytes(local));

        File.Delete(Path.Combine(ModuleFolder, "device.iid"));
        Assert.False(Session().GetAsync(local + ".iid", "*.iid", Local(), Module).Result);
        Assert.False(Session().Get(local + ".iid", "*.iid", "127.0.0.1"));
    }
}
