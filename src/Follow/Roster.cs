using System.Collections.Generic;

namespace Heel.Follow
{
    /// <summary>
    /// One tamed follower, known to the local client: its id, what it is called, and what the catch-up
    /// has observed about it.
    /// </summary>
    internal sealed class Enrolled
    {
        internal ZDOID Id;
        internal string Name = string.Empty;

        /// <summary>
        /// When it started being behind and staying there. Zero while it is with you, or after it last
        /// caught up.
        /// </summary>
        internal float WaitingSince;

        /// <summary>
        /// The last distance measured, so a sample can tell stillness from closing ground.
        /// </summary>
        internal float LastDistance = float.MaxValue;

        /// <summary>
        /// Set on every sample that sees the follower; Roster.Forget ages entries by this value.
        /// </summary>
        internal float LastSeen;
        internal bool Queued;
    }

    /// <summary>
    /// The local client's memory of its tamed followers between samples.
    /// </summary>
    internal static class Roster
    {
        internal static int Count
        {
            get
            {
                return Book.Count;
            }
        }

        internal static IEnumerable<Enrolled> All
        {
            get
            {
                // This is the live dictionary view, so the roster must not be changed while it is
                // being walked.
                return Book.Values;
            }
        }

        internal static void Clear()
        {
            Book.Clear();
        }

        /// <summary>
        /// The entry for a follower, or null.
        /// </summary>
        internal static Enrolled Get(ZDOID id)
        {
            Enrolled entry;
            return Book.TryGetValue(id, out entry) ? entry : null;
        }

        internal static Enrolled Enrol(ZDOID id, string name, float now)
        {
            Enrolled entry;
            if (!Book.TryGetValue(id, out entry))
            {
                entry = new Enrolled { Id = id };
                Book[id] = entry;
            }

            // A blank name never overwrites a name already known.
            if (!string.IsNullOrEmpty(name))
            {
                entry.Name = name;
            }

            entry.LastSeen = now;
            return entry;
        }

        /// <summary>
        /// Forget a follower outright, without waiting for it to go stale.
        /// </summary>
        internal static void Strike(ZDOID id)
        {
            Book.Remove(id);
        }

        /// <summary>
        /// Let go of followers not seen for a while — dead, destroyed, or unloaded for good. Returns
        /// how many went.
        /// </summary>
        internal static int Forget(float now, float after)
        {
            List<ZDOID> gone = null;
            // Keys are gathered first and removed afterwards, since a Dictionary cannot be changed
            // while it is being enumerated.
            foreach (KeyValuePair<ZDOID, Enrolled> pair in Book)
            {
                // Kept while unseen for less than after. An after of zero or less drops every
                // entry on every sample.
                if (now - pair.Value.LastSeen < after)
                {
                    continue;
                }

                gone = gone ?? new List<ZDOID>();
                gone.Add(pair.Key);
            }

            if (gone == null)
            {
                return 0;
            }

            foreach (ZDOID id in gone)
            {
                Book.Remove(id);
            }

            return gone.Count;
        }

        /// <summary>
        /// Whether an entry has gone long enough unseen to be dropped.
        /// </summary>
        internal static bool Stale(float lastSeen, float now, float after)
        {
            return now - lastSeen >= after;
        }

        private static readonly Dictionary<ZDOID, Enrolled> Book =
            new Dictionary<ZDOID, Enrolled>();
    }
}
