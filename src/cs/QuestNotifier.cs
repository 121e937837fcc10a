/*
 * Quest notifiers take 1 to 4 after None 0. COUNT is 5, and Off is an alias of None.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum QuestNotifier
    {
        None = 0,
        ElderDashTown,
        TrimlyTownSquare,
        BlacksmithDashTown,
        SnuxFoggyBog,
        COUNT,
        Off = None
    }
}
