/*
 * Tests of device creation through a host. Each test builds a fresh Host, and Create answers the
 * wizard opened inside CreateDevice by way of Ui.Modal. The drive callback clicks through the
 * wizard pages and records page names. Exceptions thrown inside the wizard are held and rethrown
 * once CreateDevice has returned. The tests then check the device, its properties, its exported
 * SCL and the IED built from it, or, after cancelling or stopping, that no device remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using HostExample;
using Xunit;

/// <summary>P2 and P6: a new device through the wizard the host opens on it, and the IED it gets.</summary>
public class WizardTests
{
    private static Host Start()
    {
        // The program's assembly is installed before the host is built.
        Host.Install(typeof(IEC61850_Standalone.iec61850).Assembly.Location);
        return new Host(System.IO.Path.GetTempPath());
    }

    private static void Click(Form wizard, string button)
    {
        Ui.Find<Button>(wizard, button).PerformClick();
    }

    /// <summary>
    /// Creates a device and answers its wizard page by page; the pages seen are recorded. With
    /// stop, the progress dialog's Stop button is pressed as soon as it shows.
    /// </summary>
    private static PCMNavigatorStructureObject Create(Host host, Action<PCMConfigurationWizard, List<string>> drive, List<string> pages, bool stop = false)
    {
        PCMNavigatorStructureObject device = null;
        Exception failure = null;
        // The device is assigned only when CreateDevice returns, after the wizard has closed.
        Ui.Modal(() => device = host.CreateDevice("IED1"), f =>
        {
            // BeginInvoke queues the drive on the wizard's thread so the timer tick returns first;
            // the clicks then run inside the wizard's own message loop.
            if (f is PCMConfigurationWizard)
                f.BeginInvoke((Action)(() =>
                {
                    // Closing the wizard on failure lets CreateDevice return instead of waiting on
                    // it.
                    try { drive((PCMConfigurationWizard)f, pages); }
                    catch (Exception e) { failure = e; f.Close(); }
                }));
            else if (stop && f is DRAVEVIO.PCM.PCMUILibrary.ProgressDialog)
                Ui.Find<Button>(f, "_buttonStop").PerformClick();
        });
        // The wizard's exception is kept as the inner exception.
        if (failure != null)
            throw new Exception("The wizard failed.", failure);
        return device;
    }

    private static string Page(PCMConfigurationWizard wizard)
    {
        // The name of the page now shown.
        return wizard.Control.WizardPages[wizard.Control.SelectedIndex].Name;
    }

    [Fact]
    public void P2_FinishImportsTheEditionsIcdAndInitialisesTheIed()
    {
        Host host = Start();
        // Any 2.6 host is supported, whatever its build and revision.
        host.Kernel.ProductVersion = new Version(2, 6, 1, 0);
        List<string> pages = new List<string>();
        PCMNavigatorStructureObject device = Create(host, (wizard, seen) =>
        {
            seen.Add(Page(wizard));
            Click(wizard, "_buttonNext");
            seen.Add(Page(wizard));
            Ui.Find<TextBox>(wizard, "_ipAddress").Text = "127.0.0.1";
            Ui.Find<TextBox>(wizard, "_technicalKey").Text = "E1";
            Click(wizard, "_buttonNext");
            seen.Add(Page(wizard));
            ComboBox editions = Ui.Find<ComboBox>(wizard, "_iec61850VersionSelectionComboBox");
            // Going on with Edition 1, then back, and choosing Edition 2 checks that the later
            // choice is the one the finish page shows and the host applies.
            editions.SelectedItem = "Edition 1";
            Click(wizard, "_buttonNext");
            Click(wizard, "_buttonBack");
            editions.SelectedItem = "Edition 2";
            Click(wizard, "_buttonNext");
            seen.Add(Page(wizard));
            // The finish page's summary labels, joined with spaces.
            seen.Add(Ui.Find<Label>(wizard, "_technicalKeyField").Text + " " + Ui.Find<Label>(wizard, "_ipAddressField").Text + " " + Ui.Find<Label>(wizard, "_iec61850VersionInfoField").Text);
            Click(wizard, "_buttonFinish");
        }, pages);

        Assert.Equal(new[] { "_introPage", "_communicationPage", "_iec61850SelectionPage", "_finishPage", "E1 127.0.0.1 Edition 2" }, pages);
        Assert.False(device.IsDisposed);
        Assert.Equal("127.0.0.1", device.Dso.GetPropertyValue("IP"));
        Assert.Equal("E1", device.Dso.GetPropertyValue("SCLTechnicalKey"));
        // The SCL version is set on the host's root, not on the device; Edition 2 maps to version
        // 2007, revision B.
        Assert.Equal("2007B", host.Root.Dso.GetPropertyValue("SclVersion"));
        Assert.NotNull(device.Dso.GetPropertyValue("WizardState"));

        string exported = System.IO.Path.GetTempFileName();
        ((DRAVEVIO.PCM.SCLHandlerCommon.IPCMSCLHandler_v11)host.Kernel.GetServiceTool("SCLHandler")).ExportSCL(device, exported, null);
        Assert.Contains("version=\"2007\" revision=\"B\"", System.IO.File.ReadAllText(exported));

        // The new IED has one housing, one application with one task and one POU in it, and has
        // been stored.
        IIED ied = host.Cds.GetRootIEDObject(device);
        Assert.Single(((CDSIED)ied).Housings);
        ITask task = ied.Applications.Single().Tasks.Single();
        Assert.Single(task.POUs);
        Assert.True(host.Cds.StoreCount > 0);

        // P6: the type data the IED was built from.
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData typeData = ied.GetTypeDescriptor().TypeData;
        // The type data has one device type, one enum per housing type, a single Connection type
        // and no function block types.
        Assert.Single(typeData.DeviceTypeEnums.Enums);
        Assert.Equal(typeData.HousingTypes.Count, typeData.HousingTypeEnums.Enums.Length);
        Assert.Equal("Connection", typeData.ConnectionTypeEnums.Enums.Single().Value);
        Assert.Empty(typeData.FunctionBlockTypes);
    }

    [Fact]
    public void P2_CancelDeletesTheNewDevice()
    {
        // Cancels on the intro page (no Next) and two pages later; each run uses a fresh host.
        foreach (int nexts in new[] { 0, 2 })
        {
            Host host = Start();
            PCMNavigatorStructureObject device = Create(host, (wizard, seen) =>
            {
                for (int i = 0; i < nexts; i++)
                    Click(wizard, "_buttonNext");
                Click(wizard, "_buttonCancel");
            }, new List<string>());
            // Cancelling still returns the device object, which has been disposed and removed from
            // the subnetwork.
            Assert.True(device.IsDisposed);
            Assert.Empty(host.Subnetwork.Children);
        }

        // Stop pressed on the progress dialog before the IED is initialised.
        Host stopped = Start();
        PCMNavigatorStructureObject unfinished = Create(stopped, (wizard, seen) =>
        {
            // Three Next clicks reach the finish page; Finish opens the progress dialog, where
            // Create presses Stop.
            for (int i = 0; i < 3; i++)
                Click(wizard, "_buttonNext");
            Click(wizard, "_buttonFinish");
        }, new List<string>(), true);
        Assert.True(unfinished.IsDisposed);
        Assert.Empty(stopped.Subnetwork.Children);
    }
}
