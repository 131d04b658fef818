using System.Collections.Generic;
using Heel.Config;
using Heel.Util;
using UnityEngine;

namespace Heel.Follow
{
    /// <summary>
    /// The catch-up: the local player's followers that stay adrift or stalled for too long are queued,
    /// then landed one at a time on safe ground in an arc behind the player.
    /// </summary>
    internal static class Recall
    {
        /// <summary>
        /// How often, in seconds, follower state is sampled.
        /// </summary>
        internal const float SampleInterval = 1f;

        private static float _nextSample;
        private static float _nextRelease;
        private static int _slot;
        private static int _batch;

        // Totals for the console.
        internal static int Waiting { get; private set; }

        internal static int Arrived { get; private set; }

        internal static void ResetForTests()
        {
            // Zero means the first Tick samples and releases at once.
            _nextSample = 0f;
            _nextRelease = 0f;
            _slot = 0;
            _batch = 0;
            Ready.Clear();
            Roster.Clear();
            Waiting = 0;
            Arrived = 0;
        }

        /// <summary>
        /// Called every frame from Player.Update: samples the followers once per interval and releases
        /// queued ones.
        /// </summary>
        internal static void Tick(Player player, float now)
        {
            if (player == null || HeelConfig.Enabled == null || !HeelConfig.Enabled.Value)
            {
                return;
            }

            if (now >= _nextSample)
            {
                _nextSample = now + SampleInterval;
                Sample(player, now);
            }

            // Release runs every frame, while sampling runs only once per SampleInterval.
            Release(player, now);
        }

        /// <summary>
        /// One sweep of the scene: find the local player's followers, remember where each stands, and
        /// gather whichever have been behind for too long.
        /// </summary>
        private static void Sample(Player player, float now)
        {
            List<Character> all = Character.GetAllCharacters();
            if (all == null)
            {
                return;
            }

            Vector3 me = player.transform.position;

            foreach (Character character in all)
            {
                if (character == null)
                {
                    continue;
                }

                ZNetView view = character.GetComponent<ZNetView>();
                if (view == null || !view.IsValid())
                {
                    continue;
                }

                // Entries are keyed by ZDOID, so the same creature keeps its record after being
                // unloaded and loaded again.
                ZDOID id = view.GetZDO().m_uid;
                Claim claim = Followers.Of(character, player);

                if (claim != Claim.Yours)
                {
                    // Handed to someone else, told to stop, or gone — let go of its record entirely,
                    // rather than carrying its stopwatch into a command that isn't the player's.
                    Enrolled dropped = Roster.Get(id);
                    if (dropped != null)
                    {
                        Roster.Strike(id);
                        // Removing the entry from Ready as well keeps Release from landing a
                        // follower that no longer belongs to this player.
                        Ready.Remove(dropped);
                    }

                    continue;
                }

                Enrolled entry = Roster.Enrol(id, character.m_name, now);
                float distance = Vector3.Distance(me, character.transform.position);
                Consider(entry, distance, now, Fighting(character));
            }

            // Followers left unseen, say out of the loaded area, keep their entries only until
            // ForgetAfter has passed.
            Roster.Forget(now, HeelConfig.ForgetAfter.Value);
            Sweep(now);
        }

        /// <summary>
        /// Decide what one sample step means for a follower: has it started waiting, kept waiting, or
        /// caught up. Pure so the judgement can be tested without a scene.
        /// </summary>
        internal static void Consider(Enrolled entry, float distance, float now, bool fighting)
        {
            Standing step = Progress.Judge(distance, entry.LastDistance, HeelConfig.WithYouDistance.Value,
                HeelConfig.AdriftDistance.Value, HeelConfig.ClosingBy.Value);
            // The distance is stored before any early return, so the next sample compares against
            // this one.
            entry.LastDistance = distance;

            bool holding = fighting && HeelConfig.HoldWhileFighting.Value;
            if (!Progress.Waiting(step) || holding)
            {
                // Catching up, or holding while fighting, resets the clock, clears Queued and takes
                // the entry out of Ready, so it is not landed on a turn it no longer needs.
                entry.WaitingSince = 0f;
                entry.Queued = false;
                Ready.Remove(entry);
                return;
            }

            // Only the first waiting sample sets the mark; later ones keep the original start
            // time.
            if (entry.WaitingSince <= 0f)
            {
                entry.WaitingSince = now;
            }
        }

        private static void Sweep(float now)
        {
            int waiting = 0;
            foreach (Enrolled entry in Roster.All)
            {
                if (entry.WaitingSince > 0f)
                {
                    waiting++;
                }

                // Queued keeps an entry from being added to Ready twice.
                if (!entry.Queued && Progress.Elapsed(entry.WaitingSince, now,
                    HeelConfig.CatchUpDelay.Value))
                {
                    entry.Queued = true;
                    Ready.Add(entry);
                }
            }

            Waiting = waiting;
        }

        /// <summary>
        /// Whether this creature is mid-fight: an alerted MonsterAI.
        /// </summary>
        private static bool Fighting(Character character)
        {
            MonsterAI ai = character.GetComponent<MonsterAI>();
            return ai != null && ai.IsAlerted();
        }

        // The queue of followers waiting their turn to land, and the spacing that keeps them from
        // arriving all at once in a clump.
        private static readonly List<Enrolled> Ready = new List<Enrolled>();

        private static void Release(Player player, float now)
        {
            if (Ready.Count == 0)
            {
                // Nobody is waiting, so the next landing starts a fresh batch.
                _slot = 0;
                // Slots are only reset once Ready is empty, so a long stream of arrivals keeps
                // filling outward.
                _batch = 0;
                return;
            }

            if (now < _nextRelease)
            {
                return;
            }

            // The spacing starts before the landing is tried, so a failed landing also waits a
            // full ArrivalSpacing before the next try.
            _nextRelease = now + HeelConfig.ArrivalSpacing.Value;

            // The batch covers everyone already placed plus everyone still queued, and never shrinks
            // while it lasts, so no later arrival moves an earlier one's spot.
            if (_batch < Ready.Count + _slot)
            {
                // For example, with 3 followers queued and 2 already placed, the batch becomes 5.
                _batch = Ready.Count + _slot;
            }

            Enrolled take = Ready[0];
            Ready.RemoveAt(0);

            if (Land(player, take, _slot, _batch))
            {
                // Each follower gets its own place in the current batch.
                _slot++;
                take.WaitingSince = 0f;
                take.Queued = false;
                // MaxValue makes the first sample after landing read as closing, not stalled.
                take.LastDistance = float.MaxValue;
                Arrived++;
                return;
            }

            // Nowhere safe yet: back of the queue, to try again on a later turn.
            take.Queued = true;
            // A failed landing leaves _slot unchanged, so the next follower tries the same place.
            Ready.Add(take);
        }

        /// <summary>
        /// Try the follower's place in each ring outward, up to six rings, until one is on dry,
        /// unwarded ground, and move the follower there.
        /// </summary>
        private static bool Land(Player player, Enrolled entry, int slot, int batch)
        {
            ZoneSystem zones = ZoneSystem.instance;
            if (zones == null)
            {
                return false;
            }

            Vector3 origin = player.transform.position;
            Vector3 forward = player.transform.forward;

            for (int ring = 0; ring < 6; ring++)
            {
                // Each outer try keeps the follower's place but moves it one ring out, and the
                // batch grows to match so the angle spread stays the same.
                int index = slot + ring * Arc.PerRing;
                Vector3 offset = Arc.Slot(index, batch + ring * Arc.PerRing, forward, HeelConfig.MinRadius.Value,
                    HeelConfig.RingStep.Value, HeelConfig.ArcHalfWidth.Value);
                Vector3 candidate = origin + offset;

                float floor;
                if (!zones.FindFloor(candidate, out floor))
                {
                    continue;
                }

                // Passing 0 as the radius tests the ward at the candidate point itself.
                bool warded = !PrivateArea.CheckAccess(candidate, 0f, false, true);
                Verdict verdict = Landing.Judge(true, floor, zones.m_waterLevel, HeelConfig.WaterClearance.Value,
                    warded);
                if (verdict != Verdict.Ok)
                {
                    Log.Debug($"heel: slot {index} for {entry.Name} rejected - {verdict}");
                    continue;
                }

                // A Move that refuses returns false, so the follower goes back into the queue.
                return Relocate.Move(entry.Id, Landing.OnFloor(candidate, floor, 0.2f), entry.Name);
            }

            Log.Debug("heel: nowhere safe behind you for " + entry.Name + " yet");
            return false;
        }
    }
}
