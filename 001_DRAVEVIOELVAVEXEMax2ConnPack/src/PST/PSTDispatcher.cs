/*
 * Runs parameter read and write jobs without talking to a device. A read fills each description
 * with a value taken from its parameter's type data, and a write keeps the value it was given.
 * BeginSession creates a cancellation source that jobs need, so it must be called before any job.
 * Each read or write call starts a background task that reports every parameter through
 * ParameterJobStatusEvent and finishes with ParameterJobReadyEvent, both on the context captured
 * when the job started. StopParameterJob cancels the running job, and EndSession or Dispose drop
 * the source.
 */
#pragma warning disable 067

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.PST
{
    internal sealed class PSTDispatcher : IPCMParameterDispatcher_v14
    {
        public const IPCMParameterDispatcherInterfaceVersion InterfaceVersion = IPCMParameterDispatcherInterfaceVersion.V0400_11;

        private readonly IPCMNavigatorStructureObject _iedNso;
        /// <summary>
        /// Null outside a session. BeginSession creates it, StopParameterJob cancels it, and
        /// EndSession or Dispose dispose it and clear it.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private bool _disposed;

        public void Dispose()
        {
            // A second call returns at once, so Dispose and Exit can both run without disposing
            // the source twice.
            if (_disposed) { return; }
            if (_tokenSource != null)
            {
                _tokenSource.Dispose();
                _tokenSource = null;
            }
            _disposed = true;
        }


        #region Events

        /// <summary>
        /// The empty default handlers let the events be raised with no null check, even when nobody
        /// has subscribed.
        /// </summary>
        public event ParameterJobReadyEventHandler ParameterJobReadyEvent = (a, b) => { };

        public event ParameterJobStatusEventHandler ParameterJobStatusEvent = (a, b, c, e) => { };

        public event SettingGroupSelectionEventHandler SettingGroupChanged = () => { };

        #endregion


        // Ctor
        public PSTDispatcher(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        // IPCMParameterDispatcher
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject iedNso)
        {
            // Not using PST for UIs any longer...
            return new PCMVerbCollection();
        }


        // IPCMParameterDispatcher_v14
#pragma warning disable 612, 618
        public bool SilentMode { get; set; }
        public bool AllowReadFromIED { get { return true; } }
        public bool AllowWriteToIED { get { return true; } }

        /// <summary>
        /// This is always 0, because SettingGroupsInUse returns 0 and HasSettingGroups reports
        /// false.
        /// </summary>
        public int GetActiveSettingGroup(IPCMNavigatorStructureObject iedNso)
        {
            return SettingGroupsInUse();
        }

        public bool HasSettingGroups(IPCMNavigatorStructureObject iedNso) { return false; }
        public int SettingGroupsInUse() { return 0; }
        public bool HasFunctionSpecificSettingGroups() { return false; }

        public void BeginSession(IPCMNavigatorStructureObject iedNso)
        {
            // An existing source is kept. A source cancelled by StopParameterJob stays cancelled,
            // so later jobs end at once until EndSession clears it.
            if (_tokenSource == null)
            {
                _tokenSource = new CancellationTokenSource();
            }
        }

        public void RetryParameterJob() { }
        public void SkipParameterJob() { }

        private void _startParamTransfer(PCMParameterDescription[] descriptions, ParameterJobControl jobControl, IList<IEditedParameter> parameters, bool isWrite)
        {
            // The context is captured here, on the caller's thread, so the background task can
            // raise events back on that thread.
            var uiContext = new PCMSynchronizationContext();

            {
                _startParamTransferOffline(descriptions, parameters, uiContext, isWrite);
            }
        }

        /// <summary>
        /// The module is not connected: a read takes each value from the parameter's type data, a
        /// write keeps the value given. The job runs in the background and reports each parameter
        /// and its end on the captured context; a cancelled session ends it early.
        /// </summary>
        private void _startParamTransferOffline(PCMParameterDescription[] descriptions, IList<IEditedParameter> parameters, PCMSynchronizationContext uiContext, bool isWrite)
        {
            // The token is read from _tokenSource, so a session must already have been begun. It
            // is taken before the task starts, so the job keeps this session's token.
            var token = _getCancellationToken();
            System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < descriptions.Length; i++)
                {
                    // Cancellation is checked once before each parameter. A cancelled job reports
                    // ready with true and sends no further status.
                    if (token.IsCancellationRequested)
                    {
                        uiContext.Send(() => ParameterJobReadyEvent(this, true));
                        return;
                    }
                    var description = descriptions[i];
                    if (!isWrite)
                    {
                        // The index i pairs descriptions with parameters, so both must have the
                        // same length and order. On a read, TypeData must be a PSTTypeData.
                        description.Value = ((PSTTypeData)parameters[i].TypeData).GetRandomParamValue();
                    }
                    PCMUtils.LogInfo(_iedNso, "{0} {1} = {2}", isWrite ? "Write" : "Read", parameters[i].TypeData.NativeName, _formatValue(description, parameters[i]));
                    int index = i;
                    // Send waits until the handler has run, so status events arrive in order. The
                    // index is zero-based, and the total is descriptions.Length.
                    uiContext.Send(() => ParameterJobStatusEvent(this, description, index, descriptions.Length));
                }
                // False marks a job that ran through every parameter.
                uiContext.Send(() => ParameterJobReadyEvent(this, false));
            });
        }

        private static string _formatValue(PCMParameterDescription param, IEditedParameter pstParam)
        {
            // The doubled braces produce a composite format. For example, Format "F2" gives
            // "{0:F2}", so a value of 1.5 prints as "1.50", with the invariant culture's decimal
            // point.
            string valueFormat = string.Format("{{0:{0}}}", pstParam.TypeData.Format);
            return string.Format(CultureInfo.InvariantCulture, valueFormat, param.Value);
        }

        private CancellationToken _getCancellationToken()
        {
            return _tokenSource.Token;
        }

        public void StartParameterReadJob(PCMParameterDescription[] description, ParameterJobControl jobControl)
        {
            throw new InvalidOperationException("Deprecated method called.");
        }

        public void StartParameterReadJob(PCMParameterDescription[] descriptions, ParameterJobControl jobControl, IEditedParameter[] parameters)
        {
            _startParamTransfer(descriptions, jobControl, parameters, false);
        }

        public void StartParameterReadJob(PCMParameterDescription[] descriptions, ParameterJobControl jobControl, IEditedParameter[] parameters, bool isReadBack)
        {
            // isReadBack is ignored, so a read-back behaves like a plain read.
            StartParameterReadJob(descriptions, jobControl, parameters);
        }

        public void StartParameterWriteJob(PCMParameterDescription[] description, ParameterJobControl jobControl)
        {
            throw new InvalidOperationException("Deprecated method called.");
        }

        public void StartParameterWriteJob(PCMParameterDescription[] descriptions, ParameterJobControl jobControl, IEditedParameter[] parameters)
        {
            _startParamTransfer(descriptions, jobControl, parameters, true);
        }

        public void StopParameterJob()
        {
            // This only signals the token. The running task stops at its next parameter check.
            _tokenSource.Cancel();
        }

        public void EndSession()
        {
            // After this, a new job needs BeginSession again to get a token.
            _tokenSource.Dispose();
            _tokenSource = null;
        }

        public void Exit()
        {
            Dispose();
        }

    }
}
