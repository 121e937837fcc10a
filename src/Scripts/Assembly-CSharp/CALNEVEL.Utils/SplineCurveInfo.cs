using System;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
    // ================================================================================
    //Info for bezier spline - holds calculated bezier distance info, indires etc.

    [Serializable]
    public class CurveInfo
    {
        /// <summary>
        /// Lengths are cumulative along the whole spline, and the indices point into the spline's
        /// points list.
        /// </summary>
        public float totalDist;
        public float startDist;
        public float endDist;

        public int startIndex, midIndex, endIndex;
    }
}
