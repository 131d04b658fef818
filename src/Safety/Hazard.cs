namespace Heel.Safety
{
    /// <summary>
    /// The judgements behind hazard avoidance, kept free of the game so a test can hold them as numbers.
    /// </summary>
    internal static class Hazard
    {
        /// <summary>
        /// How far outside a hazard's radius a creature counts as reached.
        /// </summary>
        internal const float Margin = 1.5f;

        /// <summary>
        /// An Aoe that hits characters, friendly ones included, and does some damage.
        /// </summary>
        internal static bool Harmful(bool hitsCharacters, bool hitsFriendly, float damage)
        {
            // An Aoe that spares friendly characters is never treated as harmful, since tamed
            // creatures count as friendly to it.
            return hitsCharacters && hitsFriendly && damage > 0f;
        }

        /// <summary>
        /// Whether a point sits inside a hazard and its margin.
        /// </summary>
        internal static bool Reaches(float distance, float hazardRadius, float margin)
        {
            // The comparison is inclusive: with radius 2 and margin 1.5, a distance of exactly 3.5
            // still reaches.
            return distance <= hazardRadius + margin;
        }

        /// <summary>
        /// Which avoidance flags to set, straight from the config.
        /// </summary>
        internal static void Switches(bool fire, bool lava, bool water, out bool avoidFire, out bool avoidLava,
            out bool avoidWater)
        {
            avoidFire = fire;
            avoidLava = lava;
            avoidWater = water;
        }

        /// <summary>
        /// A creature to watch: tamed, still standing, and not following anyone.
        /// </summary>
        internal static bool Guards(bool tamed, bool alive, bool hasFollowTarget)
        {
            // A creature with a follow target is left to Recall, so the two systems never handle
            // the same creature.
            return tamed && alive && !hasFollowTarget;
        }
    }
}
