using System;
using System.Threading;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData
{
    /// <summary>
    /// Thread safe progress reporter limited to the maximum progress.
    /// </summary>
    internal class DispatcherProgress : Progress<int>
    {
        #region IProgress<int> methods

        public override void Report(int value)
        {
            // Clamps only the upper bound: 150 reports 100, and negative values pass through
            // unchanged.
            int progress = Math.Min(value, MaxProgress);
            OnProgressChanged(progress);
        }
        #endregion
    }
}
