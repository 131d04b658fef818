// Stand-in for the Unity engine (UnityEngine), which cannot be had here: only the members that the
// mod, the other stand-ins and the start call. Objects, components, transforms, sphere colliders and
// the sphere queries are plain and real; nothing is rendered or simulated.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    ///     A point or direction in metres.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 up
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        public float sqrMagnitude
        {
            get { return x * x + y * y + z * z; }
        }

        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(sqrMagnitude);
                return length < 1e-5f ? zero : this * (1f / length);
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 v, float f)
        {
            return new Vector3(v.x * f, v.y * f, v.z * f);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt((a - b).sqrMagnitude);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }
    }

    /// <summary>
    ///     The game clock, in seconds; the host's frame loop moves it on.
    /// </summary>
    public static class Time
    {
        public static float time { get; set; }
    }

    public class Object
    {
        /// <summary>
        ///     A component is detached and its OnDestroy runs; a game object goes with all of its
        ///     components.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var component = obj as Component;
            if (component != null)
            {
                component.gameObject.Components.Remove(component);
                Component.Message(component, "OnDestroy");
                return;
            }

            var gameObject = (GameObject)obj;
            GameObject.Live.Remove(gameObject);
            foreach (Component each in gameObject.Components.ToList())
            {
                Destroy(each);
            }
        }

        /// <summary>
        ///     The components of that type on active objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.Active.SelectMany(o => o.Components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        ///     Every object not destroyed, active or not.
        /// </summary>
        internal static readonly List<GameObject> Live = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();

        /// <summary>
        ///     The objects not destroyed and active, as the loaded world.
        /// </summary>
        internal static IEnumerable<GameObject> Active
        {
            get { return Live.Where(o => o.activeSelf); }
        }

        public string name;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
            Live.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        ///     Attaches a new component and runs its Awake, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            Components.Add(component);
            Component.Message(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return Components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        ///     Calls a message method such as Awake or OnDestroy, private or not, declared on the
        ///     component's class or the nearest base that has it.
        /// </summary>
        internal static void Message(Component component, string name)
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(component, null);
                    return;
                }
            }
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 forward = new Vector3(0f, 0f, 1f);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius;
    }

    public static class LayerMask
    {
        private static readonly string[] Names = { "Default", "character", "piece", "terrain", "smoke" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }

            return mask;
        }
    }

    public static class Physics
    {
        /// <summary>
        ///     Whether any collider of an active object on a layer in the mask meets the sphere.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return Meeting(position, radius).Any(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        private static IEnumerable<Collider> Meeting(Vector3 position, float radius)
        {
            return GameObject.Active
                .SelectMany(o => o.Components.OfType<SphereCollider>())
                .Where(c => Vector3.Distance(position, c.transform.position) <= c.radius + radius);
        }
    }
}
