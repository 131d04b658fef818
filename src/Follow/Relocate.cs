using Heel.Util;
using UnityEngine;

namespace Heel.Follow
{
    /// <summary>
    /// The one place Heel writes a follower's position. A loaded follower is moved as a game object,
    /// after taking ownership of it; one that is not loaded is moved through its ZDO.
    /// </summary>
    internal static class Relocate
    {
        /// <summary>
        /// Totals, not per-move lines.
        /// </summary>
        internal static int Moved { get; private set; }

        internal static int Refused { get; private set; }

        internal static void ResetForTests()
        {
            Moved = 0;
            Refused = 0;
        }

        /// <summary>
        /// Which way a move must go, decided from what Heel can see without the engine. Pure, so the
        /// choice can be tested without a world.
        /// </summary>
        internal static Route Choose(bool objectLoaded, bool recordFound)
        {
            if (objectLoaded)
            {
                return Route.Loaded;
            }

            if (recordFound)
            {
                return Route.ByRecord;
            }

            return Route.Unreachable;
        }

        /// <summary>
        /// Move a follower to a ground point, as a loaded object if there is one, else by its record.
        /// </summary>
        /// <returns>True if the follower is now being moved, so the caller can say so.</returns>
        internal static bool Move(ZDOID id, Vector3 to, string name)
        {
            ZNetScene scene = ZNetScene.instance;
            ZDOMan man = ZDOMan.instance;
            if (scene == null || man == null)
            {
                return Refuse(name, "the world is not up");
            }

            GameObject instance = scene.FindInstance(id);
            ZDO record = man.GetZDO(id);

            // A loaded object is preferred even when a record also exists, so the live transform
            // is the one written.
            switch (Choose(instance != null, record != null))
            {
                case Route.Loaded:
                    return MoveObject(instance, to, name);
                case Route.ByRecord:
                    return MoveRecord(record, to, name);
                default:
                    return Refuse(name, "neither loaded nor in the record table");
            }
        }

        private static bool MoveObject(GameObject instance, Vector3 to, string name)
        {
            ZNetView view = instance.GetComponent<ZNetView>();
            if (view == null || !view.IsValid())
            {
                return Refuse(name, "no valid network view");
            }

            // Take ownership first, so this client's write is the one that sticks.
            view.ClaimOwnership();
            // The position is set directly on the transform; no pathfinding is involved.
            instance.transform.position = to;

            Rigidbody body = instance.GetComponent<Rigidbody>();
            if (body != null)
            {
                // Stops any motion carried over from before the move, which would otherwise push
                // the follower off its landing point.
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }

            Moved++;
            Log.Debug("heel: moved " + name + " (loaded) to " + to);
            return true;
        }

        private static bool MoveRecord(ZDO record, Vector3 to, string name)
        {
            // Ownership first, position second.
            record.SetOwner(ZDOMan.GetSessionID());
            record.SetPosition(to);
            Moved++;
            Log.Debug("heel: moved " + name + " (by record) to " + to);
            return true;
        }

        private static bool Refuse(string name, string why)
        {
            Refused++;
            Log.Debug("heel: left " + name + " alone - " + why);
            return false;
        }
    }
}
