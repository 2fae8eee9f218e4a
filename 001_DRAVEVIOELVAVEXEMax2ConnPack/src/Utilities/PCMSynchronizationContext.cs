/*
 * Captures the creating thread's SynchronizationContext and later runs actions on it. Post queues
 * the action without waiting, and Send blocks until the action has run. It must be constructed on
 * the thread whose context is wanted.
 */
using System;
using System.Threading;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    public class PCMSynchronizationContext
    {
        private readonly SynchronizationContext _current;

        public PCMSynchronizationContext()
        {
            // This is null on threads without a context, and Post or Send then fail on the null
            // field.
            _current = SynchronizationContext.Current;
        }

        public void Post(Action action)
        {
            Utils.ThrowIfNull(action, nameof(action));
            _current.Post(obj => action(), null);
        }

        public void Send(Action action)
        {
            Utils.ThrowIfNull(action, nameof(action));
            _current.Send(obj => action(), null);
        }
    }
}
