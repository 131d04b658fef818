/*
 * Startup binds the log and config, then applies every Harmony patch in the assembly, which drive
 * the follower catch-up and hazard checks. If patching throws, Awake returns before registering
 * the console command. OnDestroy removes the patches and clears the catch-up queue and roster.
 */
using BepInEx;
using Heel.Commands;
using Heel.Config;
using Heel.Follow;
using Heel.Util;

namespace Heel
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInProcess("valheim.exe")]
    [BepInProcess("valheim_server.exe")]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid = "brasarex.heel";
        public const string PluginName = "Heel";
        public const string PluginVersion = "1.1.0";

        private HarmonyLib.Harmony _harmony;

        private void Awake()
        {
            // Bound first because Log calls quietly write nothing until a source is set.
            Log.Bind(Logger);
            HeelConfig.Bind(Config);

            try
            {
                _harmony = new HarmonyLib.Harmony(PluginGuid);
                _harmony.PatchAll();
            }
            catch (System.Exception e)
            {
                // A broken patch should cost us the mod, never the session.
                Logger.LogError($"Heel failed to patch and is disabled for this session: {e}");
                return;
            }

            // Only reached when patching succeeded, so the command never exists without the
            // patches.
            HeelCommand.Register();
            Logger.LogInfo($"Heel {PluginVersion} loaded. Followers adrift beyond " +
                           $"{HeelConfig.AdriftDistance.Value}m, or stalled, are brought to you after " +
                           $"{HeelConfig.CatchUpDelay.Value}s.");
        }

        private void OnDestroy()
        {
            // The null check matters because _harmony stays null if the Harmony constructor threw.
            _harmony?.UnpatchSelf();
            // Empties the queue, roster and totals, so a reload starts with no followers carried
            // over.
            Recall.ResetForTests();
        }
    }
}
