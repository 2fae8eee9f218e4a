using System;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Tftp
{
    public class TFTPException : Exception
    {
        ///<summary>Message from the TFTP error packet.</summary>
        public string ErrorMessage = "";

        ///<summary>Error code from the TFTP error packet.</summary>
        public int ErrorCode = -1; // -1 means its not initialized.

        /// <summary>
        /// The base Exception message is not set, so details are in ErrorCode and ErrorMessage, or
        /// in ToString.
        /// </summary>
        public TFTPException(int errCode, string errMsg)
        {
            ErrorCode = errCode;
            ErrorMessage = errMsg;
        }

        public override string ToString()
        {
            return string.Format("TFTPException: ErrorCode: {0} Message: {1}", ErrorCode, ErrorMessage);
        }
    }
}
