/*
 * Grades a parse result as OK, Waring or Error, with OK as zero and the default.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.SclParser
{
    public enum ParseError
    {
        OK,
        Waring,
        Error
    }
}
