// Stand-in for the part of HarmonyX, the Harmony that the game's BepInEx ships, that the served
// Lib.Harmony lacks: Harmony.UnpatchSelf, handed on to Lib.Harmony's UnpatchAll.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        /// <summary>
        ///     Removes every patch that this Harmony instance made, and no other's.
        /// </summary>
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
