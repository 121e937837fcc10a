/*
 * Section kinds: MiddleSection 0, SplitSection 1, StartSection 2, EndSection 3.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MapSectionType
    {
        MiddleSection = 0,
        SplitSection,
        StartSection,
        EndSection
    }
}
