/*
 * Runs the mod under test from typed commands. The constructor sets up the world's singletons, the
 * local player and the plug-in's object. Run parses one line and either changes the world directly
 * or hands it to the game's console, and Wait moves the clock on frame by frame. Every object is
 * placed through Make, which sets it on ZoneSystem's ground and records it so that Stop can
 * destroy it after the plug-in. Creatures are kept by name for later commands, and ZNetScene loads
 * and unloads objects only inside Wait's frames.
 */
namespace Heel.Example
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;

    /// <summary>
    ///     The host's part and no more: as the game, it makes the world and runs its frames; as
    ///     BepInEx, it loads the plug-in; and it carries out what a player does, one typed line at a
    ///     time. Positions are in metres, X then Z, on the ground.
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        ///     Seconds one frame moves the game clock on.
        /// </summary>
        public const float Frame = 0.1f;

        /// <summary>
        ///     What each command takes, as a player types it.
        /// </summary>
        public static readonly Dictionary<string, string> Usage = new Dictionary<string, string>
        {
            { "tame", "tame NAME X Z" },
            { "park", "park NAME X Z" },
            { "wild", "wild NAME X Z" },
            { "stay", "stay NAME" },
            { "alert", "alert NAME" },
            { "walk", "walk X Z" },
            { "wait", "wait SECONDS" },
            { "trap", "trap X Z R [spare]" },
            { "smoke", "smoke X Z R" },
            { "ward", "ward X Z R" },
            { "ground", "ground X Z R HEIGHT|none" },
            { "wander", "wander NAME X Z" },
            { "list", "list" },
            { "quit", "quit" },
        };

        /// <summary>
        /// Gets every line whose verb is not one of Host's own, exactly as it was typed.
        /// </summary>
        private readonly Terminal _terminal = new Terminal();
        /// <summary>
        /// Keys ignore case, so "Wolf" and "wolf" name the same creature; spawning a name again
        /// replaces the entry, but the earlier object stays in the world and in _made.
        /// </summary>
        private readonly Dictionary<string, Character> _creatures =
            new Dictionary<string, Character>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every object Make created, the player included, for Stop to destroy.
        /// </summary>
        private readonly List<GameObject> _made = new List<GameObject>();
        /// <summary>
        /// Holds the Plugin component; Stop destroys it before anything in _made.
        /// </summary>
        private readonly GameObject _loader;
        /// <summary>
        /// Frames run so far; Time.time is computed from it rather than summed, so 30 frames give
        /// exactly 30 × 0.1 = 3.0 s.
        /// </summary>
        private int _frames;

        public Host()
        {
            // These three constructors set their static instance, so they must run before Make,
            // which reads ZoneSystem.instance, and before any ZNetView's Awake, which uses ZDOMan
            // and ZNetScene.
            new ZDOMan();
            new ZNetScene();
            new ZoneSystem();
            Time.time = 0f;
            // On the default flat ground the player stands at (0, 32, 0); it gets no ZNetView, so
            // ZNetScene never unloads it.
            Player.m_localPlayer = Make("Player", 0f, 0f).AddComponent<Player>();
            _loader = Make("BepInEx", 0f, 0f);
            // AddComponent runs the plug-in's Awake now, once the world and the local player
            // already exist.
            _loader.AddComponent<Plugin>();
        }

        public Player Player
        {
            get { return Player.m_localPlayer; }
        }

        /// <summary>
        ///     The creature of that name, made by tame, park or wild.
        /// </summary>
        public Character Creature(string name)
        {
            Character character;
            // The ArgumentException thrown here is caught in Run, which prints its message.
            if (!_creatures.TryGetValue(name, out character))
            {
                throw new ArgumentException("there is no creature called " + name);
            }

            return character;
        }

        /// <summary>
        ///     Carries out one typed line; false once the player quits.
        /// </summary>
        public bool Run(string line)
        {
            // Runs of spaces and tabs count as one break; a blank line is skipped and keeps the
            // loop going.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }

            string verb = words[0].ToLowerInvariant();
            try
            {
                switch (verb)
                {
                    case "tame":
                    case "park":
                    case "wild":
                        // tame makes a tamed creature that follows the player, park a tamed one
                        // with no follow target, and wild one that is neither.
                        Spawn(words[1], Number(words[2]), Number(words[3]), verb != "wild", verb == "tame");
                        break;
                    case "stay":
                        // Only the follow target is cleared; the creature stays tamed.
                        Creature(words[1]).GetComponent<MonsterAI>().SetFollowTarget(null);
                        Console.WriteLine(words[1] + " stays where it is");
                        break;
                    case "alert":
                        Creature(words[1]).GetComponent<MonsterAI>().SetAlerted(true);
                        Console.WriteLine(words[1] + " is in a fight");
                        break;
                    case "walk":
                        Walk(Number(words[1]), Number(words[2]));
                        break;
                    case "wait":
                        Wait(Number(words[1]));
                        break;
                    case "trap":
                        // The creature-sparing form applies only when the fifth word is exactly
                        // "spare", in lower case.
                        Trap(Number(words[1]), Number(words[2]), Number(words[3]),
                            words.Length > 4 && words[4] == "spare");
                        break;
                    case "smoke":
                        // A sphere collider on the "smoke" layer, so a Physics.CheckSphere whose
                        // mask holds that layer finds it.
                        Make("smoke", Number(words[1]), Number(words[2]), Number(words[3])).layer =
                            LayerMask.NameToLayer("smoke");
                        break;
                    case "ward":
                        Make("ward", Number(words[1]), Number(words[2])).AddComponent<PrivateArea>().m_radius =
                            Number(words[3]);
                        break;
                    case "ground":
                        // The word "none" gives a null height, which makes FindFloor report no
                        // ground there; objects already placed do not move.
                        ZoneSystem.instance.SetGround(new Vector3(Number(words[1]), 0f, Number(words[2])),
                            Number(words[3]), words[4] == "none" ? (float?)null : Number(words[4]));
                        break;
                    case "wander":
                        Wander(words[1], Number(words[2]), Number(words[3]));
                        break;
                    case "list":
                        List();
                        break;
                    case "quit":
                        return false;
                    default:
                        // The whole original line is passed on, so the console sees the verb in
                        // its typed case.
                        _terminal.TryRunCommand(line);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException ||
                e is ArgumentException)
            {
                // Too few words (IndexOutOfRangeException) or a bad number (FormatException) print
                // the verb's usage: "walk 5" gives "usage: walk X Z"; an unknown creature prints
                // Creature's message.
                Console.WriteLine(e is ArgumentException ? e.Message : "usage: " + Usage[verb]);
            }

            return true;
        }

        /// <summary>
        ///     The end of the game: BepInEx's plug-in goes first, so its OnDestroy runs, then the world.
        /// </summary>
        public void Stop()
        {
            // Destroying a game object runs OnDestroy on each of its components, so the plug-in's
            // cleanup runs while the world objects still exist.
            UnityEngine.Object.Destroy(_loader);
            foreach (GameObject made in _made)
            {
                UnityEngine.Object.Destroy(made);
            }
        }

        /// <summary>
        ///     The game runs: each frame moves the clock on, loads and unloads by range, and calls the
        ///     local player's Update.
        /// </summary>
        public void Wait(float seconds)
        {
            // The frame count is seconds / Frame rounded, so 2 s runs 20 frames; anything under
            // half a frame runs none and only prints the time.
            for (int i = 0; i < Math.Round(seconds / Frame); i++)
            {
                Time.time = ++_frames * Frame;
                // Loading and unloading come before the player's Update, so the update sees this
                // frame's loaded set.
                ZNetScene.instance.Update();
                Player.Update();
            }

            Console.WriteLine("time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + "s");
        }

        private static float Number(string word)
        {
            // Parsed with the invariant culture, so a decimal point reads the same under any
            // locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     A point on the ground, or at the water line where there is none.
        /// </summary>
        private static Vector3 OnGround(float x, float z)
        {
            float height;
            // With no patch FindFloor gives 32; after "ground 0 0 5 none", a point at (2, 2) lies
            // in the patch, finds no floor and is put at the water level, 30.
            bool found = ZoneSystem.instance.FindFloor(new Vector3(x, 0f, z), out height);
            return new Vector3(x, found ? height : ZoneSystem.instance.m_waterLevel, z);
        }

        /// <summary>
        ///     An object standing on the ground, with a sphere collider where a radius is given.
        /// </summary>
        private GameObject Make(string name, float x, float z, float radius = 0f)
        {
            var made = new GameObject(name);
            // The position is set before any component is added, so a ZNetView added later records
            // this spot in its world record during its Awake.
            made.transform.position = OnGround(x, z);
            if (radius > 0f)
            {
                made.AddComponent<SphereCollider>().radius = radius;
            }

            _made.Add(made);
            return made;
        }

        private void Spawn(string name, float x, float z, bool tamed, bool following)
        {
            GameObject made = Make(name, x, z);
            var character = made.AddComponent<Character>();
            character.m_name = name;
            character.m_tamed = tamed;
            made.AddComponent<MonsterAI>().SetFollowTarget(following ? Player.gameObject : null);
            // The ZNetView's Awake creates the world record and registers the object with
            // ZNetScene, which from then on may unload it.
            made.AddComponent<ZNetView>();
            made.AddComponent<Rigidbody>();
            _creatures[name] = character;
            Console.WriteLine(name + (following ? ", tamed, follows you" : tamed ? ", tamed, parked" : ", wild") +
                ", at " + made.transform.position);
        }

        private void Walk(float x, float z)
        {
            Vector3 from = Player.transform.position;
            Vector3 to = OnGround(x, z);
            // The heading is flattened onto the ground; walking to the same X and Z keeps the old
            // facing. The jump itself loads nothing until Wait runs a frame.
            Vector3 heading = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (heading.sqrMagnitude > 0f)
            {
                Player.transform.forward = heading.normalized;
            }

            Player.transform.position = to;
            Console.WriteLine("you are at " + to + ", facing " + Player.transform.forward);
        }

        private void Trap(float x, float z, float radius, bool spare)
        {
            // The collider and the area damage share one radius; the trap's object stays on layer
            // 0.
            var aoe = Make("trap", x, z, radius).AddComponent<Aoe>();
            aoe.m_radius = radius;
            // spare turns off hits on friendly characters, such as tamed creatures.
            aoe.m_hitFriendly = !spare;
            aoe.m_damage.m_pierce = 20f;
        }

        private void Wander(string name, float x, float z)
        {
            BaseAI ai = Creature(name).GetComponent<MonsterAI>();
            Vector3 point = OnGround(x, z);
            // In this world every point is accepted; only accepted points become the wander
            // target.
            bool valid = ai.IsValidRandomMovePoint(point);
            if (valid)
            {
                ai.m_randomMoveTarget = point;
            }

            Console.WriteLine(name + ": wander to " + point + (valid ? " accepted" : " refused"));
        }

        private void List()
        {
            foreach (Character character in _creatures.Values)
            {
                bool loaded = character.gameObject.activeSelf;
                // An unloaded creature's object is inactive, so its place is read from the world
                // record, where ZNetScene saved it when unloading.
                Vector3 at = loaded ? character.transform.position
                    : character.GetComponent<ZNetView>().GetZDO().m_position;
                var ai = character.GetComponent<MonsterAI>();
                GameObject target = ai.GetFollowTarget();
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "{0,-10} {1,-20} {2,6:0.0}m  {3,-8} {4,-7} {5,-14} avoids:{6}{7}{8}",
                    character.m_name, at, Vector3.Distance(Player.transform.position, at),
                    loaded ? "loaded" : "unloaded", character.IsTamed() ? "tamed" : "wild",
                    target == null ? "follows nobody" : "follows you",
                    ai.m_avoidFire ? " fire" : string.Empty, ai.m_avoidLava ? " lava" : string.Empty,
                    ai.m_avoidWater ? " water" : string.Empty));
            }
        }
    }
}
