/*
 * Node types 0 to 6. WorldEnd then restarts the numbering at 1000, so ModeStart is 1001 and Event
 * is 1002.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MapNodeType
    {
        Normal = 0,
        Outpost,
        AreaSplit,
        WarpZone,
        GameModeChoice,
        FishingNook,
        Minigame,

		WorldEnd = 1000,
		ModeStart,
		Event
    }
}
