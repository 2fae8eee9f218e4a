/*
 * A minimal transaction dispatcher for configuration reads and writes. Read and write transactions
 * both ask only for ServerAssociation data, Commit always returns true, CancelTransaction always
 * returns false, and JobReady does nothing.
 */
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData.CRW
{
    /// <summary>
    /// Transaction dispatcher for reading and writing the configuration data.
    /// </summary>
    internal class TransactionDispatcher : ITransactionDispatcher
    {
        IPCMNavigatorStructureObject _iedNso = null;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="iedNso">Currently not used.</param>
        public TransactionDispatcher(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        #region ITransactionDispatcher members

        ConfigurationDataType[] ITransactionDispatcher.BeginReadTransaction(IPCMNavigatorStructureObject iedNso)
        {
            // A new single-element array is built on each call.
            return new ConfigurationDataType[] { ConfigurationDataType.ServerAssociation };
        }

        ConfigurationDataType[] ITransactionDispatcher.BeginWriteTransaction(IPCMNavigatorStructureObject iedNso)
        {
            return new ConfigurationDataType[] { ConfigurationDataType.ServerAssociation };
        }

        /// <summary>
        /// Reports that no cancellation took place.
        /// </summary>
        bool ITransactionDispatcher.CancelTransaction(IPCMNavigatorStructureObject iedNso)
        {
            return false;
        }

        bool ITransactionDispatcher.Commit(IPCMNavigatorStructureObject iedNso)
        {
            return true;
        }

        void ITransactionDispatcher.JobReady(IPCMNavigatorStructureObject iedNso)
        {

        }
        #endregion
    }
}
