// Stand-in for Unity's physics, kept plain: rigidbodies with gravity and forces, box colliders as
// boxes aligned to the world axes around their rotated extents, trigger overlaps and solid contacts
// that push the body out, bounce it by the bounciness and slow it by the friction, with the
// OnTriggerEnter / OnCollisionEnter / OnCollisionExit messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step works over all live components. Non-kinematic bodies take their queued force
    /// and gravity. Each collider with a body is then tested against the others by world-axis
    /// boxes, and solid overlaps are pushed apart. Enter and exit messages come from comparing this
    /// step's touching pairs with the last step's.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        /// <summary>
        /// Scripts cannot set mass here, unlike Unity's public mass property.
        /// </summary>
        internal float mass = 1;
        public float maxAngularVelocity = 7;
        public RigidbodyConstraints constraints;
        [NonSerialized] internal Vector3 mForce;

        /// <summary>A force over the next fixed step.</summary>
        public void AddForce(Vector3 force) { mForce += force; }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
        public float dynamicFriction = 0.6f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        PhysicMaterial mMaterial;

        public PhysicMaterial material
        {
            get { if (mMaterial == null) mMaterial = new PhysicMaterial(); return mMaterial; }
            set { mMaterial = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// A collider that is not a box has no size here and counts only as a point at its
        /// position.
        /// </summary>
        internal virtual void GetBounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
            // The test uses the world-axis box around the rotated one, so a turned box collides
            // beyond its own faces, unlike Unity; a unit cube turned 45° about y gets e.x = 0.354
            // + 0.354 ≈ 0.707 instead of 0.5.
            Vector3 e = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
    }

    public static class Physics
    {
        static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);
        const float BounceThreshold = 2f;
        const float Skin = 0.005f;
        const float StepHeight = 0.05f;

        static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> sTriggered = new HashSet<(Collider, Collider)>();

        class Shape
        {
            public Collider Collider;
            public Rigidbody Body;
            public Vector3 Min, Max;
        }

        static bool Live(Component c) { return !c.mDestroyed && c.gameObject.activeInHierarchy; }

        /// <summary>One fixed step: moves the bodies, then finds and answers overlaps.</summary>
        internal static void Simulate(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Shape> shapes = new List<Shape>();
            foreach (Component c in Engine.Components)
            {
                if (!Live(c)) continue;
                Rigidbody rb = c as Rigidbody;
                if (rb != null) bodies.Add(rb);
                Collider col = c as Collider;
                if (col != null && col.enabled) shapes.Add(new Shape { Collider = col, Body = col.attachedRigidbody });
            }

            foreach (Rigidbody rb in bodies)
            {
                Vector3 force = rb.mForce;
                rb.mForce = Vector3.zero;
                if (rb.isKinematic) continue;
                Vector3 v = rb.velocity + force * (dt / rb.mass);
                v += Gravity * dt;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                rb.velocity = v;
                rb.transform.position += v * dt;

                Vector3 w = rb.angularVelocity;
                if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
                rb.angularVelocity = w;
                if ((rb.constraints & RigidbodyConstraints.FreezeRotation) == 0 && w.magnitude > 0)
                    rb.transform.rotation = Quaternion.Euler(w * (dt * Mathf.Rad2Deg)) * rb.transform.rotation;
            }

            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            HashSet<(Collider, Collider)> triggered = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            foreach (Shape s in shapes) s.Collider.GetBounds(out s.Min, out s.Max);

            for (int i = 0; i < shapes.Count; i++)
            {
                Shape a = shapes[i];
                if (a.Body == null) continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    Shape b = shapes[j];
                    if (i == j || b.Body == a.Body) continue;
                    if (b.Body != null && j < i) continue;
                    if (!Overlap(a, b, a.Collider.isTrigger || b.Collider.isTrigger ? 0 : -Skin)) continue;
                    var pair = (a.Collider, b.Collider);
                    if (a.Collider.isTrigger || b.Collider.isTrigger)
                    {
                        triggered.Add(pair);
                        // Only OnTriggerEnter is sent, and Unity's OnTriggerStay and OnTriggerExit
                        // never arrive here.
                        if (!sTriggered.Contains(pair))
                        {
                            Engine.SendToObject(a.Collider.gameObject, "OnTriggerEnter", b.Collider);
                            Engine.SendToObject(b.Collider.gameObject, "OnTriggerEnter", a.Collider);
                        }
                        continue;
                    }
                    bool aMoves = !a.Body.isKinematic, bMoves = b.Body != null && !b.Body.isKinematic;
                    if (!aMoves && !bMoves) continue;
                    // Two moving bodies split the push and the velocity change evenly whatever
                    // their mass, whereas Unity weighs them by mass.
                    if (aMoves) Resolve(a, b, bMoves ? 0.5f : 1); else Resolve(b, a, 1);
                    a.Collider.GetBounds(out a.Min, out a.Max);
                    b.Collider.GetBounds(out b.Min, out b.Max);
                    touching.Add(pair);
                    if (!sTouching.Contains(pair)) entered.Add(pair);
                }
            }

            foreach (var pair in entered)
            {
                Engine.SendToObject(pair.Item1.gameObject, "OnCollisionEnter", Contact(pair.Item2));
                Engine.SendToObject(pair.Item2.gameObject, "OnCollisionEnter", Contact(pair.Item1));
            }
            foreach (var pair in sTouching)
            {
                if (touching.Contains(pair) || pair.Item1.mDestroyed || pair.Item2.mDestroyed) continue;
                Engine.SendToObject(pair.Item1.gameObject, "OnCollisionExit", Contact(pair.Item2));
                Engine.SendToObject(pair.Item2.gameObject, "OnCollisionExit", Contact(pair.Item1));
            }
            sTouching = touching;
            sTriggered = triggered;
        }

        static Collision Contact(Collider other)
        {
            Rigidbody rb = other.attachedRigidbody;
            return new Collision { collider = other, gameObject = rb != null ? rb.gameObject : other.gameObject };
        }

        static bool Overlap(Shape a, Shape b, float margin)
        {
            return a.Min.x < b.Max.x - margin && b.Min.x < a.Max.x - margin
                && a.Min.y < b.Max.y - margin && b.Min.y < a.Max.y - margin
                && a.Min.z < b.Max.z - margin && b.Min.z < a.Max.z - margin;
        }

        /// <summary>Pushes the mover out along the shallowest axis, bounces and rubs its velocity. With
        /// a share of a half, the other body moves too and takes the other half.</summary>
        static void Resolve(Shape m, Shape other, float share)
        {
            Vector3 normal = Vector3.zero;
            float depth = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = other.Max[axis] - m.Min[axis];
                float down = m.Max[axis] - other.Min[axis];
                if (up < depth) { depth = up; normal = Vector3.zero; normal[axis] = 1; }
                if (down < depth) { depth = down; normal = Vector3.zero; normal[axis] = -1; }
            }
            // Resting on a top face wins, so a body sliding over the seam of two boxes is not stopped.
            float onTop = other.Max.y - m.Min.y;
            if (onTop <= StepHeight) { depth = onTop; normal = Vector3.up; }
            Rigidbody ob = other.Body;
            if (depth > 0) m.Body.transform.position += normal * (depth * share);
            if (depth > 0 && share < 1) ob.transform.position -= normal * (depth * share);

            Vector3 otherVel = ob != null && !ob.isKinematic ? ob.velocity : Vector3.zero;
            Vector3 rel = m.Body.velocity - otherVel;
            float vn = Vector3.Dot(rel, normal);
            if (vn >= 0) return;

            PhysicMaterial ma = m.Collider.material, mb = other.Collider.material;
            float bounce = (ma.bounciness + mb.bounciness) * 0.5f;
            float friction = (ma.dynamicFriction + mb.dynamicFriction) * 0.5f;
            float newVn = -vn > BounceThreshold ? -vn * bounce : 0;
            float impulse = newVn - vn;
            Vector3 tangent = rel - normal * vn;
            float slide = tangent.magnitude;
            float rub = Math.Min(slide, friction * impulse);
            Vector3 change = normal * impulse;
            if (slide > 1e-5f) change -= tangent / slide * rub;
            m.Body.velocity += change * share;
            if (share < 1) ob.velocity -= change * share;
        }
    }
}
