/*
 * Handbook tabs, KeyItems 0 through Mail 4, in declared order.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum HandbookTab
    {
        KeyItems,
        Achievements,
        Perks,
        Beastiary,
        Mail
    }
}
