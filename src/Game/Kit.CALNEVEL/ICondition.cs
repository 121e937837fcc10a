using System.Collections.Generic;

namespace CALNEVEL
{
    public interface ICondition
    {
        /// <summary>
        /// arg is an untyped object, so each implementation must check or cast it itself; the
        /// compiler cannot.
        /// </summary>
        bool Evaluate(object arg);
        ConditionAppending Appending { get; }
        List<ICondition> AppendedConditions { get; }

        /// <summary>
        /// Whether or not this condition can accept additional conditions. E.g. not true for OR, NAND...
        /// </summary>
        bool CanAppend { get; }

        /// <summary>
        /// For logging the failing condition when debugging. Not serialized. Set to zero at appropriate times.
        /// </summary>
        int LastFalse { get; set; }
        int LastTrue { get; set; }
    }
}
