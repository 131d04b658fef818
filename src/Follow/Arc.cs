using UnityEngine;

namespace Heel.Follow
{
    /// <summary>
    /// Where a follower stands among the others, as numbers. No game object is created: positions are
    /// handed to the relocation, which is the part that needs Valheim.
    /// </summary>
    internal static class Arc
    {
        /// <summary>
        /// How many followers share one ring.
        /// </summary>
        internal const int PerRing = 5;

        /// <summary>
        /// The offset for one follower, behind the player, fanned across an arc. <paramref name="index"/>
        /// is the follower's place in the current batch and <paramref name="count"/> is how many share
        /// that batch.
        /// </summary>
        internal static Vector3 Slot(int index, int count, Vector3 forward, float minRadius,
            float ringStep, float halfWidthDeg)
        {
            // Out-of-range input is clamped instead of throwing, so a bad index still yields the
            // front place.
            if (index < 0)
            {
                index = 0;
            }

            if (count < 1)
            {
                count = 1;
            }

            Vector3 facing = new Vector3(forward.x, 0f, forward.z);
            // A player looking straight up or down has no horizontal heading, and normalizing a
            // near-zero vector would be unreliable.
            if (facing.sqrMagnitude < 0.0001f)
            {
                // No horizontal heading; fall back to +z so the spot is still defined.
                facing = new Vector3(0f, 0f, 1f);
            }

            facing = facing.normalized;

            // Each ring holds PerRing places; the angle is spread only among those sharing this ring.
            int ring = index / PerRing;
            int place = index % PerRing;
            // Only the last ring can be partly filled. For example, with count 7, ring 0 holds 5
            // places and ring 1 holds 2, so index 6 spreads across 2 places.
            int ringCount = count - ring * PerRing;
            if (ringCount > PerRing)
            {
                ringCount = PerRing;
            }

            if (ringCount < 1)
            {
                ringCount = 1;
            }

            float angle = Spread(place, ringCount, halfWidthDeg);
            float radius = minRadius + ring * ringStep;

            Vector3 behind = new Vector3(-facing.x, 0f, -facing.z);
            // Offsets stand behind the player, at y = 0, in the horizontal plane.
            return RotateY(behind, angle) * radius;
        }

        /// <summary>
        /// An angular offset for one place in a ring of <paramref name="count"/>, evenly fanned
        /// between -halfWidthDeg and +halfWidthDeg. A single member stands dead behind, because there
        /// is nothing to spread it against.
        /// </summary>
        internal static float Spread(int index, int count, float halfWidthDeg)
        {
            if (count <= 1)
            {
                return 0f;
            }

            float t = (float)index / (count - 1); // 0 .. 1 across the ring
            // For example, with 5 places and half width 60, the angles are -60, -30, 0, 30 and 60.
            return (t - 0.5f) * 2f * halfWidthDeg;
        }

        /// <summary>
        /// Rotate about the vertical axis. y is left alone; height is decided at the floor, not here.
        /// </summary>
        internal static Vector3 RotateY(Vector3 v, float degrees)
        {
            float radians = degrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(radians);
            float sin = Mathf.Sin(radians);
            return new Vector3(v.x * cos + v.z * sin, v.y, -v.x * sin + v.z * cos);
        }

        /// <summary>
        /// The radius of the outermost ring a batch of <paramref name="count"/> fills. Kept here so the
        /// ring arithmetic has exactly one home.
        /// </summary>
        internal static float OuterRadius(int count, float minRadius, float ringStep)
        {
            if (count < 1)
            {
                count = 1;
            }

            // For example, a count of 5 gives ring 0 and a count of 6 gives ring 1, so each extra
            // ring of PerRing adds one ringStep.
            int ring = (count - 1) / PerRing;
            return minRadius + ring * ringStep;
        }
    }
}
