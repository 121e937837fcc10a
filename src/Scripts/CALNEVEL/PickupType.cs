/*
 * Pickup kinds from Coin 0 through Gem 9, with the three class quest pickups at 6 to 8.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum PickupType
    {
        Coin = 0,
        LargeCoinBag,
        SmallXPBag,
        LargeXPBag,
        MinigameCoin,
        MinigameHeart,
        WarriorQuest_Axe,
        MageQuest_Book,
        RogueQuest_Key,
        Gem
    }
}
