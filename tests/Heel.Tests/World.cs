using System;
using System.IO;
using Heel.Example;
using Heel.Follow;
using Heel.Safety;
using UnityEngine;
using Xunit;

// The mod keeps static state and Harmony patches are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Heel.Tests
{
    /// <summary>
    ///     The start's world with the plug-in loaded as BepInEx loads it, from the settings given, and
    ///     what it printed.
    /// </summary>
    internal sealed class World : IDisposable
    {
        internal static readonly string CfgPath = Path.Combine("BepInEx", "config", "brasarex.heel.cfg");

        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _printed = new StringWriter();

        internal World(string cfg = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CfgPath));
            File.WriteAllText(CfgPath, cfg);
            Minding.ResetForTests();
            Relocate.ResetForTests();
            Console.SetOut(_printed);
            Host = new Host();
        }

        internal Host Host { get; private set; }

        internal string Printed
        {
            get { return _printed.ToString(); }
        }

        /// <summary>
        ///     Types each line, as the player does.
        /// </summary>
        internal World Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Host.Run(line);
            }

            return this;
        }

        internal Vector3 At(string name)
        {
            return Host.Creature(name).transform.position;
        }

        internal MonsterAI Ai(string name)
        {
            return Host.Creature(name).GetComponent<MonsterAI>();
        }

        public void Dispose()
        {
            Host.Stop();
            Console.SetOut(_console);
        }
    }
}
