/*
 * Merges two progress streams into one percentage. The constructor rejects a null navigator object
 * but does not keep it, then subscribes to two DispatcherProgress instances. Progress<T> hands the
 * CDS reporter to callers typed CDSTypeData and the wizard reporter to callers typed Wizard. Each
 * report stores that reporter's latest value and raises ProgressChanged with the mean of both
 * values, capped at 100. Dispose detaches both handlers.
 */
using System;

using DRAVEVIO.ELVAVEX.EMax2ConnPack.CDS;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;

using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Forms
{
    public sealed class ProgressContext : IDisposable
    {
        /// <summary>
        /// The empty delegate lets OnProgressChanged invoke the event without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action<int> ProgressChanged = delegate {  };

        /// <summary>
        /// The overall progress is split into two equal shares, one per updater.
        /// </summary>
        private const int NUMBER_OF_PROGRESS_UPDATERS = 2;
        private const int MAX_PROGRESS = 100;

        private readonly DispatcherProgress _cdsProgress;
        /// <summary>
        /// Each reporter's latest value starts at 0, so one reporter alone at 100 shows as 50.
        /// </summary>
        private int _cdsPercentage;
        private readonly DispatcherProgress _wizardProgress;
        private int _wizardPercentage;

        public ProgressContext(IPCMNavigatorStructureObject iedNso)
        {
            Utils.ThrowIfNull(iedNso, nameof(iedNso));

            //We need to split the progress (2 components, each 50% )
            _cdsProgress = new DispatcherProgress();
            _cdsProgress.ProgressChanged += _cdsProgressChanged;

            _wizardProgress = new DispatcherProgress();
            _wizardProgress.ProgressChanged += _wizardProgressChanged;
        }

        public void Dispose()
        {
            _wizardProgress.ProgressChanged -= _wizardProgressChanged;
            _cdsProgress.ProgressChanged -= _cdsProgressChanged;
        }

        /// <summary>
        /// Only the exact types CDSTypeData and Wizard match; any other type argument gets null
        /// rather than a reporter.
        /// </summary>
        public IProgress<int> Progress<TDispatcher>()
        {
            var type = typeof(TDispatcher);
            if (type == typeof(CDSTypeData))
            {
                return _cdsProgress;
            }
            if (type == typeof(Wizard))
            {
                return _wizardProgress;
            }
            return null;
        }

        private void _wizardProgressChanged(int progress)
        {
                _wizardPercentage = progress;
                OnProgressChanged();

        }

        private void _cdsProgressChanged(int progress)
        {
                _cdsPercentage = progress;
                OnProgressChanged();
        }

        private void OnProgressChanged()
        {
            // With both at 100 the result is 200 / 2.0, that is 100.
            double wholeN = (_cdsPercentage + _wizardPercentage) / (double)NUMBER_OF_PROGRESS_UPDATERS;
            // For example, CDS at 100 and wizard at 0 gives 50.0 before conversion; the cap only
            // matters if the reports add up to more than 200.
            int percentage = Math.Min(Utils.ConvertTo<int>(wholeN), MAX_PROGRESS);

            ProgressChanged(percentage);
        }
    }
}
