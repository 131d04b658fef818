namespace Heel.Follow
{
    /// <summary>
    ///     The standings a follower can be in.
    /// </summary>
    internal enum Standing
    {
        /// <summary>
        ///     Within WithYouDistance: the follower counts as being with you and the clock is cleared.
        /// </summary>
        WithYou,

        /// <summary>
        ///     Behind and still getting nearer.
        /// </summary>
        Closing,

        /// <summary>
        ///     Not close, and not getting appreciably nearer either - the wolf in a pit.
        /// </summary>
        Stalled,

        /// <summary>
        ///     Beyond AdriftDistance: considered unable to catch up, whatever it is doing.
        /// </summary>
        Adrift
    }

    /// <summary>
    /// How a follower can be reached: while its area is loaded, only through a stored record, or
    /// not at all.
    /// </summary>
    internal enum Route
    {
        Loaded,

        ByRecord,

        Unreachable
    }
}
