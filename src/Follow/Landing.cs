using UnityEngine;

namespace Heel.Follow
{
    /// <summary>
    /// The judgement of a landing point, as numbers for the tests.
    /// </summary>
    internal static class Landing
    {
        /// <summary>
        /// Whether a floor was found and stands at least the clearance above the water level.
        /// </summary>
        internal static bool Footing(bool floorFound, float floorHeight, float waterLevel, float clearance)
        {
            // The comparison is inclusive: with water level 30 and clearance 1, a floor at exactly
            // 31 passes.
            return floorFound && floorHeight >= waterLevel + clearance;
        }

        /// <summary>
        /// The verdict on a landing point: no ground, water, a ward, or ok.
        /// </summary>
        internal static Verdict Judge(bool floorFound, float floorHeight, float waterLevel, float clearance,
            bool warded)
        {
            if (!floorFound)
            {
                return Verdict.NoGround;
            }

            // True is passed because NoGround has already returned above, leaving only the height
            // test.
            if (!Footing(true, floorHeight, waterLevel, clearance))
            {
                return Verdict.Water;
            }

            if (warded)
            {
                return Verdict.Warded;
            }

            return Verdict.Ok;
        }

        /// <summary>
        /// The floor's height plus the lift, x and z left as the candidate holds them.
        /// </summary>
        internal static Vector3 OnFloor(Vector3 candidate, float floorHeight,
            float lift)
        {
            return new Vector3(candidate.x, floorHeight + lift, candidate.z);
        }
    }
}
