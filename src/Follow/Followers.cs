using UnityEngine;

namespace Heel.Follow
{
    /// <summary>
    /// Which followers belong to which player. The owner is the player whose GameObject is the
    /// creature's follow target, not a name.
    /// </summary>
    internal static class Followers
    {
        /// <summary>
        /// Whose follower a character is, judged only on what it can be seen to be.
        /// </summary>
        internal static Claim Judge(bool hasAi, bool alive, bool tamed, bool followingMe)
        {
            if (!hasAi || !alive)
            {
                return Claim.Gone;
            }

            if (!tamed)
            {
                return Claim.Untamed;
            }

            if (!followingMe)
            {
                return Claim.SomeoneElses;
            }

            return Claim.Yours;
        }

        /// <summary>
        /// As above, but tells a creature following nobody apart from one following someone else.
        /// </summary>
        internal static Claim Judge(bool hasAi, bool alive, bool tamed, bool hasFollowTarget,
            bool followingMe)
        {
            if (!hasAi || !alive)
            {
                return Claim.Gone;
            }

            if (!tamed)
            {
                return Claim.Untamed;
            }

            // Being followed by this player wins before the no-target check. The two Judge
            // overloads give different claims for the same creature that follows nobody.
            if (followingMe)
            {
                return Claim.Yours;
            }

            if (!hasFollowTarget)
            {
                return Claim.NotFollowing;
            }

            return Claim.SomeoneElses;
        }

        /// <summary>
        /// A character's claim with respect to a player, read from its MonsterAI's follow target.
        /// </summary>
        internal static Claim Of(Character character, Player player)
        {
            if (character == null || player == null)
            {
                return Claim.Gone;
            }

            MonsterAI ai = character.GetComponent<MonsterAI>();
            if (ai == null)
            {
                return Claim.Gone;
            }

            GameObject target = ai.GetFollowTarget();
            // The owner is found by reference to the player's GameObject, so a player of the same
            // name does not count.
            bool followingMe = target != null && ReferenceEquals(target, player.gameObject);

            return Judge(true, !character.IsDead(), character.IsTamed(), target != null, followingMe);
        }
    }
}
