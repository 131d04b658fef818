namespace Heel.Follow
{
    /// <summary>
    /// Whether a follower is really behind you, and for how long it has been. A follower that cannot
    /// reach you tends to stay where it is, so a follower counts as waiting while it is adrift or
    /// stalled, and not while it is closing in or already with you.
    /// </summary>
    internal static class Progress
    {
        /// <summary>
        /// One sample, against the one before it. Closing is the follower drawing in, which is not being
        /// stuck and must not be counted as failing the catch-up.
        /// </summary>
        internal static Standing Judge(float distance, float previousDistance, float withYou,
            float adrift, float closingBy)
        {
            // The checks run in order: Adrift first, even if the follower is closing, then
            // WithYou, then Closing. A distance between the two bands that shrank by less than
            // closingBy counts as Stalled.
            if (distance >= adrift)
            {
                return Standing.Adrift;
            }

            if (distance <= withYou)
            {
                return Standing.WithYou;
            }

            if (previousDistance - distance >= closingBy)
            {
                return Standing.Closing;
            }

            return Standing.Stalled;
        }

        /// <summary>
        /// Whether the standing counts against the patience clock. Only Adrift and Stalled do.
        /// </summary>
        internal static bool Waiting(Standing standing)
        {
            return standing == Standing.Adrift || standing == Standing.Stalled;
        }

        /// <summary>
        /// Whether a follower has gone without catching up for long enough to be worth recalling,
        /// measured from when it started waiting. A follower that caught up has no mark at all.
        /// </summary>
        internal static bool Elapsed(float waitingSince, float now, float delay)
        {
            // Zero or less is the "not waiting" mark, so a wait can never start at time zero.
            if (waitingSince <= 0f)
            {
                return false;
            }

            return now - waitingSince >= delay;
        }
    }
}
