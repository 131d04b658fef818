namespace Heel.Follow
{
    /// <summary>
    ///     Whose follower a tame is, as far as this mod can tell.
    /// </summary>
    internal enum Claim
    {
        /// <summary>
        /// Only Yours is a claim this mod acts on; every other value means leave the tame alone.
        /// </summary>
        Yours,
        Untamed,
        SomeoneElses,
        NotFollowing,
        Gone
    }
}
