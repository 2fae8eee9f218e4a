/*
 * Classifies files as ICD, CID or IID, with OTHER otherwise.
 */
namespace IEC61850
{
    public enum FileType
    {
        ICD,
        CID,
        IID,
        OTHER
    }
}
