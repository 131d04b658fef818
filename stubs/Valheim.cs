// Stand-in for the game the mod plugs into, which cannot be had here. Plain: the game's AI,
// networking and terrain are not rebuilt. Characters, follow targets, world records, area loading by
// range, a floor with patches set by the host, wards, area damage and the console answer from what is
// set in this world. Only the members that the mod, the other stand-ins and the start call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public string m_name = string.Empty;
    public bool m_tamed;
    public bool m_dead;

    /// <summary>
    ///     The characters of live, loaded objects.
    /// </summary>
    public static List<Character> GetAllCharacters()
    {
        return GameObject.Active.Select(o => o.GetComponent<Character>())
            .Where(c => c != null).ToList();
    }

    public bool IsTamed()
    {
        return m_tamed;
    }

    public bool IsDead()
    {
        return m_dead;
    }
}

public class Player : Character
{
    public static Player m_localPlayer;

    /// <summary>
    ///     Runs once a frame; the game's own work here is not rebuilt.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }
}

public class BaseAI : MonoBehaviour
{
    public bool m_avoidFire;
    public bool m_avoidLava;
    public bool m_avoidWater;

    /// <summary>
    ///     Where the creature is wandering to, if anywhere.
    /// </summary>
    public Vector3? m_randomMoveTarget;

    private bool _alerted;

    public bool IsAlerted()
    {
        return _alerted;
    }

    public void SetAlerted(bool alert)
    {
        _alerted = alert;
    }

    public void ResetRandomMovement()
    {
        m_randomMoveTarget = null;
    }

    /// <summary>
    ///     The game's own tests of a wander point are not rebuilt, so every point is accepted here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsValidRandomMovePoint(Vector3 point)
    {
        return true;
    }
}

public class MonsterAI : BaseAI
{
    private GameObject _followTarget;

    public GameObject GetFollowTarget()
    {
        return _followTarget;
    }

    public void SetFollowTarget(GameObject target)
    {
        _followTarget = target;
    }
}

/// <summary>
///     The id of a world record: a value, so that it serves as a dictionary key.
/// </summary>
public struct ZDOID
{
    public readonly long m_id;

    public ZDOID(long id)
    {
        m_id = id;
    }
}

/// <summary>
///     A world record: what is kept of an object while its area is not loaded.
/// </summary>
public class ZDO
{
    public ZDOID m_uid;
    public long m_owner;
    public Vector3 m_position;

    public void SetOwner(long owner)
    {
        m_owner = owner;
    }

    public void SetPosition(Vector3 position)
    {
        m_position = position;
    }
}

public class ZDOMan
{
    public static ZDOMan instance;

    private readonly Dictionary<ZDOID, ZDO> _records = new Dictionary<ZDOID, ZDO>();

    public ZDOMan()
    {
        instance = this;
    }

    public static long GetSessionID()
    {
        return 1L;
    }

    public ZDO CreateNewZDO(Vector3 position)
    {
        var record = new ZDO { m_uid = new ZDOID(_records.Count + 1), m_position = position };
        _records[record.m_uid] = record;
        return record;
    }

    public ZDO GetZDO(ZDOID id)
    {
        ZDO record;
        return _records.TryGetValue(id, out record) ? record : null;
    }
}

/// <summary>
///     Ties an object to its world record, and registers it with the scene that loads and unloads it.
/// </summary>
public class ZNetView : MonoBehaviour
{
    private ZDO _zdo;

    private void Awake()
    {
        _zdo = ZDOMan.instance.CreateNewZDO(transform.position);
        ZNetScene.instance.Add(this);
    }

    public bool IsValid()
    {
        return _zdo != null;
    }

    public ZDO GetZDO()
    {
        return _zdo;
    }

    public void ClaimOwnership()
    {
        _zdo.SetOwner(ZDOMan.GetSessionID());
    }
}

/// <summary>
///     Area loading: an object beyond ActiveRange of the local player is unloaded, its place kept in
///     its record; once in range again it is back where its record is.
/// </summary>
public class ZNetScene
{
    public const float ActiveRange = 128f;

    public static ZNetScene instance;

    private readonly Dictionary<ZDOID, ZNetView> _views = new Dictionary<ZDOID, ZNetView>();

    public ZNetScene()
    {
        instance = this;
    }

    public void Add(ZNetView view)
    {
        _views[view.GetZDO().m_uid] = view;
    }

    /// <summary>
    ///     The loaded object with this id, else null.
    /// </summary>
    public GameObject FindInstance(ZDOID id)
    {
        ZNetView view;
        return _views.TryGetValue(id, out view) && view.gameObject.activeSelf ? view.gameObject : null;
    }

    /// <summary>
    ///     Loads and unloads by range, once a frame.
    /// </summary>
    public void Update()
    {
        Vector3 centre = Player.m_localPlayer.transform.position;
        foreach (ZNetView view in _views.Values)
        {
            GameObject gameObject = view.gameObject;
            ZDO record = view.GetZDO();
            if (gameObject.activeSelf && Vector3.Distance(centre, gameObject.transform.position) > ActiveRange)
            {
                record.SetPosition(gameObject.transform.position);
                gameObject.SetActive(false);
            }
            else if (!gameObject.activeSelf && Vector3.Distance(centre, record.m_position) <= ActiveRange)
            {
                gameObject.transform.position = record.m_position;
                gameObject.SetActive(true);
            }
        }
    }
}

/// <summary>
///     Flat ground by default, with round patches set to another height or to no ground at all; the
///     latest patch over a point wins.
/// </summary>
public class ZoneSystem
{
    public static ZoneSystem instance;

    public float m_waterLevel = 30f;

    private const float FlatHeight = 32f;

    private readonly List<(Vector3 Centre, float Radius, float? Height)> _patches =
        new List<(Vector3 Centre, float Radius, float? Height)>();

    public ZoneSystem()
    {
        instance = this;
    }

    /// <summary>
    ///     A round patch of ground at the given height, or with no ground where height is null.
    /// </summary>
    public void SetGround(Vector3 centre, float radius, float? height)
    {
        _patches.Add((new Vector3(centre.x, 0f, centre.z), radius, height));
    }

    public bool FindFloor(Vector3 point, out float height)
    {
        float? found = FlatHeight;
        var flat = new Vector3(point.x, 0f, point.z);
        foreach (var patch in _patches)
        {
            if (Vector3.Distance(flat, patch.Centre) <= patch.Radius)
            {
                found = patch.Height;
            }
        }

        height = found ?? 0f;
        return found.HasValue;
    }
}

/// <summary>
///     A ward. Every ward here is someone else's.
/// </summary>
public class PrivateArea : MonoBehaviour
{
    public float m_radius = 32f;

    /// <summary>
    ///     False where the point, widened by radius, lies inside an active ward.
    /// </summary>
    public static bool CheckAccess(Vector3 point, float radius, bool flash, bool wardCheck)
    {
        return !GameObject.Active.Select(o => o.GetComponent<PrivateArea>())
            .Any(w => w != null && Vector3.Distance(point, w.transform.position) <= w.m_radius + radius);
    }
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;
    }
}

/// <summary>
///     Area damage, such as a trap.
/// </summary>
public class Aoe : MonoBehaviour
{
    public bool m_hitCharacters = true;
    public bool m_hitFriendly = true;
    public float m_radius = 4f;
    public HitData.DamageTypes m_damage;
}

/// <summary>
///     The console: commands registered by name, each typed line run through its command.
/// </summary>
public class Terminal
{
    private static readonly Dictionary<string, ConsoleCommand> Commands =
        new Dictionary<string, ConsoleCommand>(StringComparer.OrdinalIgnoreCase);

    public void AddString(string text)
    {
        Console.WriteLine(text.TrimEnd());
    }

    /// <summary>
    ///     Runs a typed line through the command its first word names.
    /// </summary>
    public void TryRunCommand(string text)
    {
        string[] args = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        ConsoleCommand command;
        if (args.Length == 0)
        {
            return;
        }

        if (!Commands.TryGetValue(args[0], out command))
        {
            AddString("Unknown command: " + args[0]);
            return;
        }

        command.Action(new ConsoleEventArgs { Context = this, Args = args });
    }

    public class ConsoleEventArgs
    {
        public Terminal Context;
        public string[] Args;
    }

    public class ConsoleCommand
    {
        public ConsoleCommand(string command, string description, Action<ConsoleEventArgs> action)
        {
            Action = action;
            Commands[command] = this;
        }

        public Action<ConsoleEventArgs> Action { get; private set; }
    }
}
