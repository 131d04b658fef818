namespace Heel.Safety
{
    /// <summary>
    ///     What can hurt a tame that is not following anybody.
    /// </summary>
    internal enum Peril
    {
        /// <summary>
        /// None means no hazard was found; the others each pair with one of the Avoid settings in
        /// the config.
        /// </summary>
        None,
        Fire,
        Lava,
        Water,
        Smoke,
        Trap
    }
}
