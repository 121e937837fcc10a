// ==================================================================
// Name: CutSceneId
// Role: List of all the cutscene IDs
// ==================================================================
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// NotTracked is 0, so a default-initialized field holds NotTracked.
    /// </summary>
    public enum CutSceneId
    {
        NotTracked = 0,
        GobboGates,
        DoomPortal,
        BackToTheHills,
        ZaruPosession,
        EmberprintTut,

        /// <summary>
        /// COUNT is 6, one more than the number of tracked cutscene ids.
        /// </summary>
        COUNT
    }
}
