namespace Heel.Follow
{
    /// <summary>
    ///     Whether a landing spot is fit to put a follower down on, and if not, why.
    /// </summary>
    internal enum Verdict
    {
        /// <summary>
        /// Ok is the single passing verdict; each other value names the reason a spot was refused.
        /// </summary>
        Ok,
        NoGround,
        Water,
        Warded
    }
}
