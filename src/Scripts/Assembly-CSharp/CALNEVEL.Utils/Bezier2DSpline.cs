/*
 * Models a chain of quadratic Bezier curves stored in one flat point list. Curve i uses points 2i,
 * 2i+1 and 2i+2, so neighbouring curves share an endpoint and n curves need 2n+1 points.
 * Evaluating by time splits 0..1 evenly across the curves. Evaluating by distance relies on
 * per-curve lengths that CalculateLength caches in minMaxDists. The distance methods only build
 * that cache when it is missing or empty, so CalculateLength must be called again after points
 * change. Segment samples the curves into segmentPoints, which the closest-point queries search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    [Serializable]
    public class Bezier2DSpline
    {
        public List<Vector3> points;
        /// <summary>
        /// This list is not serialized. Segment rebuilds it, and the parameterless constructor
        /// leaves it null.
        /// </summary>
        [NonSerialized] public List<Vector3> segmentPoints;

        public float totalDist;
        public int curIndex;

        public float curLineDist;
        public float curLineProgress;
        public CurveInfo[] minMaxDists;

        /// <summary>
        /// Leaves points null as well; it is expected to be filled by deserialization.
        /// </summary>
        public Bezier2DSpline() { }
        public Bezier2DSpline(Vector3 start, Vector3 end)
        {
            segmentPoints = new List<Vector3>();
            points = new List<Vector3>();
            // The initial midpoint lies halfway between the ends, so the spline starts as one
            // straight curve.
            var mid = (start + end) / 2;
            points.Add(start);
            points.Add(mid);
            points.Add(end);
        }

        public int Count { get { return points.Count; } }

        /// <summary>
        /// Integer division: 3 points give 1 curve, and 5 points give 2 curves.
        /// </summary>
        public int CurveCount { get { return points.Count / 2; } }

        /// <summary>
        /// For example, with 3 curves, time 0.5 scales to 1.5, which gives curve 1. A time of 1 or
        /// more maps to the last curve through (Count - 3) / 2.
        /// </summary>
        public int GetCurveIndex(float time){            
            int index;
            if (time >= 1f){
                time = 1f;
                index = points.Count - 3;
            }else{
                time = Mathf.Clamp01(time) * CurveCount;
                index = (int)time;
                time -= index;
                index *= 2;
            }
            return index/2; //return the curve index;
        }

        public Vector3 this[int i] {
            get { return points[i]; }
            set { points[i] = value; }
        }

        public void SetFirstPoint(Vector3 pos){
		    points[0] = pos;
        }
        public void SetLastPoint(Vector3 pos){
		    points[points.Count-1] = pos;
        }

        public Vector3 LastPoint(){
		    return points[points.Count - 1];
        }

        /// <summary>
        /// The new control point is the straight-line midpoint, so the added curve starts out
        /// straight.
        /// </summary>
        public void AddCurve(Vector3 end){
		    var last = LastPoint();
            Vector3 mid = (last + end) / 2;

		    points.Add(mid);
		    points.Add(end);
        }
        public void RemoveCurve(){
            // With fewer than 4 points the method returns early, so a single-curve spline keeps
            // its 3 points.
            if (points.Count < 4) //at least 2 curves minimum
                return;
            points.RemoveAt(points.Count - 1);
            points.RemoveAt(points.Count - 1);
        }

        public Vector3 Evaluate(float time){
            int index;
            // Time 1 is handled separately because scaling it would give an index one past the
            // last curve. For example, 2 curves and time 0.75 give 1.5, so local t is 0.5 on
            // points 2, 3 and 4.
            if (time >= 1f) {
                time = 1f;
                index = points.Count - 3;
            }else{
                time = Mathf.Clamp01(time) * CurveCount;
                index = (int)time;
                time -= index;
                index *= 2;
            }


            var p0 = points[index];
            var p1 = points[index + 1];
            var p2 = points[index + 2];
            return Utils.Math.QuardBezierPoint(time, p0, p1, p2);
        }

        public void EvaluateDist(float curDist, out Vector3 pos, out float progress) {

            if(minMaxDists == null || minMaxDists.Length == 0){
                CalculateLength();
            }

            // This progress is not clamped, so distances beyond totalDist give values above 1.
            progress = curDist / totalDist;

            // Starts at the last curve, so a distance past the end lands on that curve with its
            // progress clamped to 1. The loop keeps the last match, so a shared boundary distance
            // resolves to the later curve.
            int index = minMaxDists.Length - 1;

            for (int i = 0; i < minMaxDists.Length;i++){
                var mmDist = minMaxDists[i];
                if (curDist >= mmDist.startDist && curDist <= mmDist.endDist)
                    index = i;
            }

            var curveInfo = minMaxDists[index];
            // The fraction of this curve's length is used directly as the Bezier parameter.
            var subProg = Mathf.Clamp01((curDist - curveInfo.startDist) / (curveInfo.endDist-curveInfo.startDist));

            curIndex = index;
            // These fields record where the most recent distance query landed, for callers to
            // read.
            curLineDist = curveInfo.totalDist;
            curLineProgress = subProg;

            Vector3 p0 = points[curveInfo.startIndex];
            Vector3 p1 = points[curveInfo.midIndex];
            Vector3 p2 = points[curveInfo.endIndex];
            pos = Utils.Math.QuardBezierPoint(subProg, p0, p1, p2);
        }

        /// <summary>
        /// For example, with curve lengths 4 and 6, progress 0.75 scales to 1.5, which is curve 1
        /// at local 0.5. The result is 4 + 6 * 0.5 = 7.
        /// </summary>
        public void EvaluateDistFromProgress(float progress, out float distanceOnSpline){
            if (minMaxDists == null || minMaxDists.Length == 0){
                CalculateLength();
            }

            int index;
            if (progress >= 1f){
                progress = 1f;
                index = CurveCount - 1;
            }else{
                progress = Mathf.Clamp01(progress) * CurveCount;
                index = (int)progress;
                progress -= index;
            }
            float subProg = progress;

            distanceOnSpline = 0f;

            for (int i = 0; i < index; i++){
                var mmDist = minMaxDists[i];
                distanceOnSpline += mmDist.totalDist;
            }

            var curveInfo = minMaxDists.ClampedElement(index);
            distanceOnSpline += curveInfo.totalDist * subProg;
        }

        /// <summary>
        /// dist is measured within the given curve, and minMaxDists must already hold that curve's
        /// length.
        /// </summary>
        public Vector3 SplineCurveEvaluate(int curveIndex, float dist){
            Vector3 p0 = points[curveIndex * 2];
            Vector3 p1 = points[curveIndex * 2 + 1];
            Vector3 p2 = points[curveIndex * 2 + 2];

            var subProg = Mathf.Clamp01(dist / minMaxDists[curveIndex].totalDist);
		    return Utils.Math.QuardBezierPoint(subProg, p0, p1, p2);
        }


        public void CalculateLength()
        {
            totalDist = 0;

            minMaxDists = new CurveInfo[CurveCount];
            for (int i = 0; i < CurveCount; i++){

                minMaxDists[i] = new CurveInfo();

                int startIndex = i * 2;
                minMaxDists[i].startIndex = startIndex;
                minMaxDists[i].midIndex = startIndex + 1;
                minMaxDists[i].endIndex = startIndex + 2;

                var from = points[startIndex];
                var mid = points[startIndex + 1];
                var to = points[startIndex + 2];
                var dist = Utils.Math.Bezier2DLength(from, mid, to);

                minMaxDists[i].totalDist = dist;
                // Start and end distances accumulate along the spline: lengths 4 and 6 give ranges
                // 0 to 4 and 4 to 10, with a total of 10.
                minMaxDists[i].startDist = totalDist;
                totalDist += dist;
                minMaxDists[i].endDist = totalDist;
            }
        }

        /// <summary>
        /// Each curve adds segCount + 1 points, so shared endpoints appear twice. For example,
        /// segCount 4 on 2 curves gives 10 points.
        /// </summary>
        public void Segment(int segCount) {
            if (segmentPoints == null)
                segmentPoints = new List<Vector3>();

            segmentPoints.Clear();
            var step = 1.0f / segCount;

            for (int c = 0; c < CurveCount; c++) {
                int startIndex = c * 2;

                var from = points[startIndex];
                var mid = points[startIndex + 1];
                var to = points[startIndex + 2];
                segmentPoints.Add(from);

                for (int i = 1; i < segCount; i++) {
                    var midProg = i * step;
                    var newPoint = Utils.Math.QuardBezierPoint(midProg, from, mid, to);
                    segmentPoints.Add(newPoint);
                }
                segmentPoints.Add(to);
            }
        }
  
        public Vector3 ClosestSegmentPoint(Vector3 point)
        {
            var index = ClosestSegmentIndex(point);
            return segmentPoints[index];
        }


        /// <summary>
        /// Performs a linear scan using squared distances. On a tie the earlier index is kept.
        /// Segment must have produced at least one point first.
        /// </summary>
        public int ClosestSegmentIndex(Vector3 point)
        {
            var minDist = (point - segmentPoints[0]).sqrMagnitude;
            var minEntry = 0;
            for (int i = 1; i < segmentPoints.Count; i++)
            {
                var dist = (point - segmentPoints[i]).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    minEntry = i;
                }
            }

            return minEntry;          
        }

        /// <summary>
        /// Searches curve time by bisection for a point whose y is within 0.1 of the target.
        /// Targets above the end or below the start return that endpoint. The search only converges
        /// when y rises with time.
        /// </summary>
        public Vector3 LocalPosFromY(Vector3 localPosition, out float finalProgress)
        {
            Vector3 finalPos = localPosition;
            Vector3 firstPos = Evaluate(1);
            if (firstPos.y < localPosition.y)
            {
                finalProgress = 1;
                return firstPos;
            }
            Vector3 secondPos = Evaluate(0);
            if (secondPos.y > localPosition.y)
            {
                finalProgress = 0;
                return secondPos;
            }
            float curveProgress = 1;
            float stepSize = .5f;
            curveProgress *= stepSize;
            bool found = false;
            int iterations = 0;
            // The step halves each pass, starting at 0.5 and then moving by 0.25, 0.125 and so on.
            // After 21 passes without a match, the input position is returned unchanged along with
            // the last tried progress.
            while (!found)
            {
                Vector3 pos = Evaluate(curveProgress);
                stepSize *= .5f;
                var yDiff = Math.Abs(localPosition.y - pos.y);
                if (yDiff < .1f)
                {
                    found = true;
                    finalPos = pos;
                }
                else if (localPosition.y > pos.y)
                {
                    curveProgress += stepSize;
                }
                else
                {
                    curveProgress -= stepSize;
                }
                iterations++;
                if (iterations > 20)
                    found = true;
            }
            finalProgress = curveProgress;
            return finalPos;
        }
    }
}
