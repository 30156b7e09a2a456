/*
 * A box that may be turned in any direction: a centre, the half lengths of its sides along its own
 * axes, and the rotation that takes those axes into the world. CollisionDetector builds one from
 * each mesh's axis-aligned box, moves it to where the model stands with Transform, and tests pairs
 * of them with Intersects, a separating-axis test over the 15 axes two boxes can be told apart on.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.CollisionDetection
{
    struct BoundingOrientedBox
    {
        /// <summary>
        /// Added to the absolute rotation terms so that nearly parallel edges, whose cross product
        /// is close to zero, cannot make the test report a false separation.
        /// </summary>
        private const float EPSILON = 1e-6f;

        public Vector3 Center;
        public Vector3 HalfExtent;
        public Quaternion Orientation;

        #region Initialization
        public BoundingOrientedBox(Vector3 center, Vector3 halfExtent, Quaternion orientation)
        {
            Center = center;
            HalfExtent = halfExtent;
            Orientation = orientation;
        }

        /// <summary>
        /// The same box as the axis-aligned one, with no rotation.
        /// </summary>
        public static BoundingOrientedBox CreateFromBoundingBox(BoundingBox box)
        {
            return new BoundingOrientedBox((box.Min + box.Max) * 0.5f, (box.Max - box.Min) * 0.5f, Quaternion.Identity);
        }
        #endregion

        #region Transformation
        /// <summary>
        /// Scales the box uniformly about the origin, then rotates it about the origin, then moves
        /// it, the order of a Scale * Rotation * Translation world matrix.
        /// </summary>
        public BoundingOrientedBox Transform(float scale, Quaternion rotation, Vector3 translation)
        {
            return new BoundingOrientedBox(
                Vector3.Transform(Center * scale, rotation) + translation,
                HalfExtent * scale,
                Quaternion.Concatenate(Orientation, rotation));
        }
        #endregion

        #region Intersection
        /// <summary>
        /// True when the two boxes overlap, touching included. Two convex solids are apart exactly
        /// when some axis separates their projections; for boxes it is enough to try the three
        /// axes of each box and the nine cross products of one box's axes with the other's.
        /// </summary>
        public bool Intersects(ref BoundingOrientedBox other)
        {
            Vector3[] axesA = Axes(Orientation);
            Vector3[] axesB = Axes(other.Orientation);
            float[] extentA = { HalfExtent.X, HalfExtent.Y, HalfExtent.Z };
            float[] extentB = { other.HalfExtent.X, other.HalfExtent.Y, other.HalfExtent.Z };

            // r[i, j] is the cosine between axis i of this box and axis j of the other, that is
            // the other box's axes written in this box's frame.
            float[,] r = new float[3, 3];
            float[,] absR = new float[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    r[i, j] = Vector3.Dot(axesA[i], axesB[j]);
                    absR[i, j] = Math.Abs(r[i, j]) + EPSILON;
                }
            }

            // The offset between the centres, in this box's frame.
            Vector3 offset = other.Center - Center;
            float[] t = { Vector3.Dot(offset, axesA[0]), Vector3.Dot(offset, axesA[1]), Vector3.Dot(offset, axesA[2]) };

            // On each axis, the boxes are apart when the centres' distance along it exceeds the sum
            // of the boxes' half projections onto it.
            float radiusA, radiusB;

            // This box's axes.
            for (int i = 0; i < 3; i++)
            {
                radiusA = extentA[i];
                radiusB = extentB[0] * absR[i, 0] + extentB[1] * absR[i, 1] + extentB[2] * absR[i, 2];
                if (Math.Abs(t[i]) > radiusA + radiusB)
                {
                    return false;
                }
            }

            // The other box's axes.
            for (int j = 0; j < 3; j++)
            {
                radiusA = extentA[0] * absR[0, j] + extentA[1] * absR[1, j] + extentA[2] * absR[2, j];
                radiusB = extentB[j];
                if (Math.Abs(t[0] * r[0, j] + t[1] * r[1, j] + t[2] * r[2, j]) > radiusA + radiusB)
                {
                    return false;
                }
            }

            // The cross product of this box's axis i with the other box's axis j.
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3;
                int i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3;
                    int j2 = (j + 2) % 3;
                    radiusA = extentA[i1] * absR[i2, j] + extentA[i2] * absR[i1, j];
                    radiusB = extentB[j1] * absR[i, j2] + extentB[j2] * absR[i, j1];
                    if (Math.Abs(t[i2] * r[i1, j] - t[i1] * r[i2, j]) > radiusA + radiusB)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The box's three side directions in world space.
        /// </summary>
        private static Vector3[] Axes(Quaternion orientation)
        {
            return new Vector3[]
            {
                Vector3.Transform(Vector3.UnitX, orientation),
                Vector3.Transform(Vector3.UnitY, orientation),
                Vector3.Transform(Vector3.UnitZ, orientation)
            };
        }
        #endregion
    }
}
