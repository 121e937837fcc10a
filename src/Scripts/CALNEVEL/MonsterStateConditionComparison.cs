/*
 * Comparisons: None 0, the boolean checks True 1 and False 2, then relational operators from
 * Equalto 3 through NotEqualTo 8.
 */
namespace CALNEVEL
{
    public enum MonsterStateConditionComparison
    {
        None = 0,
        True,
        False,

        Equalto,
        LessThan,
        LessThanOrEqualTo,
        GreaterThanOrEqualTo,
        GreaterThan,
        NotEqualTo
    }
}
