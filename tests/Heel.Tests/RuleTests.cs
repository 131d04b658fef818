/*
 * Calls the pure decision functions directly with literal inputs, one row per branch, so the row
 * order shows which test each function makes first. Two cases carry state: Roster keeps a static
 * table, cleared before and after, and Recall.Consider reads HeelConfig, which is bound to a
 * throwaway file in the temp folder first. Expected enum values are passed as object and compared
 * against the result cast to object.
 */
using System.IO;
using BepInEx.Configuration;
using Heel.Commands;
using Heel.Config;
using Heel.Follow;
using Heel.Safety;
using UnityEngine;
using Xunit;

namespace Heel.Tests
{
    /// <summary>
    ///     The rules the jobs rest on, one case a branch.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// With a 12 m near limit, a 40 m far limit and a 0.5 m minimum gain, 45 m is Adrift and 12
        /// m is WithYou. Going from 20.5 to 20 gains exactly 0.5 and counts as Closing, while 20.4
        /// to 20 gains only 0.4 and is Stalled.
        /// </summary>
        [Theory]
        [InlineData(45f, 60f, Standing.Adrift)]
        [InlineData(12f, 30f, Standing.WithYou)]
        [InlineData(20f, 20.5f, Standing.Closing)]
        [InlineData(20f, 20.4f, Standing.Stalled)]
        public void ProgressJudgesAdriftThenWithYouThenClosingThenStalled(float distance, float before,
            object expected)
        {
            Assert.Equal(expected, (object)Progress.Judge(distance, before, 12f, 40f, 0.5f));
        }

        /// <summary>
        /// A mark of 0 never elapses. From 10, 25 s have passed at 35 inclusive but not at 34.9.
        /// </summary>
        [Theory]
        [InlineData(0f, 100f, false)]
        [InlineData(10f, 34.9f, false)]
        [InlineData(10f, 35f, true)]
        public void ProgressElapsedCountsFromTheMarkOnly(float since, float now, bool expected)
        {
            Assert.Equal(expected, Progress.Elapsed(since, now, 25f));
        }

        [Fact]
        public void ArcSpreadFansARingAndPutsALoneOneDeadBehind()
        {
            // A lone slot sits at 0°. Five slots span ±60° in steps of 120/4 = 30, so the fourth
            // is at -60 + 3·30 = 30.
            Assert.Equal(0f, Arc.Spread(0, 1, 60f));
            Assert.Equal(-60f, Arc.Spread(0, 5, 60f));
            Assert.Equal(30f, Arc.Spread(3, 5, 60f));
        }

        [Theory]
        [InlineData(0, 1, 1f, -5f, 0f)]
        // The sixth of six is alone on the second ring, so it stands dead behind.
        [InlineData(5, 6, 1f, -8.5f, 0f)]
        // The seventh of seven shares the second ring with one other, so it takes the arc's end.
        [InlineData(6, 7, 1f, -4.25f, 7.36f)]
        // Looking straight up there is no heading, and +z stands in for it.
        [InlineData(0, 1, 0f, 0f, -5f)]
        public void ArcSlotStandsBehindTheHeadingFiveToARing(int index, int count, float east, float x, float z)
        {
            // The heading is (east, 1 - east, 0), with a 5 m first ring, 3.5 m between rings and a
            // 60° arc. The slot is a flat offset, so y is always 0.
            Vector3 slot = Arc.Slot(index, count, new Vector3(east, 1f - east, 0f), 5f, 3.5f, 60f);
            Assert.Equal(x, slot.x, 0.01);
            Assert.Equal(0f, slot.y);
            Assert.Equal(z, slot.z, 0.01);
        }

        /// <summary>
        /// Water is 30 and the margin 0.5, so a floor of 30.4 is water and 30.5 just clears it. The
        /// ward is only checked after that.
        /// </summary>
        [Theory]
        [InlineData(false, 40f, false, Verdict.NoGround)]
        [InlineData(true, 30.4f, false, Verdict.Water)]
        [InlineData(true, 30.5f, true, Verdict.Warded)]
        [InlineData(true, 30.5f, false, Verdict.Ok)]
        public void LandingJudgesGroundThenWaterThenWard(bool found, float floor, bool warded, object expected)
        {
            Assert.Equal(expected, (object)Landing.Judge(found, floor, 30f, 0.5f, warded));
        }

        /// <summary>
        /// A missing AI or a dead creature is Gone before tameness or ownership is looked at.
        /// </summary>
        [Theory]
        [InlineData(false, true, true, true, Claim.Gone)]
        [InlineData(true, false, true, true, Claim.Gone)]
        [InlineData(true, true, false, true, Claim.Untamed)]
        [InlineData(true, true, true, false, Claim.SomeoneElses)]
        [InlineData(true, true, true, true, Claim.Yours)]
        public void FollowersJudgeByWhatCanBeSeen(bool hasAi, bool alive, bool tamed, bool mine, object expected)
        {
            Assert.Equal(expected, (object)Followers.Judge(hasAi, alive, tamed, mine));
        }

        [Theory]
        [InlineData(false, true, true, Claim.Untamed)]
        [InlineData(true, true, true, Claim.Yours)]
        [InlineData(true, false, false, Claim.NotFollowing)]
        [InlineData(true, true, false, Claim.SomeoneElses)]
        public void FollowersJudgeTellsFollowingNobodyFromSomeoneElse(bool tamed, bool hasTarget, bool mine,
            object expected)
        {
            // The overload with a target tells a tame following nobody (NotFollowing) from one
            // following someone else.
            Assert.Equal(expected, (object)Followers.Judge(true, true, tamed, hasTarget, mine));
            // Dead stays Gone whatever the other flags are.
            Assert.Equal(Claim.Gone, Followers.Judge(true, false, tamed, hasTarget, mine));
        }

        /// <summary>
        /// A hazard is harmful only when it hits characters, hits friends, and deals more than zero
        /// damage.
        /// </summary>
        [Theory]
        [InlineData(true, true, 5f, true)]
        [InlineData(true, false, 5f, false)]
        [InlineData(false, true, 5f, false)]
        [InlineData(true, true, 0f, false)]
        public void HazardIsHarmfulOnlyWhenItHitsFriendsForDamage(bool characters, bool friendly, float damage,
            bool expected)
        {
            Assert.Equal(expected, Hazard.Harmful(characters, friendly, damage));
        }

        [Fact]
        public void HazardReachesToItsRadiusAndMarginInclusive()
        {
            // Radius 2 plus margin 1.5 reaches exactly 3.5, and 3.6 is out.
            Assert.True(Hazard.Reaches(3.5f, 2f, 1.5f));
            Assert.False(Hazard.Reaches(3.6f, 2f, 1.5f));
        }

        [Fact]
        public void RosterEnrolsOnceKeepsANameAndForgetsTheUnseen()
        {
            Roster.Clear();
            Enrolled wolf = Roster.Enrol(new ZDOID(1), "wolf", 10f);
            // Enrolling the same id again returns the same entry, keeps its name over an empty one
            // and refreshes its seen time to 50.
            Assert.Same(wolf, Roster.Enrol(new ZDOID(1), string.Empty, 50f));
            Assert.Equal("wolf", wolf.Name);
            Roster.Enrol(new ZDOID(2), "boar", 20f);

            // At 330 with a 300 s limit, the boar last seen at 20 is 310 s old and forgotten,
            // while the wolf at 50 is 280 s old and kept.
            Assert.Equal(1, Roster.Forget(330f, 300f));
            Assert.Null(Roster.Get(new ZDOID(2)));
            Assert.Same(wolf, Roster.Get(new ZDOID(1)));
            Roster.Clear();
        }

        [Fact]
        public void RecallConsiderStartsKeepsResetsAndHoldsTheClock()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            HeelConfig.Bind(new ConfigFile(path));
            var entry = new Enrolled();

            // At an unchanged 20 m, the first call leaves the clock at 0 and the second starts it
            // at 6.
            Recall.Consider(entry, 20f, 5f, false);
            Assert.Equal(0f, entry.WaitingSince);
            Recall.Consider(entry, 20f, 6f, false);
            Assert.Equal(6f, entry.WaitingSince);
            // Far and fighting, with HoldWhileFighting at its default, keeps the running clock.
            Recall.Consider(entry, 50f, 7f, true);
            Assert.Equal(6f, entry.WaitingSince);

            entry.Queued = true;
            // Coming within 5 m resets the clock and clears Queued.
            Recall.Consider(entry, 5f, 8f, false);
            Assert.Equal(0f, entry.WaitingSince);
            Assert.False(entry.Queued);

            HeelConfig.HoldWhileFighting.Value = true;
            // With HoldWhileFighting on, a fight keeps the clock from starting.
            Recall.Consider(entry, 50f, 9f, true);
            Assert.Equal(0f, entry.WaitingSince);
            File.Delete(path);
        }

        [Fact]
        public void RelocateChoosesTheLoadedObjectThenTheRecord()
        {
            // The loaded object is preferred over the record, and with neither the follower is
            // Unreachable.
            Assert.Equal(Route.Loaded, Relocate.Choose(true, true));
            Assert.Equal(Route.ByRecord, Relocate.Choose(false, true));
            Assert.Equal(Route.Unreachable, Relocate.Choose(false, false));
        }

        [Fact]
        public void HeelPadsToWidthAndNeverCuts()
        {
            // Null pads to all spaces, and a longer name is returned whole.
            Assert.Equal("   ", HeelCommand.Pad(null, 3));
            Assert.Equal("ox  ", HeelCommand.Pad("ox", 4));
            Assert.Equal("wolves", HeelCommand.Pad("wolves", 3));
        }
    }
}
