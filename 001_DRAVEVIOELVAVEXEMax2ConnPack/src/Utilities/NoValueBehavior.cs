/*
 * Lists three choices for when no value is found: Throw, ReturnNull or ReturnDefault.
 */
namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Utilities
{
    public enum NoValueBehavior
    {
        Throw,
        ReturnNull,
        ReturnDefault
    }
}
