/*
 * Builds a progress dialog for an operation after rejecting a null navigator object, token source
 * or operation. The host kernel's product version picks the branch. Any 2.x with minor 6, or
 * anything from 2.7 up, gets a PCMProgressDialog holding a new ProgressContext for the IED object.
 * Any other version, such as 2.5, throws an ArgumentException.
 */
using System;
using System.Threading;

using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;

using DRAVEVIO.PCM.PCMInterfaces;


namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Forms
{
    internal static class ProgressDialogFactory
    {
        public static IProgressDialog Create(IPCMNavigatorStructureObject iedNso, CancellationTokenSource cancellationTokenSource, Action operation)
        {
            Utils.ThrowIfNull(iedNso, nameof(iedNso));
            Utils.ThrowIfNull(cancellationTokenSource, nameof(cancellationTokenSource));
            Utils.ThrowIfNull(operation, nameof(operation));

            var productVersion = iedNso.Kernel.ProductVersion;
            // Any 2.6, whatever its build and revision.
            if (productVersion.Major == 2 && productVersion.Minor == 6)
            {
                return new PCMProgressDialog(cancellationTokenSource, operation) { Context = new ProgressContext(iedNso) };
            }
            if (productVersion >= new Version(2, 7))
            {
                return new PCMProgressDialog(cancellationTokenSource, operation) { Context = new ProgressContext(iedNso) };
            }
            throw Utils.Make<ArgumentException>("Unsupported PCMFrame version '{0}'.", productVersion);
        }
    }
}
