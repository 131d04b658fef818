using BepInEx.Logging;
using Heel.Config;

namespace Heel.Util
{
    /// <summary>
    /// Thin wrapper so every class writes to the same BepInEx log we declared.
    /// Verbose flows through here so diagnostics stay a config toggle, not a rebuild.
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Null until Bind runs; every write below is dropped quietly until then rather than
        /// throwing.
        /// </summary>
        private static ManualLogSource _source;

        internal static void Bind(ManualLogSource source)
        {
            _source = source;
        }

        internal static void Info(string message)
        {
            _source?.LogInfo(message);
        }

        internal static void Warn(string message)
        {
            _source?.LogWarning(message);
        }

        internal static void Error(string message)
        {
            _source?.LogError(message);
        }

        internal static void Debug(string message)
        {
            // Verbose is null until HeelConfig.Bind has run, so the null check keeps an early
            // Debug call from throwing.
            if (HeelConfig.Verbose != null && HeelConfig.Verbose.Value)
            {
                _source?.LogInfo(message);
            }
        }
    }
}
