/*
 * Drives the plug-in end to end through World, which writes the given settings text to the config
 * path, resets the static state of Minding and Relocate, captures console output and starts a
 * Host. Each test types command lines through Run, then checks creature positions, MonsterAI
 * fields, printed text or the rewritten config file. The using block matters: Dispose stops the
 * host and restores Console.Out. Test parallelization is disabled for the assembly, so tests share
 * the static state one after another.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using Heel.Follow;
using Heel.Safety;
using UnityEngine;
using Xunit;

namespace Heel.Tests
{
    /// <summary>
    ///     One test a job, through the plug-in as the start loads it and frames driven through the
    ///     local player's Update.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void LoadsWritesItsSettingsAnswersAndUnpatches()
        {
            using (var world = new World())
            {
                world.Run("heel");
                Assert.Contains("[Info: Heel] Heel 1.1.0 loaded.", world.Printed);
                Assert.Contains("Heel 1.1.0 - on", world.Printed);
                Assert.Contains("Nothing is following you.", world.Printed);
                string cfg = File.ReadAllText(World.CfgPath);
                Assert.Contains("# Seconds a follower must be adrift or stalled", cfg);
                // Twenty non-comment "key = value" lines means every setting was written back to
                // an empty file with its default.
                Assert.Equal(20, cfg.Split('\n').Count(l => !l.StartsWith("#") && l.Contains(" = ")));
                Assert.True(Harmony.HasAnyPatches(Plugin.PluginGuid));
            }

            // Checked after the using block ends, because only Dispose stops the host and so
            // removes the patches under the plug-in's GUID.
            Assert.False(Harmony.HasAnyPatches(Plugin.PluginGuid));
        }

        [Fact]
        public void SettingsAreReadClampedAndObeyed()
        {
            // CatchUpDelay 5 shortens the wait, MinRadius 99 is out of range, and Verbose turns on
            // the move log checked below.
            using (var world = new World("[Timing]\nCatchUpDelay = 5\n[Placement]\nMinRadius = 99\n" +
                "[Advanced]\nVerbose = true\n"))
            {
                world.Run("tame wolf 20 0", "wait 5");
                Assert.Equal(20f, world.At("wolf").x);
                // The wolf has not moved after the 5 s delay itself but has moved 2 s later; the
                // position is compared as a string, so only the formatted digits must match.
                world.Run("wait 2");
                Assert.Equal(new Vector3(0f, 32.2f, -30f).ToString(), world.At("wolf").ToString());
                Assert.Contains("heel: moved wolf (loaded)", world.Printed);
                // The out-of-range 99 is written back to the file clamped to 30, which is also the
                // radius the wolf landed at (z = -30).
                Assert.Contains("MinRadius = 30", File.ReadAllText(World.CfgPath));
            }

            using (var world = new World("[General]\nEnabled = false\n"))
            {
                // With the plug-in disabled, the wolf never catches up, the parked nag is not
                // armed, and a wander into smoke is accepted.
                world.Run("tame wolf 20 0", "park nag 5 0", "smoke 5 0 2", "wander nag 5 0", "wait 30");
                Assert.Equal(20f, world.At("wolf").x);
                Assert.False(world.Ai("nag").m_avoidFire);
                Assert.Contains("accepted", world.Printed);
            }
        }

        [Fact]
        public void StalledAndAdriftFollowersLandInAnArcBehindYouAndNoOthers()
        {
            // HoldWhileFighting is on so the alerted ox stays put.
            using (var world = new World("[Safety]\nHoldWhileFighting = true\n"))
            {
                world.Run("tame wolf 20 0", "tame bear -20 0", "tame boar 60 0", "tame lox 3 3",
                    "park nag 10 10", "wild deer -25 5", "tame fox 30 30", "stay fox", "tame ox 0 20",
                    "alert ox", "wait 24.9");
                Assert.Equal(60f, world.At("boar").x);
                // At 26.3 s the boar and wolf have both landed on the 5 m ring: sqrt(4.53² +
                // 2.11²) ≈ 5.
                world.Run("wait 1.4");
                Assert.Equal(-5f, world.At("boar").z, 2);
                Assert.Equal(4.53, world.At("wolf").x, 0.01);
                Assert.Equal(-2.11, world.At("wolf").z, 0.01);
                Assert.Equal(-20f, world.At("bear").x);
                // The bear lands half a second after the wolf, on the mirrored slot.
                world.Run("wait 0.5");
                Assert.Equal(-4.53, world.At("bear").x, 0.01);
                Assert.Equal(-2.11, world.At("bear").z, 0.01);
                // Nothing else moves: the lox is close, the nag is parked, the deer is wild, the
                // fox was told to stay and the ox is in a fight.
                Assert.Equal(new[] { 3f, 10f, -25f, 30f, 0f },
                    new[] { "lox", "nag", "deer", "fox", "ox" }.Select(n => world.At(n).x));
            }
        }

        [Fact]
        public void LandsOnTheFirstSafeRingAndWaitsWhereNoneIs()
        {
            using (var world = new World())
            {
                // Rings are 3.5 m apart, so z = -5 is rejected for water (floor 30.4), -8.5 for
                // the ward, -12 for having no ground. The wolf lands on the fourth ring at -15.5,
                // 0.2 above the default ground of 32.
                world.Run("ground 0 -5 1 30.4", "ward 0 -8.5 1", "ground 0 -12 1 none", "tame wolf 20 0",
                    "wait 27");
                Assert.Equal(new Vector3(0f, 32.2f, -15.5f).ToString(), world.At("wolf").ToString());

                // With no ground anywhere within 100 m, the boar waits in place however long the
                // clock runs.
                world.Run("stay wolf", "ground 0 0 100 none", "walk 0 1", "tame boar 20 0", "wait 30");
                Assert.Equal(20f, world.At("boar").x);
                world.Run("ground 0 0 100 31", "wait 1");
                // Once ground returns at 31, the boar lands 5 m behind the player, who has walked
                // to z = 1, and 0.2 above the floor.
                Assert.Equal(new Vector3(0f, 31.2f, -4f).ToString(), world.At("boar").ToString());
            }
        }

        [Fact]
        public void AFollowerLeftInAnUnloadedAreaIsMovedByItsRecord()
        {
            using (var world = new World())
            {
                // Walking 300 m away unloads the wolf, so it drops out of GetAllCharacters.
                world.Run("tame wolf 30 0", "wait 3", "walk 0 300", "wait 1");
                Assert.DoesNotContain(world.Host.Creature("wolf"), Character.GetAllCharacters());
                world.Run("wait 25");
                Assert.Contains(world.Host.Creature("wolf"), Character.GetAllCharacters());
                // After the catch-up delay it is brought back from its record to 5 m behind the
                // player (300 - 5) and appears in the loaded set again.
                Assert.Equal(new Vector3(0f, 32.2f, 295f).ToString(), world.At("wolf").ToString());
            }
        }

        [Fact]
        public void ParkedTamesAreArmedAndSentOutOfSmokeAndHarmfulTraps()
        {
            using (var world = new World())
            {
                // The nag stands in smoke and the lox inside a harmful trap's reach. The ox sits
                // by a "spare" trap and the wolf is tamed but not parked.
                world.Run("park nag 5 0", "smoke 5 0 2", "park lox 0 10", "trap 2 12 2", "park ox -10 0",
                    "trap -10 2 1.5 spare", "tame wolf 2 12", "wander nag 9 9", "wander lox 9 9",
                    "wander ox 9 9", "wander wolf 9 9", "wait 1");
                // Only parked tames are armed with the avoid flags, and wander targets are cleared
                // only for the two in harm.
                Assert.True(world.Ai("nag").m_avoidFire && world.Ai("nag").m_avoidLava && world.Ai("nag").m_avoidWater);
                Assert.Null(world.Ai("nag").m_randomMoveTarget);
                Assert.Null(world.Ai("lox").m_randomMoveTarget);
                Assert.NotNull(world.Ai("ox").m_randomMoveTarget);
                Assert.NotNull(world.Ai("wolf").m_randomMoveTarget);
                Assert.False(world.Ai("wolf").m_avoidFire);
                // Three parked tames are guarded, and two of them are nudged out of harm.
                Assert.Equal(3, Minding.Guarded);
                Assert.Equal(2, Minding.Nudged);
            }
        }

        [Fact]
        public void WanderPointsInHarmAreRefusedForParkedTamesOnly()
        {
            using (var world = new World())
            {
                // The trap at (0, -10) has radius 2, so with the 1.5 m margin it reaches 3.5 m;
                // the point (0, -13) lies 3 m away and is refused.
                world.Run("park nag 0 10", "tame wolf 2 2", "park ox -10 0", "smoke 5 0 2", "trap 0 -10 2",
                    "trap -10 5 2 spare", "wander nag 5 0", "wander nag 0 -13", "wander nag 15 0",
                    "wander wolf 5 0", "wander ox -10 5");
                Assert.Contains("nag: wander to (5.0, 32.0, 0.0) refused", world.Printed);
                Assert.Contains("nag: wander to (0.0, 32.0, -13.0) refused", world.Printed);
                Assert.Contains("nag: wander to (15.0, 32.0, 0.0) accepted", world.Printed);
                Assert.Contains("wolf: wander to (5.0, 32.0, 0.0) accepted", world.Printed);
                // The wolf is not parked and the ox's hazard is a "spare" trap, so both of their
                // wanders are accepted.
                Assert.Contains("ox: wander to (-10.0, 32.0, 5.0) accepted", world.Printed);
            }
        }

        [Fact]
        public void HeelReportsEachFollower()
        {
            using (var world = new World())
            {
                // The wolf at 20 m has started its clock. The lox at (3, 3) is about 4.24 m away,
                // printed as 4m, and counts as keeping up. The parked nag is minded but is not one
                // of the followers.
                world.Run("tame wolf 20 0", "tame lox 3 3", "park nag 5 5", "wait 3", "heel");
                Assert.Contains("following you: 2    clock running: 1    brought in: 0", world.Printed);
                Assert.Contains("minding 1 parked tame(s)", world.Printed);
                Assert.Contains("  wolf                   waiting     20m", world.Printed);
                Assert.Contains("  lox                    keeping up  4m", world.Printed);
            }
        }
    }
}
