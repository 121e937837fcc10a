/*
 * Monster families from Goblin 0 to Fungi 15. Count is 16, and it stays equal to the number of
 * families only if new ones are added before it.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MonsterType
    {
        Goblin = 0,
        Avian,
        Undead,
        Machine,
        Monster,
        Beast,
        Elemental,
        Troll,
        Human,
        Dragon,
        Kobold,
        Insectoid,
        InnocentAnimal,
        Elf,
        Slime,
        Fungi,

        Count
    }
}
