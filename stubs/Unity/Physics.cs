// Stand-in for Unity's physics on a flat field: rigidbodies integrate forces and drag (no gravity),
// sphere and box colliders (boxes axis-aligned), push-out from static walls with OnCollisionStay,
// trigger enter/stay/exit on both sides, and Physics.OverlapSphere by layer mask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public float drag;
        /// <summary>
        /// Simulate never reads useGravity or angularVelocity, so bodies neither fall nor spin
        /// here, unlike Unity, which applies gravity when this is true and turns a body by its
        /// angular velocity.
        /// </summary>
        public bool useGravity = true;
        public bool isKinematic;
        [NonSerialized] internal Vector3 force;

        public void AddForce(Vector3 f) => force += f;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>
        /// Shapes always sit on the transform's position; Unity colliders also have a center
        /// offset, which this stub lacks.
        /// </summary>
        internal Vector3 WorldCenter => transform.position;
        internal abstract Vector3 Closest(Vector3 point);
        internal abstract bool Contains(Vector3 point);
        internal abstract float Radius { get; }

        /// <summary>Whether a sphere overlaps this shape.</summary>
        internal bool Overlaps(Vector3 point, float radius) => Contains(point) || (Closest(point) - point).magnitude <= radius;

        internal bool Overlaps(Collider other) => other is BoxCollider b && this is BoxCollider a
            ? a.Min.x <= b.Max.x && b.Min.x <= a.Max.x && a.Min.y <= b.Max.y && b.Min.y <= a.Max.y && a.Min.z <= b.Max.z && b.Min.z <= a.Max.z
            : other is SphereCollider ? Overlaps(other.WorldCenter, other.Radius) : other.Overlaps(WorldCenter, Radius);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool Contains(Vector3 point) => (point - WorldCenter).magnitude <= Radius;
        internal override Vector3 Closest(Vector3 point) =>
            Contains(point) ? point : WorldCenter + (point - WorldCenter).normalized * Radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        Vector3 Half => Vector3.Scale(size, transform.lossyScale) / 2;
        internal Vector3 Min => WorldCenter - Half;
        internal Vector3 Max => WorldCenter + Half;
        internal override float Radius => Half.magnitude;

        internal override bool Contains(Vector3 p) =>
            p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y && p.z >= Min.z && p.z <= Max.z;
        internal override Vector3 Closest(Vector3 p) => new Vector3(
            Math.Clamp(p.x, Min.x, Max.x), Math.Clamp(p.y, Min.y, Max.y), Math.Clamp(p.z, Min.z, Max.z));
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics() => Engine.Cleared += () => touching.Clear();

        static IEnumerable<Collider> Colliders() => Engine.LiveComponents<Collider>().Where(c => !c.destroyed);

        static Rigidbody Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
            return null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(position, radius)).ToArray();

        internal static void Simulate(float dt)
        {
            List<Collider> colliders = Colliders().ToList();
            Dictionary<Collider, Rigidbody> bodies = colliders.ToDictionary(c => c, Body);
            // Only non-trigger boxes without a rigidbody act as walls, so bodies pass through each
            // other and through static spheres here, where Unity would collide them.
            List<BoxCollider> walls = colliders.OfType<BoxCollider>().Where(c => !c.isTrigger && bodies[c] == null).ToList();
            foreach (Rigidbody body in Engine.LiveComponents<Rigidbody>().Where(b => !b.isKinematic).ToList())
            {
                body.velocity += body.force / body.mass * dt;
                body.velocity *= Math.Clamp(1 - body.drag * dt, 0f, 1f);
                body.force = Vector3.zero;
                body.transform.position += body.velocity * dt;
                var contacts = new Dictionary<GameObject, List<ContactPoint>>();
                foreach (Collider own in body.GetComponentsInChildren<Collider>().Where(c => !c.isTrigger))
                    foreach (BoxCollider wall in walls)
                        if (PushOut(body, own, wall) is ContactPoint contact)
                        {
                            if (!contacts.ContainsKey(wall.gameObject)) contacts[wall.gameObject] = new List<ContactPoint>();
                            contacts[wall.gameObject].Add(contact);
                        }
                // Only the body's object gets OnCollisionStay, and no OnCollisionEnter or
                // OnCollisionExit is sent; Unity sends all three to both objects.
                foreach (var wall in contacts)
                    Send(body.gameObject, "OnCollisionStay", new Collision { gameObject = wall.Key, contacts = wall.Value.ToArray() });
            }

            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in colliders.Where(c => c != trigger && bodies[c] != null && bodies[c] != bodies[trigger]))
                    if (other.Overlaps(trigger)) now.Add((other, trigger));
            foreach (var pair in now)
                Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed))
                Notify(pair, "OnTriggerExit");
            touching = now;
        }

        static void Notify((Collider body, Collider trigger) pair, string message)
        {
            Send(pair.body.gameObject, message, pair.trigger);
            Send(pair.trigger.gameObject, message, pair.body);
        }

        static void Send(GameObject target, string message, object argument)
        {
            // Disabled scripts are skipped here; Unity sends trigger and collision messages to
            // disabled MonoBehaviours too.
            foreach (MonoBehaviour m in target.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList())
                Engine.Call(m, message, argument);
        }

        /// <summary>Moves the body out of a wall in the horizontal plane; the normal points from the wall to the body.</summary>
        static ContactPoint? PushOut(Rigidbody body, Collider own, BoxCollider wall)
        {
            if (!own.Overlaps(wall)) return null;
            Vector3 c = own.WorldCenter, min = wall.Min, max = wall.Max;
            float r = own is SphereCollider ? own.Radius : ((BoxCollider)own).Max.x - c.x;
            float rz = own is SphereCollider ? r : ((BoxCollider)own).Max.z - c.z;
            float left = c.x + r - min.x, right = max.x - (c.x - r), back = c.z + rz - min.z, front = max.z - (c.z - rz);
            float least = Math.Min(Math.Min(left, right), Math.Min(back, front));
            Vector3 normal = least == left ? new Vector3(-1, 0, 0) : least == right ? new Vector3(1, 0, 0)
                : least == back ? new Vector3(0, 0, -1) : new Vector3(0, 0, 1);
            body.transform.position += normal * least;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0) body.velocity -= normal * into;
            return new ContactPoint { normal = normal };
        }
    }
}
