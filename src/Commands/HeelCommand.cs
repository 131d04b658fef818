/*
 * Builds a plain-text status report for the mod and makes it available as a console command named
 * heel. The report reads the config entries and the counters kept by the follow and safety code at
 * the moment it runs, so each call gives a fresh snapshot.
 */
namespace Heel.Commands
{
    using System.Text;

    /// <summary>
    ///     One console command. A mod that decides when to move your animals for you should say what
    ///     it is thinking about when asked, and this is where the asking goes.
    /// </summary>
    internal static class HeelCommand
    {
        internal static void Register()
        {
            // The handler appends Report() to the console context each time the command runs.
            new Terminal.ConsoleCommand("heel", "what Heel is tracking and waiting on",
                args => { args.Context.AddString(Report()); });
        }

        /// <summary>
        ///     The report as a string, so it can be tested and printed from anywhere.
        /// </summary>
        internal static string Report()
        {
            var sb = new StringBuilder();
            // HeelConfig.Bind must already have run before this line, or reading .Value on an
            // unbound entry throws.
            sb.AppendLine("Heel " + ModInfo.Version + " - " + (Config.HeelConfig.Enabled.Value ? "on" : "OFF"));
            sb.AppendLine("  adrift beyond " + Config.HeelConfig.AdriftDistance.Value.ToString("0") + "m, " +
                "with you inside " + Config.HeelConfig.WithYouDistance.Value.ToString("0") + "m, " +
                "delay " + Config.HeelConfig.CatchUpDelay.Value.ToString("0") + "s");
            sb.AppendLine("  following you: " + Follow.Roster.Count + "    " +
                "clock running: " + Follow.Recall.Waiting + "    " +
                "brought in: " + Follow.Recall.Arrived);
            sb.AppendLine("  moves " + Follow.Relocate.Moved + ", refused " + Follow.Relocate.Refused);
            sb.AppendLine("  minding " + Safety.Minding.Guarded + " parked tame(s): " +
                Safety.Minding.Nudged + " sent out of harm, " +
                Safety.Minding.Refused + " bad spot(s) refused");

            // An empty roster returns early with this explanation instead of printing an empty
            // table.
            if (Follow.Roster.Count == 0)
            {
                sb.AppendLine("  Nothing is following you. This mod only ever moves a tame that is " +
                    "tamed, alive, and following YOU - a penned or parked animal is left exactly where " +
                    "it is.");
                return sb.ToString();
            }

            foreach (Follow.Enrolled enrolled in Follow.Roster.All)
            {
                // Queued outranks waiting, so a queued follower whose clock is also running still
                // shows queued. A WaitingSince of zero or less counts as no clock.
                string why = enrolled.Queued ? "queued"
                    : enrolled.WaitingSince > 0f ? "waiting"
                    : "keeping up";
                // float.MaxValue marks a distance that was never measured and prints as ?.
                // Otherwise the "0" format rounds, so 37.6 prints as 38m.
                string how = enrolled.LastDistance >= float.MaxValue ? "?" : enrolled.LastDistance.ToString("0") + "m";
                sb.AppendLine("  " + Pad(enrolled.Name, 22) + " " + Pad(why, 11) + " " + how);
            }

            return sb.ToString();
        }

        internal static string Pad(string value, int width)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            // A value at or over the width comes back whole rather than cut, so a long name pushes
            // the rest of its row to the right. Pad("Wolf", 6) gives "Wolf" plus two spaces, and a
            // null becomes six spaces.
            if (value.Length >= width)
            {
                return value;
            }

            return value + new string(' ', width - value.Length);
        }
    }
}
