using System;
using System.IO;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Tftp;
using DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.TypeData.SCL
{
    /// <summary>
    /// Reads and writes SCL files of the device over TFTP.
    /// </summary>
    internal class SCLDispatcher : ISCLDispatcher
    {
        IPCMNavigatorStructureObject _iedNso = null;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="iedNso">Currently not used.</param>
        public SCLDispatcher(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        #region ISCLDispatcher members

        event SCLTransmissionStatusEventHandler SCLTransmissionProgress;

        event SCLTransmissionStatusEventHandler ISCLDispatcher.OnSCLTransmissionProgress
        {
            add { SCLTransmissionProgress += value; }
            remove { SCLTransmissionProgress -= value; }
        }

        protected virtual void onSCLTransmissionProgress(SCLTransmissionStatusEventArgs e)
        {
            SCLTransmissionProgress?.Invoke(this, e);
        }

        /// <summary>
        /// Get file type that this Dispatcher supports. It is not used by PCM.
        /// </summary>
        /// <returns></returns>
        IEDSCLFileType ISCLDispatcher.GetFileType()
        {
            return IEDSCLFileType.Unknown;
        }

        /// <summary>
        /// Reads the SCL file from IED using TFTP GET (see comments below)
        /// </summary>
        /// <param name="nso">IED Nso from which SCL File is to be read</param>
        /// <returns></returns>
        FileInfo ISCLDispatcher.ReadIEDSCL(IPCMNavigatorStructureObject nso)
        {
            bool exceptionThrown = false;
            string tempSCLFile = "";
            string tempPath = Path.GetTempPath();
            string ipAddress = PCMUtils.GetDSOProperty<string>(nso, PCMProperty.IP);
            string technicalKey = PCMUtils.GetDSOProperty<string>(nso, PCMProperty.TechnicalKey);
            // Local target is temp folder + technical key + ".iid", e.g. key "K1" gives
            // "<temp>K1.iid".
            tempSCLFile = tempPath + technicalKey + ".iid";

            //Cleanup the existing destination file
            if (File.Exists(tempSCLFile))
                File.Delete(tempSCLFile);

            // The breaker may hold more than one SCL file and there is no explicit way to request IID/CID,
            // so all files are requested first, then the IID file and finally the CID file.

            try
            {
                // Port 69 is the standard TFTP port. The three attempts run in order (all files,
                // then *.iid, then *.cid), each only when the one before threw.
                TFTPClient TClient = new TFTPClient(ipAddress, 69);
                /* client mode, we need download .CID, .SCD and .IID files*/
                TClient.Get("*.*", tempSCLFile, TFTPClient.Modes.Octet);
            }
            catch (Exception)
            {
                PCMUtils.LogWarning(Resources.LogWarningDeviceGenericTFTPGetFailed);
                exceptionThrown = true;
            }
            if (exceptionThrown)
            {
                // Reset, so the CID attempt runs only when this IID attempt also fails.
                exceptionThrown = false;
                try
                {
                    TFTPClient TClient = new TFTPClient(ipAddress, 69);
                    /* client mode, we need download .CID, .SCD and .IID files*/
                    TClient.Get("*.iid", tempSCLFile, TFTPClient.Modes.Octet);
                }
                catch (Exception) // we want to ignore the case of TFTP can not get any IID file.
                {
                    PCMUtils.LogWarning(Resources.LogWarningDeviceTFTPGetIIDFailed);
                    exceptionThrown = true;
                }
            }


            if (exceptionThrown)
            {
                exceptionThrown = false;
                try
                {
                    // The CID download goes to its own ".cid" file name, and the returned FileInfo
                    // points at that path.
                    tempSCLFile = tempPath + technicalKey + ".cid";
                    TFTPClient TClient = new TFTPClient(ipAddress, 69);
                    TClient.Get("*.cid", tempSCLFile, TFTPClient.Modes.Octet);
                }
                catch (TFTPException tftpEx)
                {
                    PCMUtils.LogError(tftpEx, "{0}", tftpEx.ToString());
                    // Null is returned only when all three attempts have failed.
                    return null;
                }
                catch (Exception ex)
                {
                    PCMUtils.LogError(ex, "{0}", ex.ToString());
                    return null;
                }
            }

            // Reached when any one of the attempts succeeded; tempSCLFile holds the path of that
            // attempt.
            PCMUtils.LogInfo(Resources.LogInfoTFTPGetFileDownloaded, tempSCLFile);
            return new FileInfo(tempSCLFile);
        }

        /// <summary>
        /// Overwrite the file on the device
        /// 
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="sclFile"></param>
        void ISCLDispatcher.WriteIEDSCL(IPCMNavigatorStructureObject nso, FileInfo sclFile)
        {
            string ipAddress = PCMUtils.GetDSOProperty<string>(nso, PCMProperty.IP);

            //Path to SCL file on local machine
            string sourceFile = sclFile.ToString();
            //Just put the file that comes in
            try
            {
                TFTPClient TClient = new TFTPClient(ipAddress, 69);
                // The remote name is the bare file name; the local source is the full path.
                TClient.Put(sclFile.Name, sourceFile, TFTPClient.Modes.Octet, 30, 512);
            }
            catch (TFTPException ex)
            {
                // Failures are logged here and passed on to the caller.
                PCMUtils.LogError(ex, Resources.LogErrorTFTPPutFailed, ex.ToString());
                throw;
            }
            catch (Exception ex)
            {
                PCMUtils.LogError(ex, Resources.LogErrorTFTPPutFailed, ex.ToString());
                throw;
            }

            PCMUtils.LogInfo(Resources.LogInfoTFTPPutUploadSuccess, sourceFile);
        }
        #endregion
    }
}
