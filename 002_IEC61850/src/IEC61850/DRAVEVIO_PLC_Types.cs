/*
 * Lists the PLC value kinds, from PLC_BOOLEAN to PLC_INT32.
 */
using DRAVEVIO.PCM.SCLHandlerCommon;
using Globals;

namespace IEC61850
{
	public enum DRAVEVIO_PLC_Types
	{
		PLC_BOOLEAN,
		PLC_DBPOS,
		PLC_QUALITY,
        PLC_INT32,
    }
}
