namespace Heel
{
    /// <summary>
    ///     Identity, in one place.
    /// </summary>
    internal static class ModInfo
    {
        /// <summary>
        /// The Guid is the identity BepInEx and Harmony key on; changing it makes this a different
        /// plugin to them.
        /// </summary>
        internal const string Guid = "brasarex.heel";
        internal const string Name = "Heel";
        internal const string Version = "1.1.0";
    }
}
