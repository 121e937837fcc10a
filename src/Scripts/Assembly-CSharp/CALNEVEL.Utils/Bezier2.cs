using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    public class Bezier2
    {
        public Vector3 A; //start point
        public Vector3 B; //mid point
        public Vector3 C; //end point

        public Bezier2(Vector3 start, Vector3 mid, Vector3 end)
        {
            A = start;
            B = mid;
            C = end;
        }

        /// <summary>
        /// midpoint calculated between start and end with offsets
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="midXOffset"></param>
        /// <param name="midYOffset"></param>
        public Bezier2(Vector3 start, Vector3 end, float midXOffset = 0, float midYOffset = 0)
        {
            A = start;
            B = (start.MidPoint(end)).ModXY(midXOffset, midYOffset);
            C = end;
        }

        /// <summary>
        /// Calculates points along a bezier curve for line rendering purposes [accurate representation of the curve FXNAL]
        /// </summary>
        /// <param name="curve">curve to extract points from</param>
        /// <param name="points">list of points to populate - if null it is created</param>
        /// <param name="pointCount">how many points to extract</param>
        public static void GetPointsFromCurve(Bezier2 curve, ref List<Vector2> points, int pointCount = 10)
        {
            if (points == null)
                points = new List<Vector2>();
            else
                points.Clear();

            for (int i = 0; i < pointCount; i++)
            {
                var t = ((float)i) / ((float)(pointCount - 1));
                var point = (Vector2)curve.Evaluate(t);
                points.Add(point);
            }
        }

        /// <summary>
        /// For simple speed up / slow down effect - preset curve [interplate between two speeds (EASE)]
        /// </summary>
        /// <param name="speedModifiers">list of speed modifiers to populate</param>
        /// <param name="count">total number of speed modifiers, same as pointCount of the actual curve</param>
        /// <param name="start">starting speed</param>
        /// <param name="end">ending speed</param>
        public static void GetPathSpeedModifiers(List<float> speedModifiers, int count, float start, float end)
        {
            if (speedModifiers == null)
                speedModifiers = new List<float>();
            else
                speedModifiers.Clear();

            for (int i = 0; i < count; i++)
            {
                var t = ((float)i) / ((float)(count - 1));
                var result = Mathf.Lerp(start, end, t);

                speedModifiers.Add(result);
            }
        }

        /// <summary>
        /// For speed modifiers using custom unity animation curve.
        /// </summary>
        /// <param name="speedModifiers"></param>
        /// <param name="count"></param>
        /// <param name="curve"></param>
        public static void GetPathSpeedModifiers(List<float> speedModifiers, int count, AnimationCurve curve)
        {
            if (speedModifiers == null)
                speedModifiers = new List<float>();
            else
                speedModifiers.Clear();
            
            for (int i = 0; i < count; i++)
            {
                var t = ((float)i) / ((float)(count - 1));
                var result = curve.Evaluate(t);
                speedModifiers.Add(result);
            }
        }

        public Vector3 Evaluate(float t) {
            return Utils.Math.QuardBezierPoint(t, A, B, C);
        }


        /// <summary>
        /// Uses line renderer on a GO to show the resulting path for debugging purposes
        /// </summary>
        /// <param name="renderer">renderer component to use for debugging</param>
        /// <param name="iterations">how accurate should the drawing be</param>
        public void DrawUsingLineRenderer(LineRenderer renderer, int iterations)
        {
            //render in iteration intervals
            Vector3[] points = new Vector3[iterations];

            for (int i = 0; i < iterations; i++)
            {
                float t = i / (iterations - 1f);
                points[i] = Utils.Math.QuardBezierPoint(t, A, B, C);
            }

            renderer.positionCount = points.Length;
            renderer.SetPositions(points);
        }

        public float Length {
            get
            {
                return Utils.Math.Bezier2DLength(A, B, C);
            }
        }
    }
}
