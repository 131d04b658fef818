using Heel.Config;
using UnityEngine;

namespace Heel.Safety
{
    /// <summary>
    /// Whether a point is dangerous to stand on: inside smoke, or within reach of a harmful Aoe.
    /// </summary>
    internal static class Ground
    {
        // Looked up by layer name once, then kept.
        private static int SmokeMask
        {
            get
            {
                // -1 marks a mask not yet looked up, so the layer-name lookup happens only once
                // until ResetForTests.
                if (_smokeMask == -1)
                {
                    _smokeMask = LayerMask.GetMask("smoke");
                }
                return _smokeMask;
            }
        }

        internal static void ResetForTests()
        {
            _smokeMask = -1;
        }

        /// <summary>
        /// The first peril at a point that the config asks to avoid, smoke before traps.
        /// </summary>
        internal static Peril At(Vector3 point)
        {
            // Smoke is tested first, so a point that is both smoky and trapped reports Smoke.
            if (HeelConfig.AvoidSmoke.Value && InSmoke(point))
            {
                return Peril.Smoke;
            }
            if (HeelConfig.AvoidTraps.Value && InTrap(point))
            {
                return Peril.Trap;
            }
            return Peril.None;
        }

        /// <summary>
        /// A sphere check on the smoke layer, half a metre above the point.
        /// </summary>
        internal static bool InSmoke(Vector3 point)
        {
            try
            {
                return Physics.CheckSphere(point + Vector3.up * 0.5f, 0.5f, SmokeMask);
            }
            catch (System.Exception)
            {
                // A point Unity rejects must not throw out of the game's own pathfinding.
                return false;
            }
        }

        /// <summary>
        /// A harmful Aoe whose radius, plus the margin, reaches the point. Every loaded Aoe is looked at,
        /// since a wide one reaches farther than its own collider.
        /// </summary>
        internal static bool InTrap(Vector3 point)
        {
            float margin = HeelConfig.TrapMargin.Value;
            Aoe[] hits = Object.FindObjectsOfType<Aoe>();
            for (int i = 0; i < hits.Length; i++)
            {
                Aoe aoe = hits[i];
                if (aoe == null)
                {
                    continue;
                }

                bool reaches = Hazard.Harmful(aoe.m_hitCharacters, aoe.m_hitFriendly, Damage(aoe));
                // Distance is measured to the Aoe's transform. For example, with radius 2 and margin
                // 1.5, a point 3.4 m away reaches and one 3.6 m away does not.
                if (reaches && Hazard.Reaches(Vector3.Distance(point, aoe.transform.position), aoe.m_radius,
                    margin))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The Aoe's total damage, structure and elemental alike.
        /// </summary>
        internal static float Damage(Aoe aoe)
        {
            if (aoe == null)
            {
                return 0f;
            }

            HitData.DamageTypes d = aoe.m_damage;
            // All damage fields are summed, so an Aoe that does only elemental damage still counts
            // as harmful.
            return d.m_damage + d.m_blunt + d.m_slash + d.m_pierce + d.m_fire + d.m_frost + d.m_lightning +
                   d.m_poison + d.m_spirit;
        }

        /// <summary>
        /// Every peril at a point, whatever the config switches say.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Peril> All(Vector3 point)
        {
            // Ignores the config switches, unlike At, and can return both perils for one point.
            var perils = new System.Collections.Generic.List<Peril>();
            if (InSmoke(point))
            {
                perils.Add(Peril.Smoke);
            }
            if (InTrap(point))
            {
                perils.Add(Peril.Trap);
            }
            return perils;
        }

        private static int _smokeMask = -1;
    }
}
