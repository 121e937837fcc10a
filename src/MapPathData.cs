/*
 * Holds the serialized shape of one path through a map section: a path index, a path type and one
 * lane per lane position. Each lane stores its entry point, its exit point and the Bezier spline
 * that movement follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MapPath
    {
        public int pathIndex;
        public MapPathType type = MapPathType.Straight;
        public List<MapLane> mapLanes = new List<MapLane>();

        /// <summary>
        /// Indexes the list by the enum's integer value, so the lanes must be stored in enum order
        /// and every position must have an entry.
        /// </summary>
        public MapLane GetLane(LanePosition lane)
        {
            return mapLanes[(int)lane];
        }
        public Vector2 GetLaneEntry(LanePosition lane)
        {
            MapLane ml = GetLane(lane);
            return ml.entryPoint;
        }

        public Vector2 GetLaneExit(LanePosition lane)
        {
            MapLane ml = GetLane(lane);
            return ml.exitPoint;
        }

        public Bezier2DSpline GetLaneSpline(LanePosition lane)
        {
            MapLane ml = GetLane(lane);
            return ml.spline;
        }
    }

    [Serializable]
    public class MapLane
    {
        public Vector2 entryPoint;
        public Vector2 exitPoint;
        public Bezier2DSpline spline;

        public MapLane(Vector2 entry, Vector2 exit, Bezier2DSpline spline)
        {
            entryPoint = entry;
            exitPoint = exit;
            this.spline = spline;
        }
    }
}
