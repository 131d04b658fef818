/*
 * Holds every setting as a static BepInEx ConfigEntry and binds them all in a single call. Each
 * field stays null until Bind(cfg) runs, so Bind has to come before anything reads a .Value, such
 * as the console report. Each Bind call names a section and key in the config file and supplies
 * the default used when the file has no value. Most numeric entries also attach an
 * AcceptableValueRange that keeps the value within its bounds.
 */
namespace Heel.Config
{
    using BepInEx.Configuration;

    /// <summary>
    ///     Binding every knob once, in one place, so a renamed setting is one edit rather than a
    ///     search; and so the defaults can be argued about without reading three files.
    /// </summary>
    internal static class HeelConfig
    {
        internal static ConfigEntry<bool> Enabled;

        /// <summary>
        /// These entries hold timing in seconds and distances in metres. Bind files them under the
        /// Timing and Distance sections, whatever their declaration order here.
        /// </summary>
        internal static ConfigEntry<float> CatchUpDelay;
        internal static ConfigEntry<float> AdriftDistance;
        internal static ConfigEntry<float> WithYouDistance;
        internal static ConfigEntry<float> ClosingBy;
        internal static ConfigEntry<float> ArrivalSpacing;

        /// <summary>
        /// With the defaults, the first ring sits at MinRadius 5m and each further ring is RingStep
        /// 3.5m out, giving rings at 5m, 8.5m and 12m. They lie within an arc of 65 degrees either
        /// side of dead-behind, 130 degrees in all.
        /// </summary>
        internal static ConfigEntry<float> MinRadius;
        internal static ConfigEntry<float> RingStep;
        internal static ConfigEntry<float> ArcHalfWidth;
        internal static ConfigEntry<float> WaterClearance;

        /// <summary>
        /// The section a field lands in is set by its Bind call, not by this grouping:
        /// HoldWhileFighting goes under Safety and ForgetAfter under Advanced.
        /// </summary>
        internal static ConfigEntry<bool> HoldWhileFighting;
        internal static ConfigEntry<float> ForgetAfter;

        /// <summary>
        /// One master toggle, then one toggle for each Peril value other than None, then a margin
        /// in metres for traps.
        /// </summary>
        internal static ConfigEntry<bool> MindHazards;
        internal static ConfigEntry<bool> AvoidFire;
        internal static ConfigEntry<bool> AvoidLava;
        internal static ConfigEntry<bool> AvoidWater;
        internal static ConfigEntry<bool> AvoidSmoke;
        internal static ConfigEntry<bool> AvoidTraps;
        internal static ConfigEntry<float> TrapMargin;

        internal static ConfigEntry<bool> Verbose;

        /// <summary>
        /// The section and key strings are what the config file stores. Renaming one leaves an
        /// existing file's saved value unread, and the default takes over.
        /// </summary>
        internal static void Bind(ConfigFile cfg)
        {
            // A plain-string description, as on this and the other bool entries, carries no range.
            // A bool needs none.
            Enabled = cfg.Bind("General", "Enabled", true,
                "Master switch. Off means this mod does nothing at all.");

            // A value outside 1 to 300 is brought back inside the range rather than used as
            // written.
            CatchUpDelay = cfg.Bind("Timing", "CatchUpDelay", 25f,
                new ConfigDescription(
                    "Seconds a follower must be adrift or stalled before it is brought to you. The " +
                    "delay is the point: it gives them a chance to arrive under their own steam, and " +
                    "it keeps a portal exit clear while you walk away from it.",
                    new AcceptableValueRange<float>(1f, 300f)));
            // Zero is allowed, which by the description means no gap between one arrival and the
            // next.
            ArrivalSpacing = cfg.Bind("Timing", "ArrivalSpacing", 0.5f,
                new ConfigDescription(
                    "Seconds between one arrival and the next. With a large pack this is what stops " +
                    "twelve animals materialising in the same instant.",
                    new AcceptableValueRange<float>(0f, 5f)));

            // By the Standing enum's own descriptions, this entry and WithYouDistance bound Adrift
            // and WithYou. With the defaults of 40m and 12m, the band from 12m to 40m is left for
            // Closing or Stalled.
            AdriftDistance = cfg.Bind("Distance", "AdriftDistance", 40f,
                new ConfigDescription(
                    "Beyond this many metres a follower is considered unable to catch up, and the " +
                    "clock runs no matter what it is doing.",
                    new AcceptableValueRange<float>(10f, 500f)));
            WithYouDistance = cfg.Bind("Distance", "WithYouDistance", 12f,
                new ConfigDescription(
                    "Within this many metres a follower counts as being with you and the clock is " +
                    "cleared. Normal following sits well inside it.",
                    new AcceptableValueRange<float>(2f, 40f)));
            // At the default 0.5m, a follower at 30m in one sample and 29.7m in the next has
            // closed only 0.3m. By this description, that does not count as progress.
            ClosingBy = cfg.Bind("Distance", "ClosingBy", 0.5f,
                new ConfigDescription(
                    "Metres a follower must close per sample to count as making progress. This is what " +
                    "tells a wolf jogging up behind you from a wolf in a pit: both are at the same " +
                    "distance, only one of them is getting nearer.",
                    new AcceptableValueRange<float>(0f, 10f)));

            MinRadius = cfg.Bind("Placement", "MinRadius", 5f,
                new ConfigDescription(
                    "How far behind you the first ring of arrivals lands.",
                    new AcceptableValueRange<float>(2f, 30f)));
            RingStep = cfg.Bind("Placement", "RingStep", 3.5f,
                new ConfigDescription(
                    "How much further out each additional ring sits. A ring holds five.",
                    new AcceptableValueRange<float>(1f, 20f)));
            // The upper bound of 89 keeps the value under 90 degrees, as the description requires.
            ArcHalfWidth = cfg.Bind("Placement", "ArcHalfWidth", 65f,
                new ConfigDescription(
                    "Half the width of the arrival arc, in degrees either side of dead-behind. Must stay " +
                    "under 90 or arrivals start appearing beside and then in front of you, which is the " +
                    "thing the arc exists to prevent.",
                    new AcceptableValueRange<float>(5f, 89f)));
            // Defaults to 0.5m of dry ground above the water line. By the description, zero would
            // accept a spot exactly level with the sea.
            WaterClearance = cfg.Bind("Safety", "WaterClearance", 0.5f,
                new ConfigDescription(
                    "Metres of dry ground a landing spot must have above the water line. The shoreline " +
                    "is exactly level with the sea, so zero here means chest deep.",
                    new AcceptableValueRange<float>(0f, 10f)));

            HoldWhileFighting = cfg.Bind("Safety", "HoldWhileFighting", false,
                "Hold a follower in place while it is in a fight instead of pulling it out. Off by " +
                "default, because the wolf you most want rescued is usually the one stuck in a pit WITH " +
                "something. Turn it on if you would rather your tames finished their fights.");

            MindHazards = cfg.Bind("Minding", "MindHazards", true,
                "Keep tames that are NOT following anybody out of things that would kill them. The " +
                "game already has this and switches it off for tamed creatures - BaseAI.AvoidFire " +
                "literally opens by returning early if IsTamed() - so this turns it back on for the " +
                "animals you parked rather than the ones at heel.");
            AvoidFire = cfg.Bind("Minding", "AvoidFire", true, "Open flames. The one everybody loses a boar to.");
            AvoidLava = cfg.Bind("Minding", "AvoidLava", true, "Lava. The game has the switch; it is simply off for tames.");
            AvoidWater = cfg.Bind("Minding", "AvoidWater", true, "Deep water. Boar and lox do not swim well and drown quietly offscreen.");
            AvoidSmoke = cfg.Bind("Minding", "AvoidSmoke", true,
                "Smoke, which does damage over time. NOTE: this also keeps tames out of a working " +
                "smokehouse, which is either exactly what you want or exactly what you don't - turn it " +
                "off if you are curing meat around your animals.");
            AvoidTraps = cfg.Bind("Minding", "AvoidTraps", true,
                "Anything built that would hurt them: sharp stakes, spikes, any trap. Derived from the " +
                "game rather than a list of names, so modded traps count too - a trap already set to " +
                "spare friendly targets is left alone, because it was never going to hurt them.");
            // The default is read from Safety.Hazard.Margin when Bind runs, so the setting and
            // that constant agree until a user changes it. The 0 to 10 range still applies.
            TrapMargin = cfg.Bind("Minding", "TrapMargin", Safety.Hazard.Margin,
                new ConfigDescription(
                    "How wide a berth to give a trap, in metres. The game's own fire test uses zero, " +
                    "which stops an animal standing IN something and not against it - and a lox is wider " +
                    "than the point the AI steers.",
                    new AcceptableValueRange<float>(0f, 10f)));

            // Five minutes by default, and the range runs from 30 seconds to one hour.
            ForgetAfter = cfg.Bind("Advanced", "ForgetAfter", 300f,
                new ConfigDescription(
                    "Seconds after last seeing a follower before this mod stops considering it yours. " +
                    "This is what lets a follower be recovered after its part of the world has unloaded - " +
                    "which is the entire portal case - without remembering an animal you released an hour ago.",
                    new AcceptableValueRange<float>(30f, 3600f)));
            Verbose = cfg.Bind("Advanced", "Verbose", false,
                "Log every decision. Useful for a bug report, noisy otherwise.");
        }
    }
}
