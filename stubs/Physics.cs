// Stand-in for the Unity engine, not part of the game: physics without motion. Colliders are boxes;
// the host's frames send the trigger messages, and the scripts' casts and overlaps are answered
// from the boxes. Rigidbody only keeps its values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    /// <summary>A box of size around center, both in the object's own frame.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        Vector3 WorldCenter => transform.position + transform.rotation * center;

        internal Vector3 ToBox(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - WorldCenter);

        internal Vector3 ClosestPoint(Vector3 world)
        {
            Vector3 p = ToBox(world);
            for (int i = 0; i < 3; i++) p[i] = System.Math.Clamp(p[i], -size[i] / 2f, size[i] / 2f);
            return WorldCenter + transform.rotation * p;
        }

        internal Vector3[] Axes() => new[] { new Vector3(1f, 0f, 0f), Vector3.up, Vector3.forward }.Select(a => transform.rotation * a).ToArray();

        internal IEnumerable<Vector3> Corners()
        {
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                for (int k = 0; k < 3; k++) corner[k] *= size[k];
                yield return WorldCenter + transform.rotation * corner;
            }
        }
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 linearVelocity;

        /// <summary>
        /// Velocity grows by the whole force here, whatever the mode. Unity's impulse divides the
        /// force by the body's mass, and this stub has no mass.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        static List<BoxCollider> Boxes() =>
            Engine.objects.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<BoxCollider>()).Where(box => box.enabled).ToList();

        internal static void Reset() => touching.Clear();

        /// <summary>Each pair of overlapping boxes, one at least a trigger: Enter, then Stay every frame, Exit when they part.</summary>
        internal static void SendTriggerMessages()
        {
            List<BoxCollider> boxes = Boxes();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    // No Rigidbody is needed for these messages here. Unity sends trigger messages
                    // only when at least one side has a Rigidbody or CharacterController.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && Overlap(a, b)) now.Add((a, b));
                }
            }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching)
            {
                if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed) Send(pair, "OnTriggerExit");
            }
            touching = now;
        }

        static void Send((BoxCollider a, BoxCollider b) pair, string message)
        {
            SendToScripts(pair.a, message, pair.b);
            SendToScripts(pair.b, message, pair.a);
        }

        static void SendToScripts(Collider receiver, string message, Collider other)
        {
            foreach (Behaviour script in receiver.gameObject.components.OfType<Behaviour>().ToList())
            {
                if (receiver.gameObject.activeSelf) Engine.Send(script, message, other);
            }
        }

        /// <summary>Separating-axis test of two boxes.</summary>
        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3[] axesA = a.Axes(), axesB = b.Axes();
            var axes = axesA.Concat(axesB).Concat(axesA.SelectMany(u => axesB.Select(v => Vector3.Cross(u, v))));
            foreach (Vector3 axis in axes.Where(axis => axis.magnitude > 1e-4f))
            {
                var onA = a.Corners().Select(p => Vector3.Dot(p, axis)).ToList();
                var onB = b.Corners().Select(p => Vector3.Dot(p, axis)).ToList();
                if (onA.Max() < onB.Min() || onB.Max() < onA.Min()) return false;
            }
            return true;
        }

        /// <summary>The nearest box on the mask that the swept sphere meets within maxDistance.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            bool found = false;
            direction = direction.normalized;
            foreach (BoxCollider box in Boxes().Where(box => (layerMask & (1 << box.gameObject.layer)) != 0))
            {
                Vector3 start = box.ToBox(origin);
                Vector3 way = Quaternion.Inverse(box.transform.rotation) * direction;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int k = 0; k < 3; k++)
                {
                    // The sphere is swept as a point against the box grown by radius along each
                    // axis, so near edges and corners it reports hits that a real sphere would
                    // miss. Unity's SphereCast uses the sphere's true shape.
                    float half = box.size[k] / 2f + radius;
                    if (System.Math.Abs(way[k]) < 1e-6f)
                    {
                        if (System.Math.Abs(start[k]) > half) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (-half - start[k]) / way[k], t2 = (half - start[k]) / way[k];
                    enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                    exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                }
                if (enter > exit || enter < 0f || enter > nearest) continue;
                nearest = enter;
                found = true;
                hitInfo = new RaycastHit { point = box.ClosestPoint(origin + direction * enter), transform = box.transform };
            }
            return found;
        }

        /// <summary>The boxes on the mask that come within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Boxes().Where(box => (layerMask & (1 << box.gameObject.layer)) != 0 && Vector3.Distance(box.ClosestPoint(position), position) <= radius).ToArray<Collider>();
    }
}
