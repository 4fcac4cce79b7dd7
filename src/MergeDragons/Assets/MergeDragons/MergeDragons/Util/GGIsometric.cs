/*
 * Maps 2D grid positions through a 2×2 linear transform given by A, B, C and D.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGIsometric
    {
        public readonly float A;
        public readonly float B;
        public readonly float C;
        public readonly float D;

        /// <summary>
        /// Static, so it holds the value from the most recently constructed instance.
        /// </summary>
        private static float AD_minus_BC;

        /*
         [x', y'] = [x, y] * [[A, B],
						      [C, D]]
		*/
        public GGIsometric(float a, float b, float c, float d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            AD_minus_BC = A * D - B * C;
        }

        public Vector2 GetPosition2D(Vector2 vector)
        {
            // x' = A·x + B·y and y' = C·x + D·y; with A=1, B=−1, C=0.5, D=0.5 the point (1, 0)
            // maps to (1, 0.5).
            float xPos = A * vector.x + B * vector.y;
            float yPos = C * vector.x + D * vector.y;
            return new Vector2(xPos, yPos);
        }

        public Vector3 GetPosition3D(Vector2 vector)
        {
            Vector2 vec = GetPosition2D(vector);
            // z is set to the mapped y.
            return new Vector3(vec.x, vec.y, vec.y);
        }

        public override string ToString()
        {
            return string.Format("(A: {0}, B: {1}, C: {2}, D: {3})", A, B, C, D);
        }
    }
}
