using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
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

    private class Percentages : IProgress<int>
    {
        public readonly List<int> Seen = new List<int>();
        public void Report(int value) { Seen.Add(value); }
    }

    /// <summary>
    /// A module at another loopback address whose first ACK gets lost: it sends block 1 twice,
    /// then the short block 2.
    /// </summary>
    private static Task LostAck(IPAddress address, byte[] content)
    {
        UdpClient listener = new UdpClient(new IPEndPoint(address, 69));
        return Task.Run(() =>
        {
            using (listener)
            using (UdpClient transfer = new UdpClient(new IPEndPoint(address, 0)))
            {
                IPEndPoint client = null;
                listener.Receive(ref client);
                transfer.Client.ReceiveTimeout = 5000;
                foreach (int block in new[] { 1, 1, 2 })
                {
                    byte[] data = content.Skip((block - 1) * 512).Take(512).ToArray();
                    transfer.Send(new byte[] { 0, 3, 0, (byte)block }.Concat(data).ToArray(), data.Length + 4, client);
                    transfer.Receive(ref client);
                }
            }
        });
    }

    [Fact]
    public void T8_ReadFromIedFetchesTheModulesCidFile_AKindItDoesNotHoldFails()
    {
        byte[] device = Content(5 * 512 + 7);
        File.WriteAllBytes(Path.Combine(ModuleFolder, "device.cid"), device);
        string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cid");
        Percentages progress = new Percentages();
        Assert.True(Session().GetAsync(local, "*.cid", Local(), Module, progress).Result);
        Assert.Equal(device, File.ReadAllBytes(local));
        Assert.Equal(100, progress.Seen.Last());

        // A block sent again is written once.
        IPAddress lossy = IPAddress.Parse("127.0.0.2");
        byte[] short2 = Content(512 + 10);
        Task module = LostAck(lossy, short2);
        Assert.True(Session().Get(local, "device.cid", lossy.ToString()));
        module.Wait();
        Assert.Equal(short2, File.ReadAllBytes(local));
        module = LostAck(lossy, short2);
        Assert.True(Session().GetAsync(local, "device.cid", Local(), lossy).Result);
        module.Wait();
        Assert.Equal(short2, File.ReadAllBytes(local));

        File.Delete(Path.Combine(ModuleFolder, "device.iid"));
        Assert.False(Session().GetAsync(local + ".iid", "*.iid", Local(), Module).Result);
        Assert.False(Session().Get(local + ".iid", "*.iid", "127.0.0.1"));
    }
}
