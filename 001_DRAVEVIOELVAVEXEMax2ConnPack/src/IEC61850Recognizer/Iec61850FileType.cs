/*
 * Names three IEC 61850 file kinds: ICD, IID and CID.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.IEC61850Recognizer
{
    public enum Iec61850FileType
    {
        ICD,
        IID,
        CID
    }
}
