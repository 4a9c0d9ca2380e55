// Stand-in for Unity's 2D physics: contacts only, no solver. After each fixed step overlapping colliders
// (one of them with a Rigidbody2D) get OnTriggerEnter2D/Exit2D or OnCollisionEnter2D/Exit2D. Joints are data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        internal bool moving;
        internal Vector2 moveTarget;

        // The body sits where its transform is.
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>
        /// Only stored: no step moves the body by it, unlike Unity, and it is read only to build
        /// Collision2D.relativeVelocity.
        /// </summary>
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Stored with no effect, since no step integrates motion.
        /// </summary>
        public float drag { get; set; }
        public float angularDrag { get; set; }

        // Applied at the next physics step, as in Unity.
        public void MovePosition(Vector2 position)
        {
            moveTarget = position;
            moving = true;
        }

        // Without a solver a force moves nothing.
        public void AddForce(Vector2 force) { }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        internal Vector2 Scale
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal Vector2 HalfSize { get { Vector2 s = Scale; return new Vector2(size.x * s.x / 2, size.y * s.y / 2); } }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius { get { Vector2 s = Scale; return radius * Math.Max(s.x, s.y); } }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other, Vector2 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }
        public Vector2 relativeVelocity { get; }
        public Transform transform { get { return collider.transform; } }
    }

    public sealed class SpringJoint2D : Behaviour
    {
        public float frequency { get; set; }
        public float distance { get; set; }
        public float dampingRatio { get; set; }
    }

    internal static class Physics2D
    {
        static List<Collider2D[]> touching = new List<Collider2D[]>();

        // Runs after FixedUpdate: moves bodies given MovePosition, then sends contact begin/end messages.
        internal static void Simulate()
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    Rigidbody2D body = c as Rigidbody2D;
                    if ((object)body != null && body.moving)
                    {
                        body.moving = false;
                        body.position = body.moveTarget;
                    }
                    Collider2D collider = c as Collider2D;
                    if ((object)collider != null && collider.enabled) colliders.Add(collider);
                }
            }
            List<Collider2D[]> now = new List<Collider2D[]>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB) || !Overlap(a, b)) continue;
                    Collider2D[] known = Find(touching, a, b);
                    Collider2D[] pair = known ?? new Collider2D[] { a, b };
                    now.Add(pair);
                    // Only Enter and Exit are sent; Unity also sends OnTriggerStay2D or
                    // OnCollisionStay2D each step while the pair keeps touching.
                    if (known == null) Contact(pair, "Enter");
                }
            List<Collider2D[]> ended = new List<Collider2D[]>();
            foreach (Collider2D[] pair in touching)
                if (Find(now, pair[0], pair[1]) == null) ended.Add(pair);
            touching = now;
            foreach (Collider2D[] pair in ended) Contact(pair, "Exit");
        }

        static Collider2D[] Find(List<Collider2D[]> pairs, Collider2D a, Collider2D b)
        {
            foreach (Collider2D[] pair in pairs)
                if ((ReferenceEquals(pair[0], a) && ReferenceEquals(pair[1], b)) || (ReferenceEquals(pair[0], b) && ReferenceEquals(pair[1], a))) return pair;
            return null;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            BoxCollider2D boxA = a as BoxCollider2D, boxB = b as BoxCollider2D;
            CircleCollider2D circleA = a as CircleCollider2D, circleB = b as CircleCollider2D;
            Vector2 ca = a.Center, cb = b.Center;
            if ((object)boxA != null && (object)boxB != null)
            {
                Vector2 ha = boxA.HalfSize, hb = boxB.HalfSize;
                // Boxes are compared axis-aligned, so the transform's rotation is ignored, while
                // Unity turns a box collider with its transform.
                return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
            }
            if ((object)circleA != null && (object)circleB != null)
                return Vector2.Distance(ca, cb) < circleA.WorldRadius + circleB.WorldRadius;
            if ((object)circleA != null && (object)boxB != null) return BoxCircle(cb, boxB.HalfSize, ca, circleA.WorldRadius);
            if ((object)boxA != null && (object)circleB != null) return BoxCircle(ca, boxA.HalfSize, cb, circleB.WorldRadius);
            return false;
        }

        static bool BoxCircle(Vector2 center, Vector2 half, Vector2 circle, float radius)
        {
            Vector2 closest = new Vector2(Math.Max(center.x - half.x, Math.Min(circle.x, center.x + half.x)),
                Math.Max(center.y - half.y, Math.Min(circle.y, center.y + half.y)));
            return Vector2.Distance(closest, circle) < radius;
        }

        static void Contact(Collider2D[] pair, string phase)
        {
            Collider2D a = pair[0], b = pair[1];
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, "OnTrigger" + phase + "2D", b);
                Send(b, "OnTrigger" + phase + "2D", a);
                return;
            }
            Vector2 va = (object)a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector2.zero;
            Vector2 vb = (object)b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector2.zero;
            Send(a, "OnCollision" + phase + "2D", new Collision2D(b, va - vb));
            Send(b, "OnCollision" + phase + "2D", new Collision2D(a, vb - va));
        }

        // The collider's object and, when elsewhere, its rigidbody's object get the message.
        static void Send(Collider2D self, string message, object argument)
        {
            if (!self || !self.gameObject.activeInHierarchy) return;
            Rigidbody2D body = self.attachedRigidbody;
            Engine.SendMessage(self.gameObject, message, true, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject)
                Engine.SendMessage(body.gameObject, message, true, argument, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Clear() { touching.Clear(); }
    }
}
