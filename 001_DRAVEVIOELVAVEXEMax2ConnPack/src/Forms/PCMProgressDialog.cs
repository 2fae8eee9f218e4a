/*
 * Wraps a ProgressDialog so that a caller-supplied operation runs on a background task while the
 * dialog is open. Showing the dialog starts a one-second delayed task, then the operation, then a
 * final continuation. That continuation records any exception, disposes the progress context and
 * sets the dialog result on the UI thread. Pressing the dialog's stop button cancels the shared
 * token source, which skips an operation that has not yet started and ends in a Cancel result.
 * Title, Status and Progress updates go through a PCMSynchronizationContext created with the
 * dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMUILibrary;
using Control = System.Windows.Forms.Control;
using DialogResult = System.Windows.Forms.DialogResult;
using Form = System.Windows.Forms.Form;
using FormStartPosition = System.Windows.Forms.FormStartPosition;
using Icon = System.Drawing.Icon;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Forms
{
    internal class PCMProgressDialog : IProgressDialog
    {
        /// <summary>
        /// Milliseconds waited after the dialog is shown before the operation starts.
        /// </summary>
        private const int TASK_DELAY = 1000;

        private readonly ProgressDialog _progressDialog;
        private readonly CancellationTokenSource _tokenSource;
        private readonly Action _operation;
        private readonly PCMSynchronizationContext _uiContext;
        private ProgressContext _context;

        public PCMProgressDialog(CancellationTokenSource cancellationTokenSource, Action operation)
        {
            Utils.ThrowIfNull(cancellationTokenSource, nameof(cancellationTokenSource));
            Utils.ThrowIfNull(operation, nameof(operation));
            _tokenSource = cancellationTokenSource;
            _operation = operation;
            _uiContext = new PCMSynchronizationContext();
            _progressDialog = new ProgressDialog
            {
                StopButtonLabel = "Cancel",
                Picture = CommonIconType.Running,
                ProgressInformationVisible = false,
                Icon = new Icon(PCMUtils.GetFileLocation("PCM.ico"))
            };

            _progressDialog.Shown += _progressDialog_Shown;
            _progressDialog.OperationStopped += _progressDialog_OperationStopped;
        }

        void _progressDialog_OperationStopped(ProgressDialog senderDialog)
        {
            _tokenSource.Cancel();
        }

        void _progressDialog_Shown(object sender, EventArgs e)
        {
            // The operation continuation carries the token, so a cancel before it starts leaves it
            // Canceled without running. The last continuation has no token, so it runs in every
            // case, including fault and cancel.
            Utils.CreateDelayedTask(TASK_DELAY, _tokenSource.Token)
                .ContinueWith(t => _operation(), _tokenSource.Token)
                .ContinueWith(t =>
					{
						// Here t is the operation continuation, so this holds the
						// AggregateException thrown by the operation, or null when it did not
						// fault.
						Exception = t.Exception;
						if (Context != null)
						{
							// Disposed and cleared through the Context setter, which also unhooks
							// the ProgressChanged handler.
							Context.Dispose();
							Context = null;
						}
						// The dialog result is set through Invoke so that it runs on the dialog's
						// thread. Only RanToCompletion gives OK; a faulted or cancelled operation
						// gives Cancel, which ShowDialog reports as false.
						_progressDialog.Invoke(new MethodInvoker(() => _progressDialog.DialogResult = t.Status == TaskStatus.RanToCompletion ? DialogResult.OK : DialogResult.Cancel));
					}
                );
        }

        public Exception Exception { get; private set; }

        public Form ParentForm
        {
            get { return _progressDialog.Owner; }
            set { _progressDialog.Owner = value; }
        }

        public string Status
        {
            get => _progressDialog.Description;
            set => _uiContext.Post(() => _progressDialog.Description = value);
        }

        public int Progress
        {
            get => _progressDialog.CurrentValue;
            set => _uiContext.Send(() => _progressDialog.CurrentValue = value);
        }

        public WindowStartupLocation WindowStartupLocation
        {
            get { return _toWindowStartPosition(_progressDialog.StartPosition); }
            set { _progressDialog.StartPosition = _toFormStartPosition(value); }
        }

        private static FormStartPosition _toFormStartPosition(WindowStartupLocation location)
        {
            switch (location)
            {
                case WindowStartupLocation.Manual:
                    return FormStartPosition.Manual;
                case WindowStartupLocation.CenterScreen:
                    return FormStartPosition.CenterScreen;
                case WindowStartupLocation.CenterOwner:
                    return FormStartPosition.CenterParent;
                default:
                    throw new ArgumentOutOfRangeException(nameof(location));
            }
        }

        private static WindowStartupLocation _toWindowStartPosition(FormStartPosition position)
        {
            switch (position)
            {
                case FormStartPosition.Manual:
                    return WindowStartupLocation.Manual;
                case FormStartPosition.CenterScreen:
                    return WindowStartupLocation.CenterScreen;
                // The mapping does not round-trip: WindowsDefaultLocation, WindowsDefaultBounds
                // and CenterParent all read back as CenterOwner, and setting CenterOwner stores
                // CenterParent.
                case FormStartPosition.WindowsDefaultLocation:
                case FormStartPosition.WindowsDefaultBounds:
                case FormStartPosition.CenterParent:
                    return WindowStartupLocation.CenterOwner;
                default:
                    throw new ArgumentOutOfRangeException(nameof(position));
            }
        }

        public string Title
        {
            get { return _progressDialog.Title; }
            set
            {
                // A null title is stored as an empty string.
                if (value == null)
                    value = String.Empty;

                _uiContext.Send(() => _progressDialog.Title = value);
            }
        }

        public ProgressContext Context
        {
            get { return _context; }
            set
            {
                // The handler is detached from the old context before the context is replaced, so
                // at most one context drives the bar. Assigning null only detaches it.
                if (_context != null)
                    _context.ProgressChanged -= _progressChanged;

                _context = value;

                if (_context != null)
                    _context.ProgressChanged += _progressChanged;
            }
        }

        private void _progressChanged(int progress)
        {
            _progressDialog.CurrentValue = progress;
        }

        public IProgress<int> GetProgress<TProgressReporter>()
        {
            // Returns null when no Context is set, so callers check the result before reporting.
            if (Context != null)
                return Context.Progress<TProgressReporter>();
            return null;
        }

        public bool ShowDialog()
        {
            // Blocks until the continuation sets a result, and returns true only when the
            // operation ran to completion.
            return _progressDialog.ShowDialog() == DialogResult.OK;
        }
    }
}
