/*
 * Chest reward kinds: Gold 0, RandomGear 1, XP 2, Gems 3, Item 4.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MysteryChestRewardType
    {
        Gold = 0,
        RandomGear,
        XP,
        Gems,
        Item
    }
}
