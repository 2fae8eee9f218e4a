/*
 * Base for type data that captures the wizard's cancellation token once at construction, using
 * CancellationToken.None when Wizard.Token is null.
 */
using System.Threading;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.ConfigurationWizard;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData
{
    internal abstract class CancellableTypeData
    {
        protected CancellableTypeData()
        {
            CancellationToken? token = Wizard.Token;
            Token = token != null ? token.Value : CancellationToken.None;
        }

        protected CancellationToken Token { get; private set; }
    }
}
