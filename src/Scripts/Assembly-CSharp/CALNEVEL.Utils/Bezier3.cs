using UnityEngine;

namespace CALNEVEL
{
    public class Bezier3
    {
        public Vector3 A; //start point
        public Vector3 B; //start tangent point
        public Vector3 C; //end tangent point
        public Vector3 D; //end point

        public Bezier3(Vector3 start, Vector3 startTangent, Vector3 endTangent, Vector3 end)
        {
            A = start;
            B = startTangent;
            C = endTangent;
            D = end;
        }

        public Vector3 P(float t) {
            // Power-basis form of the cubic Bezier: t = 0 gives A and t = 1 gives D.
            return A + 3 * t * (B - A) + 3 * t * t * (C - 2 * B + A) + t * t * t * (D - 3*C + 3*B - A);
        }
        private Vector3 Q
        {
            get
            {
                return ((3 * C - D + 3 * B - A) / 4);
            }
        }

        /// <summary>
        /// Splits this bezier curve into two bezier curves starting from provided parameter
        /// </summary>
        public Bezier3[] SplitAt(float t) {
            
            //axis
            var P01 = Vector3.Lerp(A, B, t);
            var P02 = Vector3.Lerp(B, C, t);
            var P03 = Vector3.Lerp(C, D, t);

            //2nd iteration
            var Q1 = Vector3.Lerp(P01, P02, t);
            var Q2 = Vector3.Lerp(P02, P03, t);

            //3rd position
            var R1 = P(t);

            // Both halves share R1, the point at t, so together they trace the original curve.
            return new Bezier3[] { new Bezier3(A, P01, Q1, R1), new Bezier3(R1, Q2, P03, D) };
        }
    }
}
