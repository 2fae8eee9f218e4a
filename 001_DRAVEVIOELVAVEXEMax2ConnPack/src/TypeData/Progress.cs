/*
 * Base for progress reporters that raise ProgressChanged by posting to the synchronization context
 * captured at construction.
 */
using System;
using System.Threading;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData
{
    internal abstract class Progress<T> : IProgress<T>
    {
        protected const int MaxProgress = 100;
        readonly SynchronizationContext _context;

        #region IProgress<T> methods

        public abstract void Report(T value);

        /// <summary>
        /// Starting with an empty handler lets OnProgressChanged invoke the event without a null
        /// check.
        /// </summary>
        public event Action<T> ProgressChanged = i => { };
        #endregion

        protected Progress()
        {
            // When no context is current, a plain SynchronizationContext is used instead.
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        protected void OnProgressChanged(T value)
        {
            _context.Post(arg =>
            {
                ProgressChanged((T)arg);
            }, value);
        }
    }
}
