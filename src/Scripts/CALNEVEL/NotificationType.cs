/*
 * Notification categories from Items 0 to Quest 14. Count is 15, and it matches the number of
 * categories only while new ones are added before it.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum NotificationType
    {
        Items = 0,
        Skill,
        Class,
        Ability,
        Gear,
        Tools,
        PlayerPerks,
        CharmCards,
        KeyItems,
        Mail,
        Chests,
        Minigame,
        Dungeon,
        DashTown,
        Quest,
        Count
    }
}
