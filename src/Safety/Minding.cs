using System.Collections.Generic;
using Heel.Config;
using Heel.Util;
using HarmonyLib;
using UnityEngine;

namespace Heel.Safety
{
    /// <summary>
    /// Keeps tamed creatures that follow nobody out of harm: sets their avoidance flags, resets the wander
    /// of one standing in a hazard, and refuses wander points that lie in one.
    /// </summary>
    internal static class Minding
    {
        /// <summary>
        /// How often, in seconds, the tamed creatures are swept.
        /// </summary>
        internal const float SweepInterval = 2f;

        /// <summary>
        /// Starts at zero, so the first Tick after load or reset sweeps at once.
        /// </summary>
        private static float _nextSweep;

        // Totals for the console.
        internal static int Guarded { get; private set; }

        internal static int Nudged { get; private set; }

        internal static int Refused { get; private set; }

        internal static void ResetForTests()
        {
            _nextSweep = 0f;
            Guarded = 0;
            Nudged = 0;
            Refused = 0;
            Ground.ResetForTests();
        }

        /// <summary>
        /// Called from Player.Update, and sweeps the tamed creatures at most once per interval.
        /// </summary>
        internal static void Tick(float now)
        {
            if (HeelConfig.Enabled == null || !HeelConfig.Enabled.Value)
            {
                return;
            }

            if (!HeelConfig.MindHazards.Value)
            {
                return;
            }

            // Sweeps at most every SweepInterval seconds, since every character in the scene is
            // scanned.
            if (now < _nextSweep)
            {
                return;
            }

            // The next sweep is scheduled before the scan, so a throw inside the scan still waits
            // a full interval before trying again.
            _nextSweep = now + SweepInterval;
            List<Character> all = Character.GetAllCharacters();
            if (all == null)
            {
                return;
            }

            int guarded = 0;
            for (int i = 0; i < all.Count; i++)
            {
                Character character = all[i];
                if (character == null)
                {
                    continue;
                }

                MonsterAI ai = character.GetComponent<MonsterAI>();
                if (ai == null || !Hazard.Guards(character.IsTamed(), !character.IsDead(),
                    ai.GetFollowTarget() != null))
                {
                    continue;
                }

                guarded++;
                Arm(ai);
                Rescue(character, ai);
            }
            // Guarded is a count from the latest sweep, while Nudged and Refused keep adding up
            // until reset.
            Guarded = guarded;
        }

        /// <summary>
        /// Set the avoidance flags the config asks for. A flag already set is never cleared.
        /// </summary>
        internal static void Arm(MonsterAI ai)
        {
            bool fire;
            bool lava;
            bool water;
            Hazard.Switches(HeelConfig.AvoidFire.Value, HeelConfig.AvoidLava.Value,
                HeelConfig.AvoidWater.Value, out fire, out lava, out water);

            // Flags are only ever set, so turning a switch off in the config does not clear a flag
            // already set on a creature.
            if (fire)
            {
                ai.m_avoidFire = true;
            }

            if (lava)
            {
                ai.m_avoidLava = true;
            }

            if (water)
            {
                ai.m_avoidWater = true;
            }
        }

        /// <summary>
        /// Reset the wander of a creature standing in a hazard, so it picks a new point.
        /// </summary>
        internal static void Rescue(Character character, MonsterAI ai)
        {
            Peril peril = Ground.At(character.transform.position);
            if (peril == Peril.None)
            {
                return;
            }

            // Throws away the current wander target so the creature chooses another. A creature
            // still inside the hazard is nudged again on every sweep.
            ai.ResetRandomMovement();
            Nudged++;
            Log.Debug($"heel: {character.m_name} is standing in {peril}, sending it off");
        }

        /// <summary>
        /// Whether this AI is one to judge: a tamed, living MonsterAI with no follow target.
        /// </summary>
        internal static bool Applies(BaseAI ai)
        {
            MonsterAI monster = ai as MonsterAI;
            if (monster == null)
            {
                return false;
            }

            Character character = ai.GetComponent<Character>();
            if (character == null)
            {
                return false;
            }

            return Hazard.Guards(character.IsTamed(), !character.IsDead(), monster.GetFollowTarget() != null);
        }

        /// <summary>
        /// A wander point the game accepted is refused when it lies in a hazard, for the creatures
        /// this applies to.
        /// </summary>
        [HarmonyPatch(typeof(BaseAI), nameof(BaseAI.IsValidRandomMovePoint))]
        internal static class Validate
        {
            [HarmonyPostfix]
            private static void Postfix(BaseAI __instance, Vector3 point, ref bool __result)
            {
                // Only points the game already accepted are checked, so the patch can reject
                // points but never approve them.
                if (!__result)
                {
                    return;
                }

                if (HeelConfig.Enabled == null || !HeelConfig.Enabled.Value)
                {
                    return;
                }

                if (!HeelConfig.MindHazards.Value)
                {
                    return;
                }

                try
                {
                    if (!Applies(__instance))
                    {
                        return;
                    }

                    if (Ground.At(point) == Peril.None)
                    {
                        return;
                    }

                    // Refusing the point makes the game pick another one. Refused counts these
                    // points, not creatures.
                    __result = false;
                    Refused++;
                }
                catch (System.Exception e)
                {
                    // A missing component or a lost instance must not take out the game's pathfinding.
                    Log.Error("Heel hit an error judging a wander point: " + e);
                }
            }
        }
    }
}
