/*
 * Checks the parameter support of the device type. The device itself has no parameters and no
 * menu. Each function object has three parameters and a menu whose leaves link to them. Read and
 * write jobs run through the parameter dispatcher and report each parameter, or end at once as
 * cancelled after a stop. RunJob turns each asynchronous job into a blocking call by waiting on an
 * event that the ready handler sets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using HostExample;
using Xunit;

/// <summary>P5: parameters and menus of function objects, and read and write jobs, as the host asks for them.</summary>
public class ParameterTests
{
    private static IEnumerable<IParameterMenu> Leaves(IParameterMenu menu)
    {
        // Recurses through submenus; a menu with no submenus is itself a leaf.
        return menu.Menus.Length == 0 ? new[] { menu } : menu.Menus.SelectMany(Leaves);
    }

    [Fact]
    public void P5_EachMenuLeafNamesADefinedParameter_OtherObjectsGetNone()
    {
        Host host = HostTests.Start();
        IPCMParameterTypeDataBroker_v2 broker = (IPCMParameterTypeDataBroker_v2)host.ObjectType;
        Assert.Empty(broker.GetParameters(host.Device));
        Assert.Null(broker.GetMenu(host.Device));
        // Each of the three function names gets its own object, parameters and menu.
        foreach (string name in new[] { "FB1", "Appl FB1", "Appl FB2" })
        {
            IPCMNavigatorStructureObject function = host.AddFunction(name);
            string[] defined = broker.GetParameters(function).Select(p => p.NativeName).ToArray();
            Assert.Equal(3, defined.Length);
            IParameterMenu menu = broker.GetMenu(function);
            Assert.Equal(name, menu.Caption);
            Assert.All(Leaves(menu), leaf => Assert.Contains(leaf.LinkedParameter, defined));
        }
    }

    /// <summary>Runs one job as the host does and waits for its end; gives the statuses and whether it was stopped.</summary>
    private static bool RunJob(IPCMParameterDispatcher dispatcher, bool write, PCMParameterDescription[] values, IParameterTypeData[] definitions, List<int> statuses)
    {
        // The status handler records the index of each parameter reported. The ready handler
        // stores the cancelled flag and releases the wait.
        bool stopped = false;
        ManualResetEvent ready = new ManualResetEvent(false);
        ParameterJobStatusEventHandler status = (d, description, index, count) => statuses.Add(index);
        ParameterJobReadyEventHandler end = (d, cancelled) => { stopped = cancelled; ready.Set(); };
        dispatcher.ParameterJobStatusEvent += status;
        dispatcher.ParameterJobReadyEvent += end;
        // Each definition is wrapped as an edited parameter, as the job calls need.
        IEditedParameter[] edited = definitions.Select(p => (IEditedParameter)new PCMEditedParameter(p)).ToArray();
        if (write)
            dispatcher.StartParameterWriteJob(values, new ParameterJobControl(), edited);
        else
            dispatcher.StartParameterReadJob(values, new ParameterJobControl(), edited);
        // Fails the test if the job does not end within 10 seconds.
        Assert.True(ready.WaitOne(10000));
        // Handlers are removed so a later job on the same dispatcher does not add to this list.
        dispatcher.ParameterJobStatusEvent -= status;
        dispatcher.ParameterJobReadyEvent -= end;
        return stopped;
    }

    [Fact]
    public void P5_ReadAndWriteJobsReportEachParameter_AStoppedSessionEndsTheJob()
    {
        // A plain SynchronizationContext is installed, so any callback posted to the current
        // context runs on the thread pool instead of needing a message loop that this test never
        // runs.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        Host host = HostTests.Start();
        IPCMNavigatorStructureObject function = host.AddFunction("Appl FB1");
        IParameterTypeData[] definitions = ((IPCMParameterTypeDataBroker_v2)host.ObjectType).GetParameters(function);
        IPCMParameterDispatcher dispatcher = ((IPCMParameterDispatcherBrokerWithIedNso)host.ObjectType).GetParameterDispatcher(host.Device);
        // The session opens before any job and closes after the last one.
        dispatcher.BeginSession(host.Device);

        PCMParameterDescription[] values = definitions.Select(p => new PCMParameterDescription()).ToArray();
        List<int> statuses = new List<int>();
        Assert.False(RunJob(dispatcher, false, values, definitions, statuses));
        // A read reports indexes 0, 1 and 2 in order, one per parameter.
        Assert.Equal(new[] { 0, 1, 2 }, statuses);
        Assert.All(values, v => Assert.NotNull(v.Value));
        double timeout = (double)values[0].Value;
        // The first value read is a double from 10 to 60000.
        Assert.InRange(timeout, 10, 60000);

        values[0].Value = 250.0;
        statuses.Clear();
        Assert.False(RunJob(dispatcher, true, values, definitions, statuses));
        Assert.Equal(3, statuses.Count);
        // Writing 250.0 reports all three parameters and leaves the value as given.
        Assert.Equal(250.0, values[0].Value);

        // After a stop, the next job ends as cancelled with no status reports and no values filled
        // in.
        dispatcher.StopParameterJob();
        PCMParameterDescription[] unread = definitions.Select(p => new PCMParameterDescription()).ToArray();
        statuses.Clear();
        Assert.True(RunJob(dispatcher, false, unread, definitions, statuses));
        Assert.Empty(statuses);
        Assert.All(unread, v => Assert.Null(v.Value));
        dispatcher.EndSession();
    }
}
