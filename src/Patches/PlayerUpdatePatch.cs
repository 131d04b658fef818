using Heel.Follow;
using Heel.Safety;
using Heel.Util;
using HarmonyLib;
using UnityEngine;

namespace Heel.Patches
{
    /// <summary>
    /// Player.Update drives the catch-up and the hazard sweep, for the local player only.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.Update))]
    internal static class PlayerUpdatePatch
    {
        private static bool _shouted;

        [HarmonyPostfix]
        private static void Postfix(Player __instance)
        {
            // On a server or with other players around, Player.Update runs for every player, so
            // only the local one drives Recall and Minding.
            if (__instance == null || __instance != Player.m_localPlayer)
            {
                return;
            }

            try
            {
                Recall.Tick(__instance, Time.time);
                Minding.Tick(Time.time);
            }
            catch (System.Exception e)
            {
                // Say it once; a thousand lines a second fixes nothing and buries the log.
                if (_shouted)
                {
                    return;
                }

                // The flag is never cleared, so only the first failure of the session is logged.
                _shouted = true;
                Log.Error("Heel hit an error and will stay quiet about repeats: " + e);
            }
        }
    }
}
