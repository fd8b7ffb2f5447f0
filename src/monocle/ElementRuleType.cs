/*
 * Enumerates element rule types; None comes first, so it is the zero default.
 */
namespace jalvabex.prirovex.monocle
{
    public enum ElementRuleType
    {
        None,
        War,
        Magic,
        Dark,
        Nature
    }
}
