// Stand-in for the engine's physics, plain: colliders are axis-aligned boxes taken from their bounds;
// once per FixedUpdate overlapping pairs raise trigger and collision enter/exit; raycasts test the
// boxes; a CharacterController moves against the boxes and a ground plane; a Rigidbody moves by its
// velocity and gravity. No rotation dynamics, no friction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Simulate call moves non-kinematic rigidbodies by gravity, drag and velocity, then tests
    /// every pair of enabled colliders' boxes. It keeps only the pairs where a trigger meets a
    /// rigidbody or controller, or a solid meets a non-kinematic rigidbody. New pairs get Enter and
    /// pairs gone from the touching set get Exit. Unlike Unity, the flags enum has no CollidedSides
    /// or CollidedAbove.
    /// </summary>
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedBelow = 4 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;

        /// <summary>The world box this collider occupies.</summary>
        public Bounds bounds { get { return WorldBox(); } }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }
        internal virtual Bounds WorldBox() { return Physics.WorldBounds(transform, LocalBounds()); }
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBounds() { return new Bounds(center, size); }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2f); }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Bounds LocalBounds()
        {
            Vector3 s = Vector3.one * radius * 2f;
            s[direction] = Math.Max(height, radius * 2f);
            return new Bounds(center, s);
        }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one); }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;

        internal override Bounds LocalBounds() { return new Bounds(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); }
        /// <summary>An upright capsule: turning about the vertical leaves its box as it is (a turned box could reach into a wall).</summary>
        internal override Bounds WorldBox() { return new Bounds(transform.TransformPoint(center), Vector3.Scale(LocalBounds().size, transform.lossyScale)); }

        /// <summary>Moves axis by axis, stopping at boxes and at the ground plane, and reports where it touched.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // This controller has no slope limit, step offset or skin width, which Unity's
            // controller applies. Each hit passed to OnControllerColliderHit carries only its
            // collider, where Unity also gives the point, normal and move direction.
            CollisionFlags flags = CollisionFlags.None;
            List<Collider> hits = new List<Collider>();
            for (int axis = 0; axis < 3; axis++)
            {
                int a = axis == 0 ? 1 : axis == 1 ? 0 : 2;   // vertical first, as a step onto the ground comes before sliding
                if (motion[a] == 0f) continue;
                // What already overlaps before the step (something that moved into the controller)
                // does not push it: only what the step runs into does.
                Bounds before = bounds;
                Vector3 p = transform.position;
                p[a] += motion[a];
                transform.position = p;
                Bounds me = bounds;
                foreach (Collider c in Physics.Solids(this))
                {
                    Bounds o = c.bounds;
                    if (!Physics.Overlap(me, o) || Physics.Overlap(before, o)) continue;
                    p = transform.position;
                    if (motion[a] > 0f) p[a] -= me.max[a] - o.min[a]; else p[a] += o.max[a] - me.min[a];
                    transform.position = p;
                    me = bounds;
                    flags |= a == 1 ? (motion[a] < 0f ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
                    if (!hits.Contains(c)) hits.Add(c);
                }
                if (a == 1 && me.min.y < Physics.groundHeight)
                {
                    p = transform.position;
                    p.y += Physics.groundHeight - me.min.y;
                    transform.position = p;
                    flags |= CollisionFlags.Below;
                }
            }
            foreach (Collider c in hits)
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = c }, SendMessageOptions.DontRequireReceiver);
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag;
        public bool useGravity = true, isKinematic;

        public Vector3 position { get { return transform.position; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Velocity changes at once, scaled by this frame's delta time, whereas Unity stores the
        /// force and applies it in the next physics step. A velocity read right after the call
        /// therefore differs from Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float dt = Time.deltaTime > 0f ? Time.deltaTime : Engine.frameTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * dt; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        /// <summary>
        /// The body's inertia is ignored here: Unity scales Force and Impulse torque by it, while
        /// this stub adds the torque straight to angularVelocity, times delta time for Force and
        /// Acceleration.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque : torque * Time.deltaTime; }
        public void AddExplosionForce(float force, Vector3 at, float radius, float upwards) { AddExplosionForce(force, at, radius, upwards, ForceMode.Force); }
        public void AddExplosionForce(float force, Vector3 at, float radius, float upwards, ForceMode mode)
        {
            // Falls off linearly with distance; upwards lowers the explosion's centre.
            Vector3 from = at - Vector3.up * upwards;
            Vector3 d = transform.position - from;
            float dist = d.magnitude;
            if (radius > 0f && dist > radius) return;
            float f = radius > 0f ? force * (1f - dist / radius) : force;
            AddForce((dist > 1e-5f ? d / dist : Vector3.up) * f, mode);
        }
        /// <summary>
        /// The transform moves at once in this stub, while Unity moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
    }

    public class Joint : Component { }
    public class CharacterJoint : Joint { }

    /// <summary>
    /// This stub gives only the normal, while Unity's contact point also carries the point and both
    /// colliders. Raise passes a single contact per collision.
    /// </summary>
    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>The ground plane CharacterControllers stand on (set by the host per level).</summary>
        public static float groundHeight;
        static readonly HashSet<long> ignoredLayers = new HashSet<long>();
        static readonly List<KeyValuePair<Collider, Collider>> ignoredPairs = new List<KeyValuePair<Collider, Collider>>();
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static void Reset() { gravity = new Vector3(0f, -9.81f, 0f); groundHeight = 0f; ignoredLayers.Clear(); ignoredPairs.Clear(); touching.Clear(); }

        /// <summary>Boxes that share volume; boxes that only touch (a floor under a foot) do not.</summary>
        internal static bool Overlap(Bounds a, Bounds b)
        {
            const float e = 1e-4f;
            return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e && a.min.z < b.max.z - e && a.max.z > b.min.z + e;
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = local.center, e = local.extents;
            Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }

        public static void IgnoreLayerCollision(int a, int b, bool ignore)
        {
            long key = Math.Min(a, b) * 64L + Math.Max(a, b);
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int a, int b) { return ignoredLayers.Contains(Math.Min(a, b) * 64L + Math.Max(a, b)); }
        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            ignoredPairs.RemoveAll(p => (p.Key == a && p.Value == b) || (p.Key == b && p.Value == a));
            if (ignore) ignoredPairs.Add(new KeyValuePair<Collider, Collider>(a, b));
        }
        static bool Ignored(Collider a, Collider b)
        {
            return GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)
                || ignoredPairs.Exists(p => (p.Key == a && p.Value == b) || (p.Key == b && p.Value == a));
        }

        static List<Collider> All()
        {
            List<Collider> all = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) if (((Collider)o).enabled) all.Add((Collider)o);
            return all;
        }

        /// <summary>The solid boxes a CharacterController stops at.</summary>
        internal static IEnumerable<Collider> Solids(CharacterController self)
        {
            foreach (Collider c in All())
                if (c != self && !c.isTrigger && !c.transform.IsChildOf(self.transform) && !self.transform.IsChildOf(c.transform) && !Ignored(self, c)) yield return c;
        }

        /// <summary>One physics step: rigidbodies move, then overlapping pairs raise enter and exit.</summary>
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                Rigidbody r = (Rigidbody)o;
                if (r.isKinematic) continue;
                if (r.useGravity) r.velocity += gravity * dt;
                r.velocity *= Math.Max(0f, 1f - r.drag * dt);
                r.transform.position += r.velocity * dt;
            }
            List<Collider> all = All();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            Bounds[] boxes = all.ConvertAll(c => c.bounds).ToArray();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!boxes[i].Intersects(boxes[j]) || Ignored(a, b)) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving = trigger ? ra != null || rb != null || a is CharacterController || b is CharacterController
                        : (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
                    if (moving) now.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            foreach (KeyValuePair<Collider, Collider> p in now)
                if (!touching.Contains(p)) Raise(p.Key, p.Value, "Enter");
            foreach (KeyValuePair<Collider, Collider> p in touching)
                if (!now.Contains(p) && p.Key && p.Value) Raise(p.Key, p.Value, "Exit");
            touching = now;
        }

        static void Raise(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Notify(a, "OnTrigger" + phase, b);
                if (a && b) Notify(b, "OnTrigger" + phase, a);
                return;
            }
            Vector3 rel = (a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero) - (b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero);
            Vector3 point = a.bounds.ClosestPoint(b.bounds.center);
            Notify(a, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = rel, contacts = new[] { new ContactPoint { normal = (a.bounds.center - point).normalized } } });
            if (a && b) Notify(b, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = -rel, contacts = new[] { new ContactPoint { normal = (b.bounds.center - point).normalized } } });
        }

        static void Notify(Collider self, string message, object arg)
        {
            if (!self || !self.gameObject.active) return;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = self.attachedRigidbody;
            if (r != null && r.gameObject != self.gameObject && r.gameObject.active) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        internal static bool Cast(Collider c, Ray ray, float distance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Bounds b = c.bounds;
            float d;
            if (!b.IntersectRay(ray, out d) || d > distance) return false;
            Vector3 p = ray.GetPoint(d), n = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float lo = Math.Abs(p[i] - b.min[i]), hi = Math.Abs(p[i] - b.max[i]);
                if (lo < best) { best = lo; n = Vector3.zero; n[i] = -1f; }
                if (hi < best) { best = hi; n = Vector3.zero; n[i] = 1f; }
            }
            hit = new RaycastHit { point = p, normal = n, distance = d, collider = c };
            return true;
        }

        /// <summary>
        /// Results are sorted nearest first in this stub, while Unity leaves the order of
        /// RaycastAll results undefined.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Ray ray = new Ray(origin, direction);
            RaycastHit h;
            foreach (Collider c in All())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Cast(c, ray, distance, out h)) hits.Add(h);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            RaycastHit[] all = RaycastAll(origin, direction, distance, layerMask);
            hit = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return Linecast(start, end, out _, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask)
        {
            return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
        }
    }
}
