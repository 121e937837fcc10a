/*
 * The Flags attribute lets these single-bit options combine, e.g. EndOnHover | HideShield is 5.
 */
using System;

namespace CALNEVEL
{
    [Flags]
    public enum GuideHandFlags
    {
        None = 0,
        EndOnHover = 1,
        FromCenter = 2,
        HideShield = 4,
    }
}
